using UnityEngine;

/// <summary>
/// Asset holding the camera moves of the skills.
/// </summary>
public class SkillCameraList : ScriptableObject
{
	public SkillCamera[] _skillCameraList = new SkillCamera[0];

	/// <summary>
	/// Index of the camera called cameraName, or -1.
	/// </summary>
	public int GetIndex(string cameraName)
	{
		for (int i = 0; i < _skillCameraList.Length; i++)
		{
			if (_skillCameraList[i]._cameraName == cameraName)
			{
				return i;
			}
		}
		return -1;
	}
}
