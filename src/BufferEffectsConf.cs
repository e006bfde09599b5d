/*
 * Inspector-editable pairing of a buff type with its effect prefab and follow flag.
 */
using UnityEngine;

[System.Serializable]
public class BufferEffectsConf  {

	public EW_BUFFER_TYPE           Name;           

	public GameObject               _BufferEffect;

	public bool                     _IsFollowOwner;
}
