/*
 * Keeps a monster's name label over its anchor by projecting the anchor through the main camera
 * into the UI camera every frame. Once the monster is no longer alive, the text is hidden. Labels
 * are returned to GameObjectPool on Dismiss.
 */
using UnityEngine;

public class MonsterName : MonoBehaviour
{

    public SpriteText _name;

    public float _depth = 180;


    Camera _mainCamera;
    Camera _uiCamera;
    Transform _transform;

    /// <summary>
    /// Monster ActionController
    /// </summary>
    ActionController _enemy;
    Transform _anchor;
    /// <summary>
    /// Attached anchor object
    /// </summary>
    public Transform Anchor
    {
        get { return _anchor; }
        set
        {
            // The anchor must have a parent, because that parent's ActionController supplies the
            // alive check.
            _anchor = value;
            _enemy = _anchor.parent.gameObject.GetComponent<ActionController>();
        }
    }

    void Awake()
    {
        _transform = transform;
        _mainCamera = Camera.main;
        _uiCamera = UIManager.mainCamera;
    }

    public void SetName(string name)
    {
        _name.Text = name;
        _name.Hide(false);
    }

    public void Dismiss()
    {
        // References are cleared before release, so a pooled label stops tracking until a new
        // Anchor is set.
        _enemy = null;
        _anchor = null;
        if (GameObjectPool.Instance != null)
            GameObjectPool.Instance.Release(this.gameObject);
    }
    // Update is called once per frame
    void LateUpdate()
    {
        if (_mainCamera != null && _uiCamera != null && _anchor != null)
        {
            if (_enemy != null && !_enemy.IsAlive)
            {
                _name.Hide(true);
            }

            Vector3 en_viewport = _mainCamera.WorldToViewportPoint(_anchor.position);
            // Anchors behind the camera are pushed off screen instead of being drawn mirrored.
            if (en_viewport.z < 0)//At the back of mainCamera
            {
                en_viewport.x = -2f;
                en_viewport.y = -2f;
            }

            // A fixed distance from the UI camera replaces the real depth.
            en_viewport.z = _depth;
            _transform.position = _uiCamera.ViewportToWorldPoint(en_viewport);

        }
    }
}
