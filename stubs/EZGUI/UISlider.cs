// Stand-in for EZ GUI's UISlider (EZ GUI is not on this machine): the slider a scroll list can show beside it; only
// its knob's collider size factor is set by the game.
using UnityEngine;

public class UISlider : MonoBehaviour
{
    public Vector2 knobColliderSizeFactor = Vector2.one;
}
