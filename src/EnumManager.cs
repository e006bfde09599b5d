/*
 * Declares the shared enums and one struct used across combat stats, equipment, states, UI and
 * input. Most enums count up from 0 and end in a MAX, Count or NUM member equal to the number of
 * real members, usable as an array length. Several combat enums carry explicit values that equal
 * ordinals of EW_HIT_PARAMS, so those sets must be changed together.
 */
using UnityEngine;


public enum GameCenterLeaderboardTimeScope {
    Today,
    Week,
    AllTime
}

public enum LOG_TYPE
{
	CombatController,
	EnemyManager,
	EnemyDataManager,
	LevelManager,
	MapManager,
	AllInput,
	GameManager,
	NetworkDebug,
	ItemCardController,
	AttributeForge,
	Flurry,
	Tapjoy,
	MobileAppTracking,
	StoreData,
	GiftData,
	PushData,
	IAPPurchasedData,
	LevelProgress,
	Normal,
	AirPlay,
	AdColony,
	PvPBattle,
	PvPLobby,
	HandCtrl,
}

/// <summary>
/// HELM is 0, so MAX comes out as 10 after five armor slots, four weapon slots and WEAPON_SP.
/// </summary>
public enum EW_EQUIP_TYPE
{
    HELM = 0,       
    SHOUDER,		
    BREAST,			
    ARM,			
    LEG,          
    WEAPON_1_1,     // main weapon
    WEAPON_1_2,     // another main
    WEAPON_2_1,     // secondary weapon
    WEAPON_2_2,     // another secondary
	WEAPON_SP,
    MAX,
}


/// <summary>
/// The column groups share one numbering: HEAD is 2 right after WEAPON_SECONDARY, and MAX is 6.
/// </summary>
public enum EW_WEAPON_TYPE
{
// weapon type column
	WEAPON_MAIN = 0,
	WEAPON_SECONDARY,
// armor type column
	HEAD,
	SHOULDER_LEFT,
	SHOULDER_RIGHT,
// side column
	DOUBLE,
	MAX,
}

public enum ARROW_TYPE
{
    NORMAL,
    PLAYER_INDICATOR,
    AVATAR_INDICATOR
}


/// <summary>
/// Each value equals the matching damage member of EW_HIT_PARAMS: PHYSICAL 6 is PHYSICAL_DAMAGE,
/// ICE 14 is ICE_DAMAGE. Inserting members early in EW_HIT_PARAMS puts them out of step.
/// </summary>
public enum EW_HIT_DAMAGE_TYPE 
{
	PHYSICAL = 6, 
	FIRE = 8,
	POISON = 10,
	THUNDER = 12,
	ICE = 14,
};

/// <summary>
/// Element order differs from EW_HIT_DAMAGE_TYPE, ICE being 2 here but last there, so converting
/// between them must go by element, not position; the poison member is spelled POSION here, which
/// name lookups must match.
/// </summary>
public enum EW_HIT_DAMAGE_TYPE_INDEX_TABLE
{
	PHYSICAL = 0,
	FIRE = 1,
	ICE = 2,
	THUNDER = 3,
	POSION = 4,
};


/// <summary>
/// Values match the EW_HIT_PARAMS resist members, each one below that element's damage value:
/// PHYSICAL 5 is PHYSICAL_RESIST, POSION 9 is POISON_RESIST.
/// </summary>
public enum EW_HIT_DEFENCE_TYPE 
{
	PHYSICAL = 5, 
	FIRE = 7,	
	THUNDER = 11,
	POSION = 9,
	ICE = 13,
};

public enum EW_HIT_DOT_TYPE 
{
	DAMAGE = 0, 
	DEBUFFER,
	BUFFER,
	MAX,
};
/// <summary>
/// Each value is that effect's time member in EW_HIT_PARAMS, FREEZE 20 being FREEZE_TIME, and
/// UNVALID 38 is EW_HIT_PARAMS.UNVALID.
/// </summary>
public enum EW_HIT_DOT_TYPE_SET
{
	UNVALID		= 38, 
	PARALYSIS 	= 22,	
	FREEZE 		= 20,
	STUN 		= 24,
	FIRE 		= 28,
	POISON 		= 26,
	BLOOD 		= 30,			
};
/// <summary>
/// Each value is one above the EW_HIT_DOT_TYPE_SET entry, landing on the percent or total member:
/// FREEZE 21 is FREEZE_PERCENT, POISON 27 is POISON_TOTAL.
/// </summary>
public enum EW_HIT_DOT_TYPE_SET_VALUE
{
	UNVALID 		= 38, 
	PARALYSIS 		= 23,	
	FREEZE 			= 21,
	STUN 			= 25,
	FIRE 			= 29,
	POISON 			= 27,
	BLOOD 			= 31,			
};

