/*
 * Wraps Unity particle systems behind a common set of play controls and drives a group of them
 * from one component that times their life, follows an anchor and hands the object back to a pool
 * when finished. EWParticle has empty controls and EWSystemParticle passes each one to a single
 * ParticleSystem. ParticlePlayer.Init builds or resets the wrapper array, picks the lifetime and
 * stores the manager, id, callback and anchor. Play, Pause and the other controls then reach every
 * wrapper. LateUpdate either counts LifeTime down to Stop or polls IsOver, and both paths set
 * IsDone, whose setter does the cleanup.
 */
using System;
using UnityEngine;
using System.Collections;

/*
 * 
 * Generic class for any particle system
 * 
 */
[Serializable]
public class EWParticle
{
    public virtual void Play()
    {
    }

    public virtual void Pause()
    {
    }

    public virtual void Resume()
    {
    }

    public virtual void Stop()
    {
    }

    public virtual void Reset()
    {
    }

    public virtual void Deactive()
    {
    }

    public virtual void Reactive()
    {
    }

    public virtual void RePlay()
    {
    }

    public virtual bool IsAlive()
    {
        return false;
    }

    public virtual float Duration()
    {
        return 0;
    }

    public virtual bool IsLoop()
    {
        return false;
    }
}

[Serializable]
public class EWSystemParticle : EWParticle
{
    /// <summary>
    /// Set only by GenerateEWSystemParticle; every override here dereferences it, so an instance
    /// must come from that factory.
    /// </summary>
    private ParticleSystem particle;

    public override void Play()
    {
        particle.Play();
    }

    public override void Pause()
    {
        particle.Pause();
    }

    public override void Deactive()
    {
        // Stops new particles from being emitted while those already out finish their life;
        // Reactive turns emission back on and plays again.
        particle.enableEmission = false;
    }

    public override void Reactive()
    {
        particle.enableEmission = true;
        particle.Play();
    }

    public override void RePlay()
    {
        // Rewinding time to 0 before Play restarts the system from its start instead of continuing
        // from where it stopped.
        particle.time = 0;
        particle.Play();
    }

    public override void Resume()
    {
        particle.Play();
    }

    public override void Stop()
    {
        particle.Stop();
    }

    public override void Reset()
    {
        particle.Clear();
    }

    public override bool IsAlive()
    {
        return particle.IsAlive();
    }

    public override float Duration()
    {
        return particle.duration;
    }

    public override bool IsLoop()
    {
        return particle.loop;
    }

    public static EWSystemParticle GenerateEWSystemParticle(ParticleSystem ps)
    {
        return new EWSystemParticle { particle = ps };
    }
}

public class ParticlePlayer : MonoBehaviour
{
    public delegate void ParticleOnOver();
    public ParticleSystem[] _systemParticles;
    public Animation[] _customParticles;
    public bool _dontDestroyWhenDone = false;
    [HideInInspector]
    public EWParticle[] _internalParticles;
    protected bool _isDone = false;
    protected int _id = 0;
    protected Transform _anchor = null;
    protected bool _followTransform = false;
    protected Transform _thisTransform = null;
    protected ParticleManager _pManager = null;
    public ParticleOnOver OnOver = null;

    /// <summary>
    /// -1 means no countdown, so LateUpdate ends the player only through IsOver; _deadTime is the
    /// delay in seconds before release, and zero or less releases at once.
    /// </summary>
    protected float _lifeTime = -1;
    protected float _deadTime = -1;

    public bool FollowTransform
    {
        set
        {
            _followTransform = value;
        }
    }

    public int ID
    {
        get
        {
            return _id;
        }
        set
        {
            _id = value;
        }
    }

    public Transform ThisTransform
    {
        get
        {
            return _thisTransform;
        }
        set
        {
            _thisTransform = value;
        }
    }


    public bool IsDone
    {
        get
        {
            return _isDone;
        }
        set
        {
            _isDone = value;
            // Cleanup happens only when set to true on a player without _dontDestroyWhenDone: it
            // leaves the manager, disables LateUpdate, drops the anchor, then fires OnOver and
            // clears it so the callback runs at most once per Init.
            if (_isDone && !_dontDestroyWhenDone)
            {
                if (_pManager != null)
                {
                    _pManager.RemoveAt(_id);
                }
                enabled = false;
                _anchor = null;
                if (OnOver != null)
                {
                    OnOver();
                    OnOver = null;
                }
                DestoryPlayer();
            }
        }
    }

    public float LifeTime
    {
        get { return _lifeTime; }
        set { _lifeTime = value; }
    }

    public float DeadTime
    {
        get { return _deadTime; }
        set { _deadTime = value; }
    }

    public virtual void Init(float lifeTime, ParticleManager pm, int id, ParticleOnOver pov, Transform anchor)
    {
        Init(lifeTime, pm, id, pov, anchor, false);
    }

