/*
 * Asset table pairing each GCBTNINPUT value with a ButtonInput.BUTTONID.
 */
using UnityEngine;
using System;

[Serializable]
public class GamePadMapping
{
	public GCBTNINPUT 	input;
	public ButtonInput.BUTTONID button;
}

public class GamePadInputMappings : ScriptableObject
{
	public GamePadMapping[] mappings;
}