/// <summary>
/// Effect order differs from the explicit-valued sets above, and UNVALID is 0 here rather than 38.
/// </summary>
public enum EW_HIT_DOT_TYPE_SET_INDEX_TABLE
{
	UNVALID 	= 0, 
	FREEZE,
	FIRE,
	BLOOD,
	STUN,
	POSION,
	PARALYSIS,	
};

public enum EW_OUTPUT_TYPE
{
	FLURRY,
	AI,
	DAMAGE,
	SCORE,
	NETWORK,	
	SAVE,
	DATA_VALIDATION,
	MAX,
};


/// <summary>
/// Nineteen nodes run from HEAD 0 to RIGHT_FOOT 18, so MAX is 19; EW_EQUIPMENT_NODE_TEST repeats
/// the same names and values.
/// </summary>
public enum EW_EQUIPMENT_NODE 
{
	HEAD = 0,
	LEFT_SHOULDER,
	RIGHT_SHOULDER,
	LEFT_BIGARM,
	RIGHT_BIGARM,
	LEFT_FOREARM,
	RIGHT_FOREARM,
	LEFT_WEAPON_1,
	RIGHT_WEAPON_1,
	LEFT_WEAPON_2,
	RIGHT_WEAPON_2,
	BREAST,
	BELT,
	LEFT_THIGH,
	RIGHT_THIGH,
	LEFT_KNEECAP,
	RIGHT_KNEECAP,
	LEFT_FOOT,
	RIGHT_FOOT,
	MAX,
};

public enum EW_EQUIPMENT_NODE_TEST 
{
	HEAD = 0,
	LEFT_SHOULDER,
	RIGHT_SHOULDER,
	LEFT_BIGARM,
	RIGHT_BIGARM,
	LEFT_FOREARM,
	RIGHT_FOREARM,
	LEFT_WEAPON_1,
	RIGHT_WEAPON_1,
	LEFT_WEAPON_2,
	RIGHT_WEAPON_2,
	BREAST,
	BELT,
	LEFT_THIGH,
	RIGHT_THIGH,
	LEFT_KNEECAP,
	RIGHT_KNEECAP,
	LEFT_FOOT,
	RIGHT_FOOT,
	MAX,
};

public enum MaterialGroupType
{
	MaterialGroupType_Hero,
	MaterialGroupType_Monster,
	MaterialGroupType_Elite,
	MaterialGroupType_Count
};

/// <summary>
/// NUM is 8, counting NORMAL and the seven skills.
/// </summary>
public enum EQUIPMENT_SKILL_TYPE 
{
	NORMAL = 0,
	GANGNUM_STYLE_DANCE,
	AUTO_REVIVE_ONCE,
	EXTRA_RECOVER_MP_BY_CURE_MECHANISM,
	EXTRA_RECOVER_MP_MAX,
	EXTRA_RECOVER_MP_CRITIAL,
	EXTRA_PVP_DAMAGE_SCALE,
	EXTRA_PVP_DEFENSE_SCALE,
	NUM,
}

public enum EW_ACTION_SWITCH
{	
	HURT,
	KNOCK_BACK,
	STOP_LOGIC,

	MAX,
};

/// <summary>
/// Members are consecutive from IN_GOD 0, not powers of two, so OR-ing them does not keep them
/// apart: IN_GOD_2 1 | IN_SUPER_SAIYAJIN 2 gives 3, which is IN_SUPER_SAIYAJIN2. Inserting one
/// renumbers every later flag.
/// </summary>
public enum EW_ACTION_SWITCH_FLAG
{	
    IN_GOD,        
    IN_GOD_2,         
    IN_SUPER_SAIYAJIN,
    IN_SUPER_SAIYAJIN2,
    IN_SUPER_NAMEKIAN,

