/*
 * A base for character movers, with virtual Move, isGrounded and Raduis members. GetInstance
 * returns the object's existing CharController, or adds SysCharController when a Unity
 * CharacterController is present and PlaneCharController otherwise. Trigger callbacks push the
 * character away from overlapping colliders on the player or enemy layers, on the horizontal
 * plane. The _isCollideWithOther flag limits this to one push per frame until LateUpdate clears
 * it. A wall trigger sets _isCollideWithWall, which blocks pushes while it is set.
 */
using UnityEngine;

public class CharController : MonoBehaviour
{
    protected Transform _thisTransform;
    protected Vector3 _motion;

    protected static int _playerLayer;
    protected static int _enemyLayer;

    public virtual float Raduis { get { return 0; } }


    public virtual void Move(Vector3 motion)
    {
    }

    public virtual bool isGrounded()
    {
        return true;
    }

    public static CharController GetInstance(GameObject go)
    {
        CharController instance = go.GetComponent<CharController>();
        if (instance == null)
        {
            CharacterController sysCharCtrl = go.GetComponent<CharacterController>();
            if (sysCharCtrl != null)
            {
                instance = go.AddComponent<SysCharController>();
            }
            else
            {
                instance = go.AddComponent<PlaneCharController>();
            }
        }
        return instance;
    }

    public virtual void EnableCollision(bool enabled)
    {

    }

    public void SimpleMove(Vector3 speed)
    {
        Move(speed * Time.deltaTime);
    }

    protected virtual void Init()
    {
    }

    void Awake()
    {
        _thisTransform = transform;
        // Layer indices are static, so every instance shares them, and each Awake looks them up
        // again.
        _playerLayer = LayerMask.NameToLayer("player");
        _enemyLayer = LayerMask.NameToLayer("enemy");
        _motion = Vector3.zero;
        _isCollideWithWall = false;
        _isCollideWithOther = false;
        Init();
    }

	void Start () {
	    
	}

    private bool _isCollideWithWall;
    private bool _isCollideWithOther;
    void ProcessCollision(Collider collision)
    {
        if (collision.gameObject.layer == _playerLayer ||
            collision.gameObject.layer == _enemyLayer)
        {
            float selfR = Raduis;
            Vector3 selfPos = _thisTransform.position;
            selfPos.y = 0.0f;
            // The other collider's radius is taken as the mean of its x and z bounds extents. For
            // example, 0.4 and 0.6 give 0.5.
            float otherR = (collision.bounds.extents.x + collision.bounds.extents.z) * 0.5f;
            Vector3 otherPos = collision.bounds.center;
            otherPos.y = 0.0f;
            float distance = Vector3.Distance(selfPos, otherPos);
            // With radii 0.5 and 0.5 and centres 0.8 apart, the overlap is 0.2, so a push happens.
            float overlap = selfR + otherR - distance;
            if (overlap > 0)
            {
                Vector3 dir = otherPos - selfPos;
                dir.y = 0;
                dir.Normalize();

                Vector3 speed = _motion;
                speed.y = 0f;
                float speed_value = speed.magnitude;
                // The push length is the current horizontal motion magnitude, not the overlap, so
                // a character with zero _motion is not moved.
                Move(-dir * speed_value);
                _isCollideWithOther = true;
            }
        }
    }

    void OnTriggerEnter(Collider collision)
    {
        if (!_isCollideWithWall && collision.gameObject.tag == "wall")
        {
            _isCollideWithWall = true;
        }
        else if(!_isCollideWithOther)
        {
            ProcessCollision(collision);   
        }
    }

    void OnTriggerStay(Collider collision)
    {
        if (!_isCollideWithWall && !_isCollideWithOther)
        {
            ProcessCollision(collision);
        }
    }

    void OnTriggerExit(Collider collision)
    {
        // Any exiting collider clears the wall flag, whichever collider it is.
        _isCollideWithWall = false;
    }

    void LateUpdate()
    {
        _isCollideWithOther = false;
    }
}