    public virtual void Init(float lifeTime, ParticleManager pm, int id, ParticleOnOver pov, Transform anchor, bool isFollowOwner)
    {
        _pManager = pm;
        _isDone = false;
        bool loop = false;
        if (_internalParticles == null || _internalParticles.Length == 0)
        {
            // The first _systemParticles.Length slots wrap the particle systems, and the slots
            // counted for _customParticles hold plain EWParticle entries.
            _internalParticles = new EWParticle[_systemParticles.Length + _customParticles.Length];
            for (int i = 0; i < _systemParticles.Length; i++)
            {
                _internalParticles[i] = EWSystemParticle.GenerateEWSystemParticle(_systemParticles[i]);
            }
            for (int i = _systemParticles.Length; i < _internalParticles.Length; i++)
            {
                _internalParticles[i] = new EWParticle();
            }
        }
        else
        {
            // A reused player keeps its wrappers and just clears their particles.
            foreach (var v in _internalParticles)
            {
                v.Reset();
            }
        }

        //The Order of lifetime : custom lifeTime > Loop Lifetime > Default lifetime;
        if (lifeTime < 0)
        {
            // A negative lifeTime leaves _lifeTime at -1 whether or not a wrapper loops, so there
            // is no countdown and a looping player runs until Stop is called.
            _lifeTime = -1;
            foreach (var v in _internalParticles)
            {
                loop |= v.IsLoop();
            }

            if (loop)
            {
                LifeTime = -1;
            }
        }
        else
        {
            _lifeTime = lifeTime;
        }

        OnOver = pov;
        _id = id;
        // A null anchor keeps whatever _anchor was left from an earlier use.
        if (anchor != null)
        {
            _anchor = anchor;
        }
        ThisTransform = gameObject.transform;
        // With isFollowOwner, LateUpdate copies the anchor's forward direction as well as its
        // position.
        if (isFollowOwner)
        {
            FollowTransform = anchor.transform ? true : false;
        }
    }

    public virtual void Play()
    {
        // Re-enabling the component restarts the LateUpdate countdown and follow logic that Pause
        // switched off.
        enabled = true;
        foreach (var v in _internalParticles)
        {
            v.Play();
        }
    }

    public virtual void Resume()
    {
        enabled = true;
        foreach (var v in _internalParticles)
        {
            v.Resume();
        }
    }

    public virtual void Stop()
    {
        for (int i = 0; i < _internalParticles.Length; i++)
        {
            _internalParticles[i].Stop();
        }

        // Setting IsDone after every wrapper has stopped triggers the setter's cleanup and
        // release.
        IsDone = true;

    }

    public virtual void Pause()
    {
        // Disabling the component freezes the LifeTime countdown while paused.
        enabled = false;
        foreach (var v in _internalParticles)
        {
            v.Pause();
        }

    }

    public virtual void DeActive()
    {
        foreach (var v in _internalParticles)
        {
            v.Deactive();
        }

    }

    public virtual void RePlay()
    {
        foreach (var v in _internalParticles)
        {
            v.RePlay();
        }
    }

    public virtual void DestoryPlayer()
    {
        if (DeadTime > 0)
        {
            StartCoroutine(DestroyParticleObject(DeadTime));
        }
        else
        {
            // Unity cannot start a coroutine on an inactive GameObject, so the object is activated
            // before the zero-delay release is scheduled.
            if (!gameObject.activeSelf)
                gameObject.SetActive(true);
            StartCoroutine(DestroyParticleObject(0));
        }
        return;
    }

    IEnumerator DestroyParticleObject(float time)
    {
        yield return new WaitForSeconds(time);

        // Without a pool instance the object is left as it is; objects on layer UI2 are moved back
        // to UI before going into the pool.
        if (GameObjectPool.Instance != null)
        {
            if (this.gameObject.layer == LayerMask.NameToLayer("UI2"))
                Utils.ChangeLayerAll(this.gameObject, LayerMask.NameToLayer("UI"));
            GameObjectPool.Instance.Release(gameObject);
        }
    }

    protected virtual bool IsOver()
    {
        // An empty array counts as over. Any looping wrapper returns false at once; otherwise the
        // result is true only when no wrapper is alive, and plain EWParticle entries, which are
        // neither looping nor alive, never hold the player open.
        bool over = true;
        foreach (var v in _internalParticles)
        {
            if (v.IsLoop())
            {
                over = false;
                break;
            }
            over &= !v.IsAlive();
        }
        return over;
    }

    void LateUpdate()
    {

        // For example, LifeTime 2 at 60 frames per second reaches zero after about 120 frames and
        // calls Stop; later frames fall to the else branch, where IsDone is already true.
        if (LifeTime > 0)
        {
            LifeTime -= Time.deltaTime;
            if (LifeTime <= 0)
            {
                Stop();
            }
        }
        else if (IsDone == false && IsOver())
        {
            IsDone = true;
        }

        // The position follows the anchor every frame until the anchor is cleared or destroyed.
        if (_anchor)
        {
            ThisTransform.position = _anchor.position;
        }

        if (_followTransform && _anchor)
        {
            ThisTransform.forward = _anchor.forward;
        }

    }

    public void ForceRemove()
    {
        // Destroys the object outright rather than pooling it, without calling RemoveAt or OnOver.
        enabled = false;
        _anchor = null;
        OnOver = null;
        UnityEngine.Object.DestroyObject(gameObject);
    }

    void OnDestroy()
    {
        OnOver = null;
    }


}
