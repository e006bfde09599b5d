using UnityEngine;

/// <summary>
/// Full-screen underwater effect of the camera; IsEnabled is the effect's setting, which the
/// camera controller copies to the component's enabled state each frame.
/// </summary>
public class UnderWater : MonoBehaviour
{
	public bool IsEnabled = false;
}