    // EWAS_HURT
    IN_ATTACK,
    IN_SKILL,
    // EWAS_KNOCK_BACK
    IN_RIGIDBODY,
    IN_RIGIDBODY2,
    IN_RIGIDBODY3,
    // EWAS_STOP_LOGIC
	IN_DEFENCE,  
	IN_FREEZE,
	IN_CHARGE,
    NO_COST_WITH_SKILL,
    IN_DEEP_FREEZE,

	CANT_MOVE,
	CANT_ROTATE,
	CANT_ACCEPT_INPUT,
    NO_AI,
	IN_MULTIPLAYER,
	RPC_ENABLED,

	// fight.Entity
	NO_GRAVITY,
	IGNORE_DOT,
    USE_SP_DATA,
    IN_ATTACK_BUFF,
    IN_DEF_BUFF,
    IN_SPEED_BUFF,
	IN_AVATAR_BUFF,
	IN_POTION_BUFF,
	IN_ANGRY,
	IN_FIERCE_FURY,
	IN_SPECIAL_EQUIP,
	INVALID,
};

public enum EW_CAMERA_TYPE
{
	NORMAL,
	THE_3RD_ROLE_VIEW,
	ARENA_VIEW,
	PVP_VIEW,
	FOCUS_OBJ,
}

/// <summary>
/// Numbering starts at 1, giving COMBAT 2 and RND_BUFF_MGR 3.
/// </summary>
public enum EW_STATIC_VIEW_ID
{//static id
	NETWORK_MGR = 1,
	COMBAT,
	RND_BUFF_MGR,
	
};
/// <summary>
/// DotEffectType names an EW_HIT_PARAMS stat and DotType an EW_HIT_DOT_TYPE category.
/// </summary>
public struct HIT_DotSys
{
	public string		DotName;
	public int			ID;
	public uint			TimeCount;
	public EW_HIT_PARAMS DotEffectType;
	public float		DotValue;
	public float		DotValueTotal;
	public float		EffectTime;
	public bool			Active;
	public EW_HIT_DOT_TYPE	DotType;
};

public enum EW_HIT_TYPE
{
	NORMAL,
	PARRYATT,
	FORCE_HURT,
	FORCE_KNOCK,
	FORCE_DOWN,
	FORCE_DIZZY,
	FORCE_BACK,
	FORCE_UP,
}

/// <summary>
/// Members run from HITPOINT 0 to UNVALID 38 and MAX 39; the explicit values in the damage, defence
/// and dot enums above are these ordinals, so inserting or reordering here means updating them too.
/// </summary>
public enum EW_HIT_PARAMS
{
//A Value
	HITPOINT = 0, 
	ANIMATION_SPEED,
	CRITICAL_STRIKE_CHANCE,  
	CRITICAL_STRIKE_DAMAGE,	
	RUNSPEED,

	PHYSICAL_RESIST,
	PHYSICAL_DAMAGE,	

	FIRE_RESIST,
	FIRE_DAMAGE,	

	POISON_RESIST,
	POISON_DAMAGE,	

	THUNDER_RESIST,
	THUNDER_DAMAGE,	

	ICE_RESIST,
	ICE_DAMAGE,	

	PARALYSIS_RESIST,
	FREEZE_RESIST,	
	
	DAMAGE_SCALE,
	MANAPOINT,
	CURE_POINT,
	
//Buffer value	
	FREEZE_TIME,
	FREEZE_PERCENT,

	PARALYSIS_TIME,
	PARALYSIS_PERCENT,

	STUN_TIME,
	STUN_PERCENT,
				
	POISON_TIME,
	POISON_TOTAL,

	FIRE_TIME,
	FIRE_TOTAL,

	BLOOD_TIME,
	BLOOD_TOTAL,

	THRESHOLD_MAX,
	EXP_ADD,
	RAGE_RESTORE,
	MANA_RESTORE,
	HP_RESTORE,
	RUN_SPEED_PERCENT,	
	UNVALID,
	
	MAX,
};

