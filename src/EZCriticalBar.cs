/*
 * Keeps a critical-hit panel above a world-space anchor and shows it for a timed period with a
 * grow-in animation. Show only arms a countdown and a flag. LateUpdate does the work once per
 * frame: it replays the panel animation on the first frame after Show, hides it when the countdown
 * runs out, grows its scale toward _finaleScale, and projects the anchor into UI camera space at
 * _depth.
 */
using UnityEngine;

public class EZCriticalBar : MonoBehaviour
{
	
	public PackedSprite 	_criticalPanel		= null					;

	private Transform 		_criticalPanelTransform	= null					;
	
	private Camera _mainCamera				= null					;
	private Camera _uiCamera				= null					;
																	
	private Transform		_transform		= null					;
	private Transform		_anchor			= null					;

	public float 			_depth			= 1000f					;
																	
	public float			_UIShowLife		= 0						;
	private float			_currUIShowLife	= 0						;
	
	public float			_startScale		= 0						;
	public float			_finaleScale	= 0						;

	private bool 			_showUI			= false					;	
	
	public Transform Anchor
	{
		get
		{
			return _anchor;
		}
		set
		{
			_anchor = value;
		}
	}
	
	private static EZCriticalBar _instance = null 			;
	
	/// <summary>
	/// Found by searching the scene on first use or after the cached instance is destroyed, and
	/// cleared again in OnDestroy.
	/// </summary>
	public static EZCriticalBar Instance
	{
		get
		{
			
			if(_instance==null || !_instance)
				_instance = FindObjectOfType(typeof(EZCriticalBar)) as EZCriticalBar;
			return _instance;
			
		}
	}
	
    void OnDestroy()
    {
        _instance = null;
    }

	void Awake()
	{
		_transform = transform;
		_criticalPanelTransform = _criticalPanel.transform;
		_mainCamera = Camera.main;
		_uiCamera = UIManager.mainCamera;
	}

	void ShowUI(bool show)
	{
		if (show)
		{
			_criticalPanel.Hide (false);
			_criticalPanelTransform.localScale = new Vector3 (_startScale, _startScale, 1);
			// The animation played is chosen by the current combo critical level.
			_criticalPanel.PlayAnim(ComboCounter.Instance.CurrentCriLevel);
		}
		else
			_criticalPanel.Hide (true);
	}
	
	public void Show(bool isShow)
	{
		if(isShow)
		{
			// _UIShowLife is in seconds, because LateUpdate subtracts Time.deltaTime from it.
			_currUIShowLife = _UIShowLife;
			_showUI = true;
		}
		else
		{
			_currUIShowLife = 0;
			_showUI = false;
		}
	}
	
	void LateUpdate()
	{
		if (_criticalPanelTransform == null)
			return;

		if (_currUIShowLife > 0)
		{
			if (_showUI)
				ShowUI (true);
			_currUIShowLife -= Time.deltaTime;
			if (_currUIShowLife <= 0)
				ShowUI (false);
		}
		
		// The scale grows 0.1 per frame, so going from 0.5 to 1.0 takes about five frames. The
		// panel is re-offset each step; at a width of 100, a height of 40 and a scale of 1, it
		// sits at (-50, 40).
		if (_criticalPanelTransform.localScale.x < _finaleScale)
		{
			_criticalPanelTransform.localScale += new Vector3(0.1f, 0.1f, 0f);
		
			Vector3 centerLocalPos = Vector3.zero;
			centerLocalPos.x = - _criticalPanel.width / 2.0f * _criticalPanelTransform.localScale.x;
			centerLocalPos.y = _criticalPanel.height * _criticalPanelTransform.localScale.y;
			_criticalPanelTransform.localPosition = centerLocalPos;
		}
		
		// Cleared every frame, so ShowUI(true) runs only on the first frame after Show and the
		// animation is not restarted.
		_showUI = false;

		if ((_mainCamera != null) && (_uiCamera != null) && (_anchor != null))
		{
			Vector3 p = _mainCamera.WorldToViewportPoint (_anchor.position);
			p.z = _depth;
			_transform.position = _uiCamera.ViewportToWorldPoint (p);
		}
	}
}
