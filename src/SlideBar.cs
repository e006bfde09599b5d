/*
 * Places the _block sprite along the _bg sprite, vertically or horizontally, to reflect Value; the
 * travel range is measured once in Awake.
 */
using UnityEngine;

public class SlideBar : MonoBehaviour
{
	public bool _isVertical = true;
	public PackedSprite _bg;
	public PackedSprite _block;
	
	private float _value = 0.0f;
	private float _size = 0.0f;
	
	public float Value
	{
		get
		{
			return _value;
		}
		set
		{
			_value = value;
			setValue();
		}
	}
	
	void Awake()
	{
		if( _isVertical )
		{
			_size = _bg.height - _block.height;
		}
		else
		{
			_size = _bg.width - _block.width;
		}
	}
	
	public void show(bool isShow)
	{
		gameObject.SetActive(isShow);
	}
	
	void Start ()
	{
	}
	
	void Update ()
	{
	}
	
	private void setValue()
	{
		// Value 0 puts the block at +_size/2 and 1 puts it at -_size/2. For example, a range of 80
		// and Value 0.25 give 40 - 20 = 20.
		float lv = _size * _value;
		lv = (_size / 2.0f) - lv;
		
		Vector3 curPosition = _block.transform.localPosition;
		if( _isVertical )
		{
			_block.transform.localPosition = new Vector3( curPosition.x, lv, curPosition.z );
		}
		else
		{
			_block.transform.localPosition = new Vector3( lv, curPosition.y, curPosition.z );
		}
	}
}
