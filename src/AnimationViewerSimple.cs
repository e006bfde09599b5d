/*
 * Plays clips by name, with no state codes or speed handling, and forwards a small set of
 * animation events to delegates. In Awake it looks up its Animation and AniClip. If the parent
 * carries an IObjectEW, it registers itself with that parent's BulletBase.
 */
using UnityEngine;

[System.Serializable]
public class AnimationViewerSimple : MonoBehaviour
{
	public delegate void EventHandle(int param);
	public delegate void EventHandle3(int param, EW_ANI_EVENT_TYPE eventType,int eventParam);
	private AniClip 			_aniClip;
	private Animation			_animationSource;
	[HideInInspector]			public string			_currentAni;
	
	public EventHandle				AnimationOver;
	public EventHandle				CameraIsShake;
	public EventHandle				FireRangeDamage;
	public EventHandle				PlayParticleEffect;
	
	private   Transform 		thisTransform;
	private	  AnimationState 	_currentState;
	
	private float[] _aniSpeed;
	public ParticleListArray _particleListArray;

	/// <summary>
	/// Gets animation info
	/// </summary>
	/// <value>The clip info.</value>
	public AniClip ClipInfo		{ get { return _aniClip;	} }
	
	public void ResetAllInterface()
	{
		AnimationOver = null;
		CameraIsShake = null;
		FireRangeDamage = null;
		PlayParticleEffect = null;
	}

	void Awake() 
	{
		thisTransform 	 = transform;
		_animationSource = GetComponent<Animation>() as Animation;
		_aniClip = GetComponent<AniClip>();
		// Assumes a parent that has an IObjectEW also has a BulletBase.
		if (thisTransform.parent != null && thisTransform.parent.GetComponent<IObjectEW>()!=null)
		{
			BulletBase bl = thisTransform.parent.GetComponent<BulletBase>();
			bl._aniViewSimple = this;
		}
	}
	
	private void AniOver(int param)
	{
	}
	
	private void EventFireRange(int param)
	{
	}
	
	private void EventSetCameraAni(int param)
	{
		CameraController.Inst().SetCameraAnimation(param);	
	}
	
	private void EventPlayParticle(int param)
	{
		// Forwards every event with no state filter.
		PlayParticleEffect(param);
	}
	
	private void PlayParticleByName(string name)
	{
		char[] charSeparators = new char[] {'&'};
		// The event string has the form clipName&particleName; the particle plays only while that
		// clip is current.
		string[] data_array = name.Split(charSeparators, System.StringSplitOptions.RemoveEmptyEntries);
		if (_currentAni == data_array[0])
		{
			_particleListArray.PlayParticle(data_array[1]);
		}
	}
	
	public void SetAniLoop( string aniName, WrapMode wrapMode )
	{
		if (null != _animationSource)
		{
			_animationSource[aniName].wrapMode = wrapMode;
		}
	}

	public void ConnectFuntion( ref EventHandle src, EventHandle targ )
	{
		src = (EventHandle)EventHandle.Combine( src, targ );
	}

	public void ConnectFuntion( ref EventHandle3 src, EventHandle3 targ )
	{
		src = (EventHandle3)EventHandle3.Combine( src, targ );
	}
	
	public void DisconnectFuntion( ref EventHandle src, EventHandle targ )
	{
		src = (EventHandle)EventHandle.Remove( src, targ );
	}
	
	public void DisconnectFuntion( ref EventHandle3 src, EventHandle3 targ )
	{
		src = (EventHandle3)EventHandle3.Remove( src, targ );
	}

	public void PlayAni( string name )
	{
		if( _animationSource != null )
		{
			// Play with its default mode stops the other clips on the same layer.
			_animationSource.Play(name);
		}
	}

	public void EventPlaySFX(string name)
	{
		SoundManager.Instance.PlaySoundEffect(name, thisTransform.position);
	}
	
	void OnDestroy()
	{
		// Dropping the delegates keeps listeners from being referenced after destruction.
		ResetAllInterface();
	}

	public bool AllOver()
	{
		return !_animationSource.isPlaying;
	}
}
