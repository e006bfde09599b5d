/*
 * Turns a box collider into a zone that reacts when an object tagged Player enters or leaves it.
 * Start subscribes a static handler chosen by Type to HandleTrigger, and OnDestroy removes it and
 * then clears the delegate. On entry the delegate receives this collider, the other collider, the
 * validated id and the state. Camera types have no handler; instead they ask CombatController to
 * switch camera mode, and only for the locally owned player. Handled types other than
 * MECHANISM_LOOP and MECHANISM_BUFF disable their collider on first entry, so they fire once.
 */
using System;

using UnityEngine;

public enum TRIGGER_STATE
{
    NONE,
    ENTER,
    EXIT
}

[AddComponentMenu("Trigger/Trigger")]
public class Trigger : MonoBehaviour
{
    public enum TYPE
    {
		ENEMY_SPAWN,
		CLOSE_DOOR,
		MECHANISM_ONCE,
		MECHANISM_ONCE_AUTOLOOP,
		MECHANISM_LOOP,
        MECHANISM_AUTO_ACTIVE,
        MECHANISM_DESTROYABLE,
		BRANCH_ENEMY_SPAWN,
        TUTORIAL,
        TUTORIAL_BLOCK,
        CAMERA_NORMAL,
        CAMERA_FOCUS,
        MECHANISM_BUFF,
        CAMERA_PVP_ARENA,
        CAMERA_PVP_NORMAL,
    }

    public TYPE Type = TYPE.ENEMY_SPAWN;    
    public int _triggerId;

    private BoxCollider _bc;

    public EquipAttList AttributeListOverride;

    public Action<Collider, Collider, int, TRIGGER_STATE> HandleTrigger;

    public int TriggerId
    {
        get
        {
            // For the two spawn types the id must lie in 0..29. Outside that range the error is
            // logged and 0 is returned, so 30 yields 0, while other types pass any value through.
            if (Type == TYPE.ENEMY_SPAWN  || Type == TYPE.BRANCH_ENEMY_SPAWN)
            {
                if(_triggerId < 0 || _triggerId > 29)
                {
                    Logger.logError(LOG_TYPE.Normal, "TriggerID is wrong: " + _triggerId);
                    return 0;
                }
            }
            return _triggerId;
        }
    }

    public bool IsTriggerEnabled
    {
        // This property is write-only. _bc is null for MECHANISM_AUTO_ACTIVE and
        // MECHANISM_DESTROYABLE, because Awake returns before fetching it.
        set
        {
            _bc.enabled = value;
        }
    }

    void Awake()
	{
		// These two types return before _bc is fetched, so their collider keeps its own isTrigger
		// setting.
		if(Type == TYPE.MECHANISM_AUTO_ACTIVE || Type == TYPE.MECHANISM_DESTROYABLE)
		{
			return;
		}

		// A BoxCollider is required on the same object. isTrigger is forced on so that
		// OnTriggerEnter and OnTriggerExit fire instead of collision events.
		_bc = GetComponent<BoxCollider>();
		_bc.isTrigger = true;
	}

    void Start()
    {
        // Camera types and the two early-returning mechanism types fall to default. They leave
        // HandleTrigger unset unless other code assigns it, since the field is public.
        switch (Type)
        {
            case TYPE.ENEMY_SPAWN:
                HandleTrigger += CombatController.EnemySpawnTrigger;
                break;
            case TYPE.CLOSE_DOOR:
                HandleTrigger += CombatController.CloseDoorTrigger;
                break;
            case TYPE.MECHANISM_ONCE:
            case TYPE.MECHANISM_ONCE_AUTOLOOP:
            case TYPE.MECHANISM_LOOP:
                HandleTrigger += CombatController.ActiveMechanismTrigger;
                break;
            case TYPE.BRANCH_ENEMY_SPAWN:
                HandleTrigger += CombatController.BranchEnemySpawnTrigger;
                break;
            case TYPE.TUTORIAL:
                HandleTrigger += TutorialManager.HandleTrigger;
                break;
            case TYPE.TUTORIAL_BLOCK:
                HandleTrigger += CombatController.OnTutorialBlock;
                break;
            case TYPE.MECHANISM_BUFF:
                HandleTrigger += CombatController.HandleMechanismBuffTrigger;
                break;
            default:
                break;
        }
    }

