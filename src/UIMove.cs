/*
 * Plays small UI tweens on a transform. Each UIMoveType describes one move: either a position and
 * scale offset driven by an easing function, or a named Animation clip. UIMove runs one move at a
 * time. Awake fixes each offset relative to the transform's position at that moment and picks its
 * easing function. Update moves a timer forward or backward, turns it into a progress value _t and
 * applies start plus _t times offset. When a move ends, the current position becomes the start for
 * the next move, so moves chain, and the finish callback fires.
 */
using UnityEngine;

[System.Serializable]
public class UIMoveType
{
    public enum MoveType
    {
        animation,
        exp,
        elasticOut,
        elasticIn,
        linear
    }
    public Vector3 _deltaVector = new Vector3(0,0,0);
    public Vector3 _deltaScale = new Vector3(0, 0, 0);
    public bool _isChangeScale = false;
    public Transform _targetTransform;
    public bool _isChangePos = true;
    public MoveType _type;
    public string _animationName;
    public float _duration;
    public float _elasticAmp = 0;

    public float _exp1 = 2;
    public float _exp2 = 10;
    public float _elasticPer = 0.3f;
  
    public delegate float Interpolator(float time);
    [HideInInspector]
    public  Interpolator _inter;
    [HideInInspector]
    public bool _isReverse;

    public bool _isToggle = true;

    /// <summary>
    /// Offsets are the target's local position and scale minus the given transform's, and are
    /// replaced only when a target is set.
    /// </summary>
    public void setDeltaVector(Transform trans)
    {
        if (_targetTransform != null)
        {
            _deltaVector = _targetTransform.localPosition - trans.localPosition;
            _deltaScale = _targetTransform.localScale - trans.localScale;
        }
    }

    /// <summary>
    /// The animation type leaves _inter unset; Update never calls it for that type.
    /// </summary>
    public void setInter()
    {
        switch (_type)
        {
            case MoveType.exp:
                _inter = exp;
                break;
            case MoveType.elasticOut:
                _inter = elasticOut;

                break;
            case MoveType.elasticIn:
                _inter = elasticIn;
                break;
            case MoveType.linear:
                _inter = linear;
                break;
            default:
                break;
        }
    }

    public float linear(float time)
    {
        // Clamped, so time past the duration or below zero gives the end values.
        return Mathf.Clamp01(time / _duration);
    }
    /// <summary>
    /// The defaults 2 and 10 give 1 - 2^(-10 × time/duration). At half the duration that is 1 -
    /// 2^-5 = 0.96875, and at the end it jumps from about 0.999 to exactly 1.
    /// </summary>
    public float exp(float time)
    {
        if (time >= _duration)
        {
            return 1;
        }
        if (time <= 0)
        {
            return 0;
        }
        return 1f-Mathf.Pow(_exp1, -_exp2 * time / _duration);
    }

    public float elasticOut(float time)
    {
        if (time >= _duration)
        {
            return 1;
        }
        if (time <= 0)
        {
            return 0;
        }
        time = time / _duration;
        float period = _duration * _elasticPer;
        float s;
        // An amplitude below 1 is raised to 1 in the field itself, so later calls take the other
        // branch, where Asin(1) gives the same quarter-period phase.
        if (_elasticAmp < 1.0f)
        {
            _elasticAmp = 1.0f;
            s = period / 4.0f;
        }
        else
        {
            s = period / (2.0f * Mathf.PI) * Mathf.Asin(1.0f / _elasticAmp);
        }

        // The sine uses the original time (time × _duration), so the wave's period is _duration ×
        // _elasticPer seconds, while the 2^(-10 × fraction) envelope damps the overshoot toward 1.
        return _elasticAmp * Mathf.Pow(2, -10 * time) * Mathf.Sin((time * _duration - s) * (2.0f * Mathf.PI) / period) + 1;
    }

    public float elasticIn(float time)
    {
        if (time >= _duration)
        {
            return 1;
        }
        if (time <= 0)
        {
            return 0;
        }
        time = time / _duration;
        float period = _duration * _elasticPer;
        float s;
        if (_elasticAmp < 1.0f)
        {
            _elasticAmp = 1.0f;
            s = period / 4.0f;
        }
        else
        {
            s = period / (2.0f * Mathf.PI) * Mathf.Asin(1.0f / _elasticAmp);
        }

        float a = _elasticAmp;
        float p1 = 2;
        float p2 = 10;
        // p3 is the normalized time minus one, so 2^(10 × p3) grows from 2^-10 near the start to 1
        // at the end; the assignment also shifts the time used in the sine.
        float p3 = (time -= 1);
        return -(a * Mathf.Pow(p1, p2 * p3) * Mathf.Sin((time * _duration - s) * (2.0f * Mathf.PI) / period));

    }

    public void play(bool isReverse, Animation anim)
    {
        _isReverse = isReverse;
        if (_type == MoveType.animation)
        {
            anim[_animationName].speed = isReverse? -1: 1;
            anim.Play(_animationName);
        }
    }
}

public class UIMove : MonoBehaviour
{
    [HideInInspector]
    public float _t;
    public UIMoveType[] _types;

    Vector3 _oriPos;
    Vector3 _startPos;
    Vector3 _oriScale;
    Vector3 _startScale;
    bool _isPlaying;
    Transform _trans;
    float _timer;
    UIMoveType _currentMove;

    Animation _animation;

    int _toggleIndex = -1;
    bool _toggleReverse;

