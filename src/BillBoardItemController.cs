/*
 * Drives one billboard entry: it sets up either plain text or a name sprite plus text, then glides
 * upward when told to move. Update adds _speed per second to the local y until the countdown runs
 * out, then snaps to the exact target.
 */
using UnityEngine;

public class BillBoardItemController : MonoBehaviour {
	
	Transform _trans;
	Material _mat;
	
	public GameObject _name;
	public SpriteText _gcText;
    public SpriteText _text;
	
	float _target;
	float _speed;
	float _time = -1;
	
	public int Id{
		get;set;
	}
	// Use this for initialization
	void Awake () {
		_trans = transform;
	}
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if(_time > 0)
		{
		   _time -= Time.deltaTime;
		   // While _time is above zero the item rises; on the frame it drops below zero, y is set
		   // to _target to remove any overshoot.
		   Vector3 vec = new Vector3(_trans.localPosition.x,_trans.localPosition.y,_trans.localPosition.z);
		   vec.y += _speed * Time.deltaTime;
		   if(_time < 0)
		   {
			   vec.y = _target;
		   }
		   _trans.localPosition = vec;
		}
	}
	
	public Material getMaterial()
	{
		return _mat;
	}
	
	/// <summary>
	/// Example: time 0.5, offset 1 gives speed 2 per second and a target 1 above the current y; a
	/// call made mid-glide aims 1 above the current position.
	/// </summary>
	public void move(float time, float offset)
	{
		_time = time;
		_speed = offset / _time;
		_target = offset + _trans.localPosition.y;
	}
	
	public void setup(string text, string gc, Material mat)
	{
		_mat = mat;
		// A null name shows only the plain text; otherwise the name sprite is drawn with the given
		// material.
		if(gc == null)
		{
			_gcText.Hide(true);
			_text.Text = text;
		}
		else
		{
			_gcText.Text = text;
			_text.Hide(true);
			_name.renderer.material = mat;
			setGCName(gc,0.8f);
		}
		// Each new item starts at the anchor's origin.
		_trans.localPosition = Vector3.zero;
	}
	
	public void setGCName(string nickName, float scale)
    {

        // The texture goes onto the sharedMaterial and the old texture is destroyed, so every
        // renderer using that material is affected; the controller gives each live item its own
        // material.
        Texture2D texture = AppInterface.GetTextTexture(nickName);

        if (texture != null)
        {
			// delete the useless texture;
			Texture oldTex = _name.GetComponent<Renderer>().sharedMaterial.GetTexture("_MainTex") as Texture;
			if(oldTex != null)
			{
				GameObject.Destroy(oldTex);
				oldTex = null;
			}
			
            _name.GetComponent<Renderer>().sharedMaterial.SetTexture("_MainTex", texture);
            _name.GetComponent<SimpleSprite>().Setup(texture.width * scale, texture.height * scale, Vector2.zero, new Vector2(texture.width, texture.height));
        }
    }
}
