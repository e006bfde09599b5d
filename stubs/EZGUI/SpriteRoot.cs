// Stand-in for EZ GUI's SpriteRoot (EZ GUI is not on this machine): the base of every sprite; it keeps its size,
// colour and shown/hidden state (hiding switches its renderer off, as the sprite does). Nothing is drawn here.
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
    public float width;
    public float height;
    public Color color = Color.white;

    bool m_Hidden;

    // A sprite is drawn through a renderer on its own GameObject, which it brings along.
    protected virtual void Awake()
    {
        if (GetComponent<Renderer>() == null)
        {
            gameObject.AddComponent<MeshRenderer>();
        }
    }

    public Renderer renderer
    {
        get { return GetComponent<Renderer>(); }
    }

    public Color Color
    {
        get { return color; }
        set { SetColor(value); }
    }

    public void SetColor(Color c)
    {
        color = c;
    }

    public void SetSize(float width, float height)
    {
        this.width = width;
        this.height = height;
    }

    public virtual void Hide(bool tf)
    {
        m_Hidden = tf;
        Renderer r = GetComponent<Renderer>();
        if (r != null)
        {
            r.enabled = !tf;
        }
    }

    public bool IsHidden()
    {
        return m_Hidden;
    }
}