public enum EW_CHARGE_ACTION
{
	PREPARE = 0,
	CHARGING,
	RELEASE,	
	MAX	
};

public enum EW_DASH_ACTION
{
	PREPARE = 0,
	HOLD,
	FIRE,
	OVER,
	MAX
};

public enum EW_DEFENCE_ACTION
{
	PREPARE = 0,
	HOLD,
	RECOIL,
	RELEASE,
	PARRY,
	PARRYATT,
	PARRYATT1,
	FAIL,
	DISABLE,
	MAX,
};

public enum EW_STATE_FLAG
{
	NONE = 0,
	ENTER,	
	UPDATE,
	EXIT,
};

public enum EW_OBJECT_TYPE
{        
	OBJ_PLAYER,
	OBJ_WEAPON_SWORD,				
	OBJ_ARMOR,				
	OBJ_ENEMY,				
	OBJ_MECHANISM,				
	OBJ_HIT_CORE,				
	OBJ_SKILL,				
	OBJ_ATTACK,
	OBJ_LOOT,
	OBJ_BULLET,
	// Count
	OBJ_OBJECT_TYPE_MAX,
};

public enum EW_RUN_STATE
{
    NORMAL,
    LEFT,
    RIGHT,
    FORWARD,
    BACK,
};

/// <summary>
/// STATE_THREADHOLD takes 0, so STATE_BORN is 1 and STATE_MAX is 26.
/// </summary>
public enum EW_STATE_LIST 
{
	STATE_THREADHOLD = 0,
	STATE_BORN, 
	STATE_IDLE, 	
	STATE_RUN,
	STATE_ATTACK,		
	STATE_SKILL,
	STATE_HURT,
	STATE_DIE,
	STATE_DESTORY,
	STATE_STAND,
	STATE_DEFENCE,
	STATE_PROVOCATE,
	STATE_RUNRANDOM,
	STATE_REVIVE,
	STATE_DASH,
	STATE_CHARGE,
	STATE_IDLE_1,
    STATE_IDLE_DUAL1,
    STATE_IDLE_SPECIAL,
    STATE_RUN_SPECIAL,
	STATE_FLY,
	STATE_TIRED,
	STATE_TURN,
	STATE_CUTSCENE,
	STATE_PVP_RESPAWN,
    STATE_DODGE,
	STATE_MAX,
};

public enum EW_DAMAGE_TYPE
{
	PHYSICAL,
	THUNDER,
};

/// <summary>
/// FLY_1 sits between STAGE_3 and STAGE_4, so STAGE_4 is 4 and STAGE_7 is 8.
/// </summary>
public enum EW_ENEMY_STATE_STAGE
{
	STAGE_1,
	STAGE_2,
	STAGE_3,
	FLY_1,
	STAGE_4,
	STAGE_5,
	STAGE_6,
	FLY_2,
	STAGE_7,
};

public enum EW_FLY_STATE
{
	TAKE_OFF = 0,
	FLY_IDLE,
	LANDING,
	LANDED,
};


/// <summary>
/// NUM_BUFF is 16, the count of buff kinds before it.
/// </summary>
public enum EW_BUFFER_TYPE
{
	ATTACK = 0,
	DEFENSE,
	CURE,
	RAGE,
	SPEED,
	AVATAR,
	CURE_IMMEDINTLY,
	RAGE_IMMEDINTLY,
	SUB_ATTACK,
	SUB_DEFENSE,
	SUB_SPEED,
	ON_FIRE,
	ON_ICE,
	ON_POISON,
	POTION_ADD_ATTACK,
	POTION_ADD_DEFENSE,
	NUM_BUFF,
};

public enum EW_LOOT_OBJ_TYPE
{
	LOOT_MONEY,
	LOOT_EQUIPMENT,
	LOOT_ELEMENT,
	LOOT_NONE,
}

public enum EW_ANI_EVENT_TYPE
{
	NORMAL,
	FIRE_BULLET,
	FIRE_BULLET_CLOSE,
	FIRE_BULLET_FAR 		
}

public enum EW_BULLET_PARTICLE_TYPE
{
	HEAD,
	TRAIL,
	DEAD,
	HIT,
	NOANCHOR
};

