// Stand-in for EZ GUI's EZScreenPlacement (EZ GUI is not on this machine): keeps an object at a place on the screen
// as seen by its render camera. There is no screen layout here, so placing does nothing.
using UnityEngine;

public class EZScreenPlacement : MonoBehaviour
{
    public Camera renderCamera;
    public bool alwaysRecursive = true;

    public void PositionOnScreen()
    {
    }

    public void PositionOnScreenRecursively()
    {
    }
}
