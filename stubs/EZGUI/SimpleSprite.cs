// Stand-in for EZ GUI's SimpleSprite (EZ GUI is not on this machine): a sprite cut from one texture; Setup gives its
// size (the texture's pixel area only matters for drawing).
using UnityEngine;

public class SimpleSprite : SpriteRoot
{
    public void Setup(float w, float h, Vector2 lowerleftPixel, Vector2 pixelDimensions)
    {
        SetSize(w, h);
    }
}
