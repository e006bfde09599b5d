/*
 * ScriptableObject asset holding box entries and tip item strings.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class MBoxDataList : ScriptableObject
{
	public List<MBoxData> _list;
	public String[] _tipItems;
}
