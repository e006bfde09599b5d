using UnityEngine;

/// <summary>
/// Holds the sprite's starting colour each frame, keeping only alpha, so other effects can change
/// only transparency.
/// </summary>
public class BreathEffect : MonoBehaviour {
	private PackedSprite _sprite;
	private float r;
	private float g;
	private float b;
	public bool _isStart = true;
	// Use this for initialization
	void Awake () {
		// Throws in Awake if the object has no PackedSprite.
		_sprite = gameObject.GetComponent<PackedSprite>();
		r = _sprite.Color.r;
		g = _sprite.Color.g;
		b = _sprite.Color.b;
	}
	
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (_isStart)
		{
			_sprite.Color = new Color(r, g, b, _sprite.Color.a);
		}
	}
}