    public void OnDestroy()
    {
        switch (Type)
        {
            case TYPE.ENEMY_SPAWN:
                HandleTrigger -= CombatController.EnemySpawnTrigger;
                break;
            case TYPE.CLOSE_DOOR:
                HandleTrigger -= CombatController.CloseDoorTrigger;
                break;
            case TYPE.MECHANISM_ONCE:
            case TYPE.MECHANISM_ONCE_AUTOLOOP:
            case TYPE.MECHANISM_LOOP:
                HandleTrigger -= CombatController.ActiveMechanismTrigger;
                break;
            case TYPE.BRANCH_ENEMY_SPAWN:
                HandleTrigger -= CombatController.BranchEnemySpawnTrigger;
                break;
            case TYPE.TUTORIAL:
                HandleTrigger -= TutorialManager.HandleTrigger;
                break;
            case TYPE.TUTORIAL_BLOCK:
                HandleTrigger -= CombatController.OnTutorialBlock;
                break;
            case TYPE.MECHANISM_BUFF:
                HandleTrigger -= CombatController.HandleMechanismBuffTrigger;
                break;
            default:
                break;
        }

        // Clearing after the removals also drops any subscribers that were added from outside.
        HandleTrigger = null;
    }

	public void OnTriggerEnter(Collider other)
	{
        if (other.gameObject.tag.Equals("Player"))
        {
			if(HandleTrigger != null)
			{	
				// The collider is disabled before the handler is invoked, which blocks a second
				// entry. Loop and buff triggers stay armed so they can fire again.
				if(Type != TYPE.MECHANISM_LOOP && Type != TYPE.MECHANISM_BUFF)
				{
					IsTriggerEnabled = false;
				}
				HandleTrigger(_bc, other, TriggerId, TRIGGER_STATE.ENTER);
			}else if(Type == TYPE.CAMERA_NORMAL){

                ActionController ac = other.gameObject.GetComponent<ActionController>();
                // Remote players entering the zone are ignored, so each client switches only its
                // own camera.
                if (!ac.IsMine)
                {
                    return;
                }

                CombatController.Instance.OnRPCChangeCameraState((int)EW_CAMERA_TYPE.NORMAL, 2, null);
			}
			else if(Type == TYPE.CAMERA_FOCUS){

                ActionController ac = other.gameObject.GetComponent<ActionController>();
                if (!ac.IsMine)
                {
                    return;
                }

                // The focus target name is built from the raw field, not the validated TriggerId,
                // so id 3 gives cameraTrigger_Focus_3.
                CombatController.Instance.OnRPCChangeCameraState((int)EW_CAMERA_TYPE.FOCUS_OBJ, 2, "cameraTrigger_Focus_" + _triggerId);
			}
            else if (Type == TYPE.CAMERA_PVP_NORMAL)
            {
                ActionController ac = other.gameObject.GetComponent<ActionController>();
                if (!ac.IsMine)
                {
                    return;
                }

                CombatController.Instance.OnRPCChangeCameraState((int)EW_CAMERA_TYPE.NORMAL, 2, null);
            }
            else if (Type == TYPE.CAMERA_PVP_ARENA)
            {
                ActionController ac = other.gameObject.GetComponent<ActionController>();
                if (!ac.IsMine)
                {
                    return;
                }

                CombatController.Instance.OnRPCChangeCameraState((int)EW_CAMERA_TYPE.PVP_VIEW, 2, null);
            }
		}
	}

	public void OnTriggerExit(Collider other)
	{
        if (other.gameObject.tag.Equals("Player"))
        {
			// Only MECHANISM_LOOP reports exits. Buff triggers also stay enabled but receive no
			// exit call.
			if(HandleTrigger != null && Type == TYPE.MECHANISM_LOOP)
			{
				HandleTrigger(_bc, other, TriggerId, TRIGGER_STATE.EXIT);
			}
    	}
	}

}
