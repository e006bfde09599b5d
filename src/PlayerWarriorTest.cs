/*
 * Action controller that, after base setup, starts idle on weapon set 0, fetches its
 * CharController and marks itself as a player.
 */
using UnityEngine;

public class PlayerWarriorTest : ActionController
{
    protected override void Awake()
    {
        base.Awake();
        _nextState = EW_STATE_LIST.STATE_IDLE;
        _currentWeaponSet = 0;
        _charController = GetComponent<CharController>();

        ObjectType = EW_OBJECT_TYPE.OBJ_PLAYER;
    }
}
