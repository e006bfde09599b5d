/*
 * Holds links from this object to its parent Attacker and bullet.
 */
using UnityEngine;

public class MessageReciever : MonoBehaviour {

	public Attacker		parent;
	public BulletBase	_bParent;
	
}
