using UnityEngine;

/// <summary>
/// Frame animation object of a mechanism, switched on when the mechanism fires.
/// </summary>
public class FrameAnimation : MonoBehaviour
{
}
