/*
 * Holds a wave group's ID, -1 until assigned, and its groups list.
 */
using UnityEngine;
using System.Collections;

public class ArenaWaveGroupData {
    public int WaveGroup_GroupsID;
    public ArrayList waveGroup_Groups = new ArrayList();
	
	
	public ArenaWaveGroupData(){
		WaveGroup_GroupsID	= -1;
	}
}
