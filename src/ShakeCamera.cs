/*
 * Plays a shake clip on the camera's Animation for a set time, scaling the animated object, then
 * returns to the idle clip at normal scale. CameraController advances it once per frame through
 * Update.
 */
using UnityEngine;

public class ShakeCamera
{
    protected Animation _anim;
    protected float _duration;
    protected float _tick;
    protected string _idle;

    public void SetAnim(Animation anim, string defaultAnim)
    {
        _anim = anim;
        _idle = defaultAnim;
    }

    public void Shake(string anim, float duration, float scale)
    {
        _anim.gameObject.transform.localScale = Vector3.one * scale;
        _anim.Play(anim);
        // A duration of zero or less is never counted down, so such a shake lasts until StopShake
        // is called.
        _duration = duration;
        _tick = 0;
    }

    public void Update(float deltaTime)
    {
        if (_duration > 0)
        {
            _tick += deltaTime;

            if (_duration <= _tick)
            {
                StopShake();
            }
        }
    }

    public void StopShake()
    {
        // A value of -1 marks that no shake is running.
        _duration = -1;
        _anim.gameObject.transform.localScale = Vector3.one;
        _anim.Play(_idle);
    }
}
