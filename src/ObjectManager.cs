using UnityEngine;
using System.Collections.Generic;

public class ObjectManager : MonoBehaviour {
	
	/// <summary>
	/// Shared static list, kept for the whole app run and not cleared by any scene.
	/// </summary>
	public static List<IObjectEW> ObjectPool = new List<IObjectEW>(); 
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
