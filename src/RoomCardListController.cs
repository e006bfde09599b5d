/*
 * Declares a list extension that yields elements picked at random positions, and a room-list
 * component that holds the page size, refresh interval and scroll list, and exposes its room info
 * through RoomsInfo.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.Plugins.ASocial;

public static class MyExtensions
{
     public static IEnumerable<T> AsRandom<T>(this IList<T> list)
     {
         int[] indexes = Enumerable.Range(0, list.Count).ToArray();
         for (int i = 0; i < list.Count; ++i)
         {
             // Each step draws an index from i to Count-1. Unity's integer Random.Range excludes
             // the upper bound.
             int randomIndex = Random.Range(i, list.Count);
             //swap
             int tmp = indexes[randomIndex];
             indexes[randomIndex] = indexes[i];
             //element
             yield return list[tmp];
         }
     }
}

public class RoomCardListController : MonoBehaviour {

	public GameObject _roomCardBoxPrefab;
	/// <summary>
	/// Nine rooms per page by default; the value can be changed in the Inspector.
	/// </summary>
	public int _roomCountPerPage = 9;
	
	int _randomRoomCount;
	private bool _isLocked;
	public bool IsLocked
	{
		get{return _isLocked;}
		set{_isLocked = value;}
	}
	
	float _refreshTimeInterval;
	UIPageScrollList _roomlist;
	IList<RoomInfo> _roomsInfo;
	GameObject _roomCardBox;
	
	public IList<RoomInfo> RoomsInfo
	{
		get{return _roomsInfo;}
	}
}
