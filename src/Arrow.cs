/*
 * Places an indicator sprite on the UI camera each LateUpdate for a tracked transform, relative to
 * the player. When the target is off screen, it intersects the screen-space line from the player
 * to the target with a screen edge, then positions and rotates the arrow there. When the target is
 * on screen, the arrow is hidden, except avatar indicators, which sit on their anchor. Player
 * indicators instead follow their anchor, or a fixed point, depending on the level mode. It does
 * nothing until Self and PlayerTransform are set, and Dismiss returns the object to the pool.
 */
using UnityEngine;

public class Arrow : MonoBehaviour
{
	public ARROW_TYPE _type;
	
	//缓存
	private Camera _uiCamera;
	
	//目标对象
	private Transform _self;
	
	//玩家
	private Transform _playerTransorm;
	
	//是不是门
	private bool _isDoor;
	
	//字体的缓存
	private Transform _fontTransform;
	
	//对象的ActionController脚本
	private ActionController _ac;
	
	//自己身
	private Transform _transform;
	
	//箭头所对向的锚点
	private Transform _anchor;
	
	private PackedSprite _arrowSprite;
	
	//箭头所在的Z轴位置
	public float _depth = 500;
	
	//零点
	private Vector3 _zero = Vector3.zero;
	
	//中间偏移值
	private Vector3 _centerOffset = new Vector3(0,1,0);
	
	//玩家锚点值
	private Vector3 _playerAnchorOffset = new Vector3(0,110,500);
	
	//屏幕偏移
	private float _screenOffset = 30;
	
	//偏移量
	private float _offset = 15;
	
	/// <summary>
	/// Door arrows hug the screen edge: no vertical aim offset, a 40-pixel inset and no off-screen
	/// margin.
	/// </summary>
	public bool IsDoor
	{
		set 
		{
			_isDoor = value;
			_centerOffset = Vector3.zero;
			_offset = 40;
			_screenOffset = 0;
		}
	}
	
	/// <summary>
	/// Also caches the target's ActionController, which is used for the death checks.
	/// </summary>
	public Transform Self
	{
		set 
		{
			_self = value;
			_ac = _self.gameObject.GetComponent<ActionController>();
		}
	}
	
	public Transform PlayerTransform
	{
		set { _playerTransorm = value; }
	}
	
	public Transform Anchor
	{
		set 
		{
			_anchor = value;
		}
	}
	
	void Awake () 
	{
		_transform = transform;
	
		_uiCamera = CameraController.Inst().uiCam;
		
		_arrowSprite = GetComponent<PackedSprite>();
		
		// Indicators are inset from the edge by their own sprite width.
		if (_type == ARROW_TYPE.AVATAR_INDICATOR || _type == ARROW_TYPE.PLAYER_INDICATOR)
		{
			_offset = _arrowSprite.width;	
		}
		
		SpriteText sprite = GetComponentInChildren<SpriteText>();
		
		if(sprite)
			_fontTransform = sprite.transform;
	}
	
