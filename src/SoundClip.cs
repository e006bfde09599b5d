using UnityEngine;

/// <summary>
/// A sound the SoundManager plays by name: its clip (resolved by id when the reference is empty),
/// channel priority, play chance in percent (100 always plays) and whether more than one copy may
/// sound at once (_repeate 0 keeps a single copy).
/// </summary>
[System.Serializable]
public class SoundClip
{
	public string _name;
	[Late]
	public AudioClip _clip;
	[HideInInspector]
	public string _clipId;
	public int _priority = 128;
	public int _rate = 100;
	public int _repeate = 1;

	public AudioClip Clip
	{
		get
		{
			if (_clip != null)
			{
				return _clip;
			}
			_clip = AssetId.Resolve<AudioClip>(_clip, _clipId);
			return _clip;
		}
	}
}
