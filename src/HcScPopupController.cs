/*
 * Shows a one-off message on a panel, then gets rid of the popup object once the panel's
 * transition completes. During combat the object goes back to the object pool; otherwise it is
 * destroyed.
 */
using UnityEngine;

public class HcScPopupController : MonoBehaviour {
	
	public SpriteText _text;
    public UIPanelBase _panel;

	// Use this for initialization
	void Start () 
	{
	}

    public void setMessage(string message)
    {
        _text.Text = message;
        if (_panel != null)
        {
            // Registered before BringIn so that it is in place for the transition BringIn starts.
            // With no panel, the text is set but nothing is shown or removed.
            _panel.AddTempTransitionDelegate(DestroyAfterPop);
            _panel.BringIn();
        }
    }
    
    void DestroyAfterPop(UIPanelBase panel, EZTransition transition)
    {
        // In combat the object is released back to the pool for reuse instead of being destroyed.
        if (GameManager.Instance.CurrentState == GameManager.State.COMBAT)
        {
            GameObjectPool.Instance.Release(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
	
}