    public delegate void OnFinishAnim(UIMoveType moveType);
    OnFinishAnim _finishCallBack;

    public OnFinishAnim FinishCallBack{ set{_finishCallBack = value;}}
    // Use this for initialization
    void Awake()
    {
        _trans = transform;
        _animation = animation;
        _oriPos = new Vector3(_trans.localPosition.x,_trans.localPosition.y,_trans.localPosition.z);
        _oriScale = new Vector3(_trans.localScale.x, _trans.localScale.y, _trans.localScale.z);
        _startPos = new Vector3(_oriPos.x, _oriPos.y, _oriPos.z);
        _startScale = new Vector3(_oriScale.x, _oriScale.y, _oriScale.z);
        foreach (UIMoveType ty in _types)
        {
            ty.setDeltaVector(_trans);
            ty.setInter();
        }
    }
	// Use this for initialization
	void Start () {
	}

    public Transform getTrans()
    {
        return _trans;
    }
    // Update is called once per frame
    void Update()
    {
        if (_isPlaying)
        {
            
            if (_currentMove._type != UIMoveType.MoveType.animation)
            {
                if (_currentMove._isReverse)
                {
                    _timer -= Time.deltaTime;
                }
                else
                {
                    _timer += Time.deltaTime;
                }
                // Animation-type moves do not update _t here, so any position or scale change they
                // enable uses the last progress value.
                _t = _currentMove._inter(_timer);
                if (_currentMove._isReverse)
                {
                    if (_timer <= 0)
                    {
                        _isPlaying = false;
                    }
                }
                else
                {
                    if (_timer >= _currentMove._duration)
                    {
                        _isPlaying = false;
                    }
                }
            }
            else
            {
                _isPlaying = _animation.IsPlaying(_currentMove._animationName);
            }
            if (_currentMove._isChangePos)
            {
                _trans.localPosition = new Vector3((_startPos.x + _t * _currentMove._deltaVector.x), (_startPos.y + _t * _currentMove._deltaVector.y), (_startPos.z + _t * _currentMove._deltaVector.z));
            }
            if (_currentMove._isChangeScale)
            {
                _trans.localScale = new Vector3((_startScale.x + _t * _currentMove._deltaScale.x), (_startScale.y + _t * _currentMove._deltaScale.y), (_startScale.z + _t * _currentMove._deltaScale.z));
            }
            if (!_isPlaying)
            {
                // Only position carries over between moves; _startScale stays as set in Awake or
                // reset.
                _startPos = new Vector3(_trans.localPosition.x, _trans.localPosition.y, _trans.localPosition.z);
                if (_finishCallBack != null)
                {
                    _finishCallBack(_currentMove);
                }
            }
        }
    }

    public UIMoveType getMoveType(int index)
    {
        return _types[index];
    }

    /// <summary>
    /// Matches by reference and returns -1 when the move is not in _types.
    /// </summary>
    public int getIndexOfMove(UIMoveType move)
    {
        int i = 0;
        foreach (UIMoveType type in _types)
        {
            if (type == move)
            {
                return i;
            }
            i++;
        }
        return -1;
    }

    public void play(int index, bool isReverse = false)
    {
        play(index, isReverse, true);
    }

    /// <summary>
    /// With toggling on, asking for the same move in the same direction as the last toggled call
    /// only fires the finish callback and does not replay. Example: play(0) twice runs once, then
    /// play(0, true) runs it back.
    /// </summary>
    public void play(int index, bool isReverse, bool isToggle)
    {
        // A reverse right after this move ran forward returns to where the forward move began.
        bool afterForward = _toggleIndex == index && !_toggleReverse && !_isPlaying;
        if (isToggle)
        {
            if (_toggleIndex == index && _toggleReverse == isReverse)
            {
                if (_finishCallBack != null)
                {
                    _finishCallBack(_types[index]);
                }
                return;
            }
            else
            {
                _toggleIndex = index;
                _toggleReverse = isReverse;
            }
        }
        // A forward run leaves _startPos at its end point, so subtracting the offset lets the
        // reverse run, with _t going from 1 to 0, end where the forward run began. Example: start
        // (0,0), offset (100,0): forward ends at (100,0), _startPos becomes (0,0), and the reverse
        // goes from (100,0) back to (0,0).
        if (isReverse && afterForward)
        {
            _startPos -= _types[index]._deltaVector;
        }
        _types[index].play(isReverse, _animation);

        _currentMove = _types[index];
        _isPlaying = true;
        _timer = isReverse ? _currentMove._duration : 0;
    }

    public bool IsPlaying { get { return _isPlaying; } }

    public void reset()
    {
        _isPlaying = false;
        // Clearing the toggle index lets the next play of any move run instead of being skipped.
        _toggleIndex = -1;
        if (_animation != null)
        {
            _animation.Stop();
        }
        _trans.localPosition = new Vector3(_oriPos.x, _oriPos.y, _oriPos.z);
        _startPos = new Vector3(_oriPos.x, _oriPos.y, _oriPos.z);
        _trans.localScale = new Vector3(_oriScale.x, _oriScale.y, _oriScale.z);
        _startScale = new Vector3(_oriScale.x, _oriScale.y, _oriScale.z);
    }

    /// <summary>
    /// Jumps straight to the end of a move and makes that the new start, without changing scale,
    /// toggle state or the playing flag.
    /// </summary>
    public void gotoMove(int index)
    {
        _startPos += _types[index]._deltaVector;
        _trans.localPosition = new Vector3(_startPos.x, _startPos.y, _startPos.z);
    }
}
