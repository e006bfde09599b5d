/*
 * A card that glides its local position toward a target over a set time. Once it settles, a click
 * opens the tip view for its store item. Callers set Target before fly, and fill the icon and
 * amount through setIcon and setAmount.
 */
using UnityEngine;

public class MBoxFlyCardController : MonoBehaviour {
	
	public SpriteText 	_amount;
	public Transform 	_icon;
	public UIButton		_button;
	public SpriteBase	_detialIcon;
	
	private Transform 	_target;
	private Transform 	_tran;
	private Vector3 	_speed;
	private StoreData	_data;
	public StoreData Data
	{
		get { return _data; }
		set { _data = value; }
	}
	
	public Transform Target
	{
		set { _target = value; }	
	}
	
	/// <summary>
	/// -1 means idle; fly sets it positive and Update counts it down.
	/// </summary>
	private float _time = -1;
	
	void Awake () 
	{
		_tran = this.transform;
		_button.scriptWithMethodToInvoke = this;
		_button.methodToInvoke = "onClick";
	}

	void Start () {
		
	}

	private void onClick()
	{
		// Clicks are ignored while the card is still flying.
		if(_data!=null&&_time<0){
			MBoxUIController.Instance.onClickTipItem(_data);
		}
	}
	
	void Update () 
	{
		if (_time > 0)
		{
			_time -= Time.deltaTime;
			Vector3 move = _speed * Time.deltaTime;
			move += _tran.localPosition;
			_tran.localPosition = move;
		}
	}
	
	public void setIcon(GameObject icon, GameObject mask, Color maskColor)
	{
		//clear obj
		Transform transform = _icon.Find("icon");
		if (null != transform)
		{
			// Detaching first takes the old child out of the hierarchy at once. Destroy only runs
			// at the end of the frame, so Find would otherwise still return it.
			transform.parent = null;
			GameObject.Destroy(transform.gameObject);
		}
		transform = _icon.Find("mask");
		if (null != transform)
		{
			transform.parent = null;
			GameObject.Destroy(transform.gameObject);
		}
		
		if (mask != null)
		{
			mask.name = "mask";
			mask.transform.parent = _icon;
			mask.transform.localPosition = new Vector3(0, 0, -1.1f);
			mask.transform.localScale = new Vector3(1, 1, 1);
			
			
			PackedSprite maskPacket = mask.GetComponent<PackedSprite>();
			maskPacket.Color = maskColor;
		}
		
		icon.name = "icon";
		icon.transform.parent = _icon;
		icon.transform.localPosition = new Vector3(0, 0, -1);
		icon.transform.localScale = new Vector3(1, 1, 1);
	}
	
	public void setAmount(int amount, bool isIap)
	{
		// Counts of 1 or less show nothing, and IAP amounts have no x prefix, e.g. 5 gives "x5" or
		// "5".
		if( amount > 1)
		{
			if (isIap)
			{
				_amount.Text = string.Empty + amount;
			}
			else
			{
				_amount.Text = "x" + amount;
			}
		}
		else
		{
			_amount.Text = string.Empty;
		}
	}
	
	public void fly(float time)
	{
		_time = time;
		// Uses a constant velocity so the card arrives as _time reaches zero, e.g. 300 units over
		// 0.5 s is 600 per second; time must be positive.
		Vector3 speed = _target.localPosition - _tran.localPosition ;
		_speed = new Vector3(speed.x / _time, speed.y / _time, speed.z / _time);
	}
	
	public void setDetialShow(bool isShow){
		_detialIcon.Hide(!isShow);
	}
}
