/*
 * Serializable settings for one skill camera move, plus the math that applies it. RunCamera
 * expects trans.position to be an offset from a target at the origin. It yaws that offset about
 * world up, pitches it about the horizontal axis perpendicular to it, and pushes it outward by
 * _radius, each scaled by percent. The four-argument form blends each parameter from a previous
 * skill camera instead of from zero.
 */
using UnityEngine;
using System;

[Serializable]
public class SkillCamera
{
    public string _cameraName;
    public float _fadeIn;
    public float _last;
    public float _fadeOut;
    public float _horizontalRotation;
    public float _verticalRotation;
    public float _radius;
    public float _fieldOfView;
    public string _shakeEffect;
    public float _shakeTime;

    void Start()
    {
    }

    public void RunCamera(float percent, ref Camera cam, ref Transform trans)
    {
        Vector3 va = trans.position;
        // For example, _horizontalRotation 90 at percent 0.5 yaws the offset by 45 degrees.
        va = Quaternion.AngleAxis(_horizontalRotation * percent, Vector3.up) * va;
        va = Quaternion.AngleAxis(_verticalRotation * percent, Vector3.Cross(Vector3.up, va.normalized)) * va;
        va += va.normalized * (_radius * percent);

        trans.position = va;
        cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, _fieldOfView, percent);
    }


    public void RunCamera(float percent, ref Camera cam, ref Transform trans, SkillCamera lastCam)
    {
        Vector3 va = trans.position;
        // At percent 0 this reproduces lastCam's move exactly, so switching skill cameras does not
        // make the view jump.
        va = Quaternion.AngleAxis(_horizontalRotation * percent + lastCam._horizontalRotation * (1 - percent), Vector3.up) * va;
        va = Quaternion.AngleAxis(_verticalRotation * percent + lastCam._verticalRotation * (1 - percent), Vector3.Cross(Vector3.up, va.normalized)) * va;
        va += va.normalized * (_radius * percent + lastCam._radius * (1 - percent));
        trans.position = va;
        cam.fieldOfView = Mathf.Lerp(lastCam._fieldOfView, _fieldOfView, percent);
    }
}
