using UnityEngine;

/// <summary>
/// Asset holding a list of sounds, e.g. the effects or the background music.
/// </summary>
public class SoundClipList : ScriptableObject
{
	public SoundClip[] _soundList = new SoundClip[0];
}