	void LateUpdate () 
	{
		if (_self == null || _playerTransorm == null) return;

		Vector3 pos = CameraController.Inst().MainCamera.WorldToScreenPoint(_self.position + _centerOffset);
			
		//玩家类型处理
		if (_type == ARROW_TYPE.PLAYER_INDICATOR)
		{
			if(_ac != null && _ac.CurrentState != (int)EW_STATE_LIST.STATE_DIE)
			{
				//如果是起龙、竞技场、联网玩家的话，计算所在位置并且显示
				if (CombatController.Instance.IsDragonLevel() ||CombatController.Instance.IsArenaLevel() || NetworkManager.Instance.IsPVPEnabled)
				{
					Vector3 worldPosition = _anchor.position;
					if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay)
					{
						worldPosition += new Vector3(0,1,0);
					}
					
					Vector3 point = CameraController.Inst().MainCamera.WorldToViewportPoint(worldPosition); 

					// A negative z means the point is behind the camera, so x and y are negated
					// before use.
					if (point.z < 0)
					{
						point.x = -point.x;
						point.y = -point.y;
					}

           			// Puts the arrow _depth units in front of the UI camera.
           			point.z = _depth;
					_transform.position = _uiCamera.ViewportToWorldPoint(point);
					
					if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay)
					{
						if (CombatController.Instance.ShowPlayerIndicator)
						{
							_arrowSprite.Hide(false);
							if (!_fontTransform.gameObject.activeInHierarchy)
							{
								_fontTransform.gameObject.SetActive(true);	
							}
						}
						else
						{
							_arrowSprite.Hide(true);
							if (_fontTransform.gameObject.activeInHierarchy)
							{
								_fontTransform.gameObject.SetActive(false);	
							}
						}	
					}
				}
				else
				{
					// In other levels the indicator sits at a fixed world point (0, 110, _depth).
					Vector3 temp = _playerAnchorOffset;
					temp.z = _depth;
					_transform.position = temp;
				}
			}
			else	//指针定位到锚点上
			{
				// A dead or unlinked player's indicator is pinned to the anchor's viewport
				// position.
				Vector3 playerViewportPoint = CameraController.Inst().MainCamera.WorldToViewportPoint(_anchor.position);
				playerViewportPoint.z = _depth;
				_transform.position = _uiCamera.ViewportToWorldPoint(playerViewportPoint);
			}
			return;
		}
		
		//如果敌人不在屏幕里
		if (pos.z < 0)
		{
			pos.x = -pos.x;
			pos.y = -pos.y;
		}
		
		// The target counts as off screen only beyond a margin of _screenOffset pixels. For
		// example, with a width of 960 and a margin of 30, x must be below -30 or above 990.
		if (pos.x < _uiCamera.pixelRect.x - _screenOffset ||
		    pos.x > _uiCamera.pixelRect.x + _uiCamera.pixelWidth + _screenOffset ||
		    pos.y < _uiCamera.pixelRect.y - _screenOffset ||
		    pos.y > _uiCamera.pixelRect.y + _uiCamera.pixelHeight + _screenOffset)//不在屏幕范围之内
		{
			_arrowSprite.Hide(false);
			Vector3 playerPoint = CameraController.Inst().MainCamera.WorldToScreenPoint(_playerTransorm.position);
			//计算敌人和角色在屏幕所到的直线方程：
			float k = (playerPoint.y - pos.y)/(playerPoint.x - pos.x);
			float b = playerPoint.y - k*playerPoint.x;
			//然后计算与屏幕的四个边的交点
			//获得于LEFT 边的交点向量
			float YLx = (_uiCamera.pixelRect.y - b)/k;
			float YLy = k*_uiCamera.pixelRect.x+b;
			//获得于UP 边的交点 
			float XUx = (_uiCamera.pixelRect.y + _uiCamera.pixelHeight - b)/k;
			float XUy = k*(_uiCamera.pixelRect.x+_uiCamera.pixelWidth)+b;
			
			float x = 0;
			float y=0;
			float rotation = 0;
			// The quadrant of the target relative to the player picks the edge. The rotation is
			// 180 for bottom, 90 for left, 0 for top and 270 for right. In the example above, with
			// a 960×640 screen, XUx is 1120, which is off the width, so the arrow goes to the
			// right edge at x 945 and y 560 with rotation 270.
			if (pos.x<playerPoint.x && pos.y<playerPoint.y)
			{
				if (InScreenWidth(YLx))
				{
					x = YLx;
					y = _offset + _uiCamera.pixelRect.y;
					rotation = 180;
				}
				else 
				{
					x = _uiCamera.pixelRect.x + _offset;
					y = YLy;
					rotation =90;
				}
			}
			else if (pos.x<playerPoint.x && pos.y>playerPoint.y)
			{
				if (InScreenWidth(XUx))
				{
					x = XUx;
					y = _uiCamera.pixelRect.y+_uiCamera.pixelHeight-_offset;
					rotation = 0;
				}
				else 
				{
					x = _uiCamera.pixelRect.x + _offset;
					y = YLy;
					rotation = 90;
				}
			}
			else if (pos.x>playerPoint.x && pos.y>playerPoint.y)
			{
				if (InScreenWidth(XUx))
				{
					x = XUx;
					y = _uiCamera.pixelRect.y+_uiCamera.pixelHeight-_offset;
					rotation = 0;
				}
				else 
				{
					x = _uiCamera.pixelWidth - _offset;
					y =  XUy;
					rotation = 270;
				}
			}
			else 
			{
				if (InScreenWidth(YLx))
				{
					x = YLx;
					y = _uiCamera.pixelRect.y + _offset;
					rotation = 180;
				}
				else 
				{
					x = _uiCamera.pixelRect.x + _uiCamera.pixelWidth  - _offset;
					y =  XUy;
					rotation = 270;
				}
			}
			Vector3 temp = Vector3.zero;
			temp.x = x;
			temp.y = y;
			temp.z = _depth;
			
			_transform.position = _uiCamera.ScreenToWorldPoint(temp);
			
			if (!_isDoor)
			{
				// Non-NORMAL sprites are turned a further 180 degrees.
				if (_type != ARROW_TYPE.NORMAL)
					rotation += 180;
				_zero.z = rotation;
				_transform.rotation = Quaternion.Euler(_zero);
				if (_fontTransform)
				{
					// Keeps the label upright while the arrow rotates.
					_fontTransform.rotation = Quaternion.identity;
				}
				ActionController ac = null;
				if (_ac != null && _ac.ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY)
				{
					ac = _ac;
				}
				// Arrows for dead enemies are hidden.
				if (ac != null && !ac.IsAlive)
				{
					_arrowSprite.Hide(true);
				}
			}
		}
		else 
		{
			if (_type == ARROW_TYPE.AVATAR_INDICATOR)
			{
				_transform.rotation = Quaternion.identity;
				if (_fontTransform)
				{
					_fontTransform.rotation = Quaternion.identity;
				}
				
				Vector3 point = CameraController.Inst().MainCamera.WorldToViewportPoint(_anchor.position);
      			point.z = _depth;
				_transform.position = _uiCamera.ViewportToWorldPoint(point);

			}
			else	//玩家指针和门的默认类型，这里直接隐藏
			{
				_arrowSprite.Hide(true);
			}
		}
	}
	
	bool InScreenWidth(float x)
	{
		// Accepts x from 0 inclusive up to the right edge of the UI camera, exclusive.
		if (x>=0 && x<(_uiCamera.pixelRect.x+_uiCamera.pixelWidth))
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// 箭头销毁
	/// </summary>
	public void Dismiss()
	{
		// Clearing _self makes LateUpdate return early. Without a pool, the object is left in
		// place.
		_self = null;
		_ac = null;
		_playerTransorm = null;
		if (GameObjectPool.Instance != null)
		{
			GameObjectPool.Instance.Release(this.gameObject);
		}
	}
}
