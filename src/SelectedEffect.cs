using UnityEngine;

/// <summary>
/// Holds the four corner sprites of a selection frame. It has no behaviour of its own.
/// </summary>
public class SelectedEffect : MonoBehaviour {

	public PackedSprite _lt;
	public PackedSprite _rt;
	public PackedSprite _lb;
	public PackedSprite _rb;
	
	// Use this for initialization
	void Awake () {
		
	}
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
