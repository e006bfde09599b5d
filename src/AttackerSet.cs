/*
 * Holds an array of attacker GameObjects assigned in the Inspector; it has no logic of its own.
 */
using UnityEngine;

public class AttackerSet : MonoBehaviour {

	public GameObject[] _attackerSet;
	void Start () {
	
	}
	
	void Update () {
	
	}
}
