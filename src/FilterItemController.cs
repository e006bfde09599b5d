using UnityEngine;

public class FilterItemController : MonoBehaviour {
    public SpriteText _filterText;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// The argument is a language text ID, not display text.
    /// </summary>
    public void SetText(string text)
    {
        _filterText.Text = LanguageTextManager.GetString(text);
    }
}
