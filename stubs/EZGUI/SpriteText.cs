// Stand-in for EZ GUI's SpriteText (EZ GUI is not on this machine): a text label; it keeps its text, colour,
// character size and shown/hidden state (hiding switches its renderer off). Nothing is drawn: a line's width is
// taken as one character size per character.
using UnityEngine;

public class SpriteText : MonoBehaviour
{
    public float characterSize = 1f;
    public Color color = Color.white;

    string m_Text = "";
    bool m_Hidden;

    // Text is drawn through a renderer on its own GameObject, which it brings along.
    void Awake()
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

    public string Text
    {
        get { return m_Text; }
        set { m_Text = value ?? ""; }
    }

    public string text
    {
        get { return Text; }
        set { Text = value; }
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

    public void SetCharacterSize(float size)
    {
        characterSize = size;
    }

    public float GetWidth(string str)
    {
        return str == null ? 0f : str.Length * characterSize;
    }

    // Rebuilds the text mesh; there is no mesh here.
    public void UpdateMesh()
    {
    }

    public void Hide(bool tf)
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