public enum EW_BULLET_STATE
{
	THRESHOLD,
	INFIRE,	
	DESTROY,
	WAITFORDIE
};

public enum EWShaderType
{
	EWShaderType_Default,
	EWShaderType_OnFire,
	EWShaderType_Dead,
	EWShaderType_XRay,
	EWShaderType_Count	
};


// use for store item
public enum EW_STORE_ITEM_TYPE
{	
	/// <summary>
	/// NONE is -1 so real types start at 0, and STORE_ITEM_TYPE_COUNT comes out as 6, leaving NONE
	/// out.
	/// </summary>
	STORE_ITEM_NONE			= -1,	
	STORE_ITEM_WEAPON		= 0,
	STORE_ITEM_ARMOR		,
	STORE_ITEM_ELEMENT		,
	STORE_ITEM_DRUG			,
	STORE_ITEM_PACK			,
	STORE_ITEM_BANK			,
	STORE_ITEM_TYPE_COUNT	,
};

public enum BossRushButtonState
{
	E_BRBS_FINISH = 0,
	E_BRBS_LOCK,
	E_BRBS_CURRENT,
	E_BRBS_DISABLE,
};

public enum COMMAND_TYPE
{
	STICK_PRESS = 0,
	STICK_RELEASE,
	KEY_PRESS,
	KEY_RELEASE
};

public enum CHARACTERCONTROLLER_SWITCH
{
	USING_SYS_CC,
	USING_RC,
	USING_TC
};

public enum BackgroundNameID
{
	gameplay1_full,
	/// <summary>
	/// Equals 1, the count of entries before it.
	/// </summary>
	SoundNameID_MAX,
	
}

public enum InventoryFilterType
{
	EW_INVENTORY_FILTER_SINGLE_WEAPON,
	EW_INVENTORY_FILTER_DOUBLE_WEAPON,
	EW_INVENTORY_FILTER_HELM,
	EW_INVENTORY_FILTER_SHOULDER,
	EW_INVENTORY_FILTER_BREAST,
	EW_INVENTORY_FILTER_ARM,
	EW_INVENTORY_FILTER_LEG,
	EW_INVENTORY_FILTER_ELEMENT,
	EW_INVENTORY_FILTER_DRUG,
	EW_INVENTORY_FILTER_COUNT
}

public enum ConditionType
{
	tutorial_id,
	kill_number,
	trigger_id,
	press_button,
	timer,
	pickup_money,
	pickup_weapon,
	destroy_box,
	auto_Complete,
}

public enum ActionType
{
	hud,
	show_text,
	destroy_text,
	show_ui,
	destroy_ui,
	show_move,
	hide_move,
	show_skill1,
	destroy_skill1,
	show_attack, 
	destroy_attack,
}

public enum GCELEMENT
{
	/// <summary>
	/// Pressed and value entries come in matching blocks in the same order, so BTN_VALUE_A is
	/// BTN_PRESSED_A plus 6 and DPAD_VALUE_UP is DPAD_PRESSED_UP plus 4.
	/// </summary>
	BTN_PRESSED_A, 
	BTN_PRESSED_B, 
	BTN_PRESSED_X, 
	BTN_PRESSED_Y, 
	BTN_PRESSED_LT, 
	BTN_PRESSED_RT, 
	
	BTN_VALUE_A, 
	BTN_VALUE_B, 
	BTN_VALUE_X, 
	BTN_VALUE_Y, 
	BTN_VALUE_LT, 
	BTN_VALUE_RT, 
	
	DPAD_PRESSED_UP, 
	DPAD_PRESSED_DOWN, 
	DPAD_PRESSED_LEFT, 
	DPAD_PRESSED_RIGHT, 
	
	DPAD_VALUE_UP, 
	DPAD_VALUE_DOWN, 
	DPAD_VALUE_LEFT, 
	DPAD_VALUE_RIGHT, 
	
	DPAD_AXIS_X, 
	DPAD_AXIS_Y
}

public enum EW_Timer
{
	NORMAL,
	WAVE_LIMITED,
	FORCE_START_NEW_WAVE,
	GOTO_NEXT_LEVEL,
	NUM_TIMER_TYPE,
}
