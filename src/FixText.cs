using UnityEngine;

/// <summary>
/// Fills fixed labels once in Awake, pairing _texts[i] with _ids[i], then removes itself in Start.
/// </summary>
public class FixText : MonoBehaviour {

    public SpriteText[] _texts;
    public string[] _ids;

   
	// Use this for initialization
	void Awake () {

        int i = 0;
        foreach (SpriteText text in _texts)
        {
            // _ids must be at least as long as _texts, or this index goes out of range.
            text.Text = LanguageTextManager.GetString(_ids[i]);
            i++;
        }

	}

    void Start()
    {
        _ids = null;
        _texts = null;

        // Only this component is destroyed; the labels keep the text already set.
        Destroy(this);
        
    }
	
	// Update is called once per frame
	void Update () {
	}
}
