/*
 * Network stages from connecting to back to master, numbered from 0.
 */
using UnityEngine;

public enum EW2_TimeOutType
{
	CONNECTING_TO_SERVER,	
	DISCONNECTING_FROM_SERVER,
	CREATEING_ROOM,
	JOINING_ROOM,
	LEAVING_ROOM,
	MATCHING,
	BACK_TO_MASTER
}
