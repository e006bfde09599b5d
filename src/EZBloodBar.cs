/*
 * Shows a health bar in one of two modes. With _dragonBloodBar set, the bar stays where its parent
 * puts it and animates a rise to full, a trailing drop and a pulsing red head overlay. Otherwise
 * it follows a world anchor each frame by projecting it through the main camera into the UI
 * camera. In both modes the _up sprite is resized at once to the target fraction, while the
 * _center sprite eases toward it in LateUpdate and leaves a visible trail when health falls.
 * Values are fractions clamped to 0..1.
 */
using UnityEngine;

public class EZBloodBar : MonoBehaviour
{
    public PackedSprite _down;
    public PackedSprite _center;
    public PackedSprite _up;
    public PackedSprite _dead;
    Vector2 _centerSize;
    Vector2 _upSize;
    Vector2 _tmpSize = Vector2.zero;
    Camera _mainCamera;
    Camera _uiCamera;
    Transform _transform;
    Transform _anchor;
    /// <summary>
    /// _target holds the latest health fraction, and _current holds the width fraction shown by
    /// _center, which chases _target.
    /// </summary>
    float _target;
    float _current;
    public float _depth = 1000;
    public bool _dragonBloodBar = false;
    bool _headFlashFlag = false;
    float _headTimer = 0.2f;
    float _headAlpha = 0.45f;
    public PackedSprite _headRed;

    float _headSpeed;

    bool _isUp;

    private bool _enable = true;

    /// <summary>
    /// Attached anchor object
    /// </summary>
    public Transform Anchor
    { get { return _anchor; } set { _anchor = value; } }

    /// <summary>
    /// show head flash when long bar lost
    /// </summary>
    public void HeadFlash(bool active)
    {
        // Fades the red head overlay from transparent up to _headAlpha and back down, taking
        // _headTimer seconds each way. With 0.45 and 0.2 the speed is 2.25 alpha per second. A
        // call made while a flash runs is ignored.
        if (!_headFlashFlag)
        {
            _headFlashFlag = true;

            Color c = Color.white;
            c.a = 0;
            _headRed.Color = c;

            _headSpeed = _headAlpha / _headTimer;
        }
    }

    /// <summary>
    /// Hides the dead marker and snaps the bar to its new parent's origin at unit scale, so a bar
    /// can be reused under another parent.
    /// </summary>
    public void SetHudParent(Transform parent)
    {
        _dead.Hide(true);
        this.transform.parent = parent;
        this.transform.localPosition = Vector3.zero;
        this.transform.localRotation = Quaternion.identity;
        this.transform.localScale = new Vector3(1, 1, 1);
    }

    /// <summary>
    /// Hide/Reveal the objects in the hierarchy.
    /// </summary>
    public bool Enable
    {
        get { return _enable; }
        set
        {
            _enable = value;
            gameObject.SetActive(_enable);
        }
    }

    void Awake()
    {
        _transform = transform;
        _mainCamera = Camera.main;
        _uiCamera = UIManager.mainCamera;
        // These cached sizes are the full-health sizes, and later widths are them scaled by a
        // fraction.
        _centerSize.x = _center.width;
        _centerSize.y = _center.height;
        _upSize.x = _up.width;
        _upSize.y = _up.height;
        _isUp = false;

        if (null != _headRed)
        {
            Color c = Color.white;
            c.a = 0;
            _headRed.Color = c;
        }
    }

    public void SetFullHp()
    {
        // The bar starts almost empty, and LateUpdate grows both sprites at 0.5 per second, so it
        // fills in about two seconds. The rise only runs in dragon mode.
        SetValue(0.01f);
        _target = 1;
        _isUp = true;
    }
    /// <summary>
    /// Sets the target percentage of the bloodbar.
    /// </summary>
    /// <param name="toTarget">Percentage</param>
    public void ChangeValue(float toTarget)
    {
        if (toTarget <= 0)
        {
            toTarget = 0;
        }
        if (toTarget > 1)
        {
            toTarget = 1;
        }

        // In dragon mode only, a drop below the shown value triggers the head flash.
        if (_dragonBloodBar)
        {
            if (toTarget < _current)
                HeadFlash(true);
        }
        _target = toTarget;
        ReCalUp();
    }

