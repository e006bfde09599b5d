using UnityEngine;

/// <summary>
/// 一般掉率计算表
/// </summary>
public class GeneralDropManager : MonoBehaviour
{
    // Use this for initialization
	private void Start() 
    {

	}
	
	// Update is called once per frame
	private void Update() 
    {
	
	}
}
