using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the material state of every registered actor: its shader (default, on fire, dead,
/// x-ray), its lighting, a hit flash with the time it ends, a fade-out and the glow level of a
/// weapon. Flashes end and fades advance on the game clock in Update. MaterialAnimUtil drives it.
/// </summary>
public class MaterialManager : MonoBehaviour
{
	public class ActorMaterial
	{
		public EWShaderType _shaderType = EWShaderType.EWShaderType_Default;
		public bool _enabled;
		public bool _isHero;
		public Transform _lightPos;
		public SceneSettings _lightInfo;
		public bool _isSupportXRay;
		public bool _useRimLight;
		public bool _isUseNormalTex;
		public Color _rimColor;
		public Color _customColor;
		public bool _isFlashing;
		public Color _flashColor;
		public float _flashEnd;
		public bool _isFading;
		public float _fadeStart;
		public float _fadeTime;
		public float _alpha = 1.0f;
		public int _weaponLevel;
	}

	private static MaterialManager _instance = null;
	public static MaterialManager Instance
	{
		get
		{
			return _instance;
		}
	}

	private Dictionary<GameObject, ActorMaterial> _actors = new Dictionary<GameObject, ActorMaterial>();

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		_instance = null;
	}

	void Update()
	{
		float now = Time.time;
		foreach (ActorMaterial actor in _actors.Values)
		{
			if (actor._isFlashing && now >= actor._flashEnd)
			{
				actor._isFlashing = false;
			}
			if (actor._isFading && now >= actor._fadeStart)
			{
				actor._alpha = actor._fadeTime > 0f ? Mathf.Clamp01(1.0f - (now - actor._fadeStart) / actor._fadeTime) : 0f;
				if (actor._alpha <= 0f)
				{
					actor._isFading = false;
				}
			}
		}
	}

	/// <summary>
	/// The state of thisObject, made when it is not registered yet.
	/// </summary>
	public ActorMaterial Register(GameObject thisObject)
	{
		ActorMaterial actor;
		if (!_actors.TryGetValue(thisObject, out actor))
		{
			actor = new ActorMaterial();
			_actors[thisObject] = actor;
		}
		return actor;
	}

	public void SetMaterial(GameObject thisObject, EWShaderType shaderType)
	{
		Register(thisObject)._shaderType = shaderType;
	}

	public void UnregisterMaterial(GameObject thisObject)
	{
		_actors.Remove(thisObject);
	}

	/// <summary>
	/// Forgets every actor, e.g. when a level is left.
	/// </summary>
	public void Clear()
	{
		_actors.Clear();
	}
}
