// Stand-in for EZ GUI's SpriteBase (EZ GUI is not on this machine): a sprite with frame animations. No art exists
// here, so an animation has no frames: it ends as soon as it is played.
using UnityEngine;

public class SpriteBase : SpriteRoot
{
    public void PlayAnim(int index)
    {
    }

    public void PlayAnim(int index, int frame)
    {
    }

    public void StopAnim()
    {
    }

    public bool IsAnimating()
    {
        return false;
    }
}
