/*
 * Serializable weighted item entry with level and count, plus a runtime drawn tally.
 */
using System;
using UnityEngine;

[System.Serializable]
public class MBoxData
{
	public String 	_id;//道具唯一id
	public int		_weight;//权重
	public int		_level;//等级
	public int		_count;//数量
	private int		_currentCount;//当前抽到的数量
	public int CurrentCount
	{
		set { _currentCount = value; }
		get { return _currentCount; }
	}
}
