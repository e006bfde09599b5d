using UnityEngine;

/// <summary>
/// The animation clips of a model, indexed by state code: each clip's name, base speed and
/// whether the character plays it on its own initiative.
/// </summary>
public class AniClip : MonoBehaviour
{
	[System.Serializable]
	public class AniInfo
	{
		public string Name;
		public float _maxSpeed = 1.0f;
		public bool _beInitiative;
	}

	public AniInfo[] _aniInfo = new AniInfo[0];

	/// <summary>
	/// Gives each clip the animation holds its base speed.
	/// </summary>
	public void RefreshAniInfo(Animation animationSource)
	{
		if (animationSource == null)
		{
			return;
		}
		foreach (AniInfo info in _aniInfo)
		{
			AnimationState state = animationSource[info.Name];
			if (state != null)
			{
				state.speed = info._maxSpeed;
			}
		}
	}
}
