/*
 * Empty MonoBehaviour; its Start and Update do nothing.
 */
using UnityEngine;

public class SoundBase : MonoBehaviour
{
	void Start()
	{

	}

	void Update()
	{

	}
}
