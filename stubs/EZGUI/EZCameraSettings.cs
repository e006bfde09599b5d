// Stand-in for EZ GUI's EZCameraSettings (EZ GUI is not on this machine): one UI camera of the UIManager and the
// layer mask it takes input on.
using System;
using UnityEngine;

[Serializable]
public class EZCameraSettings
{
    public Camera camera;
    public int mask = -1;
}
