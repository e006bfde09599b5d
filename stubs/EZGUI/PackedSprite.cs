// Stand-in for EZ GUI's PackedSprite (EZ GUI is not on this machine): a sprite from a packed atlas; it keeps the
// texture it is given.
using UnityEngine;

public class PackedSprite : SpriteBase
{
    Texture m_Texture;

    public void SetTexture(Texture tex)
    {
        m_Texture = tex;
    }

    // Re-reads the sprite's settings after width/height changed; nothing is built here.
    public void init()
    {
    }
}
