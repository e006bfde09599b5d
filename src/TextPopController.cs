/*
 * Sets a panel's text from _content at start. On BringIn it registers AfterPop, so the panel
 * dismisses itself once its bring-in transition finishes.
 */
using UnityEngine;

public class TextPopController : MonoBehaviour {
    public string _content;
	public SpriteText _text;
	UIPanelBase _panel;

	// Use this for initialization
	void Start () 
	{
	    if(_content != null) _text.Text = _content;
	    _panel = gameObject.GetComponent<UIPanelBase>();
	}
	
	void AfterPop(UIPanelBase panel, EZTransition transition)
	{
		panel.Dismiss();
	}

	public void BringIn() 
	{
		if(null != _panel) _panel.AddTempTransitionDelegate(AfterPop);
	    _panel.BringIn();
	}
}