    /// <summary>
    /// Sets the percentage of the bloodbar.
    /// </summary>
    /// <param name="toTarget">Percentage</param>
    public void SetValue(float toTarget)
    {
        if (toTarget <= 0)
        {
            toTarget = 0;
        }
        if (toTarget > 1)
        {
            toTarget = 1;
        }

        // Setting both fields leaves LateUpdate no gap to ease across.
        _current = _target = toTarget;

        ReCalUp();
    }

    public void ReCalUp()
    {
        _tmpSize = _upSize;
        _tmpSize.x *= _target;
        _up.SetSize(_tmpSize.x, _tmpSize.y);
    }

    public void OwnerDie()
    {
        if (_dragonBloodBar)
            _dead.Hide(false);
    }

    public void Dismiss()
    {
        if (_dragonBloodBar)
        {
            _dead.Hide(false);
        }
        else
        {
            if (GameObjectPool.Instance != null)
                GameObjectPool.Instance.Release(this.gameObject);
        }
    }
    // Update is called once per frame
    void LateUpdate()
    {
        if (_dragonBloodBar)
        {
            if (_headFlashFlag)
            {
                Color c = _headRed.Color;
                // Alpha climbs until it passes _headAlpha, where the direction flips. The flash
                // ends when alpha falls below zero.
                c.a += Time.deltaTime * _headSpeed;
                if (c.a > _headAlpha)
                {
                    c.a = _headAlpha;
                    _headSpeed *= -1;
                }

                if (c.a < 0)
                {
                    c.a = 0;
                    _headFlashFlag = false;
                }

                _headRed.Color = c;
            }

            // This is the rise started by SetFullHp: both sprites grow together, linearly, until
            // they reach _target.
            if (_isUp)
            {
                _current = _current + Time.deltaTime * 0.5f;
                if (_current >= _target)
                {
                    _current = _target;
                    _isUp = false;
                }


                Vector2 tmpSize = _centerSize;
                tmpSize.x *= _current;
                _center.SetSize(tmpSize.x, tmpSize.y);

                tmpSize = _upSize;
                tmpSize.x *= _current;
                _up.SetSize(tmpSize.x, tmpSize.y);
            }
            else if (Mathf.Abs(_current - _target) > 0.005f)
            {
                // Closes a fraction of the gap each frame, about 3.3% at 60 fps, and stops once
                // within 0.005.
                _current = Mathf.Lerp(_current, _target, Time.deltaTime * 2);

                Vector2 tmpSize = _centerSize;
                tmpSize.x *= _current;
                _center.SetSize(tmpSize.x, tmpSize.y);
            }
            else if (_target <= 0)
            {
                // An emptied bar hides its center sprite once the easing has settled.
                _center.Hide(true);
            }
        }
        else
        {
            if (_mainCamera != null && _uiCamera != null && _anchor != null)
            {
                if (_target <= 0)
                {
                    // A non-dragon bar deactivates itself at zero health, which also stops its
                    // updates.
                    this.gameObject.SetActive(false);
                }

                if (Mathf.Abs(_current - _target) > 0.005f)
                {
                    _current = Mathf.Lerp(_current, _target, Time.deltaTime * 2);

                    Vector2 tmpSize = _centerSize;
                    tmpSize.x *= _current;
                    _center.SetSize(tmpSize.x, tmpSize.y);
                }

                //update depth;
                Vector3 en_viewport = _mainCamera.WorldToViewportPoint(_anchor.position);
                // Points behind the camera would project mirrored, so they are moved to viewport
                // (-2, -2), off screen.
                if (en_viewport.z < 0)//At the back of mainCamera
                {
                    en_viewport.x = -2f;
                    en_viewport.y = -2f;
                }

                // The real depth is replaced by a fixed distance from the UI camera, so every bar
                // sits in one plane.
                en_viewport.z = _depth;
                _transform.position = _uiCamera.ViewportToWorldPoint(en_viewport);
            }
        }
    }
}
