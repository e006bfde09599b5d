using UnityEngine;

/// <summary>
/// Constants of the combat, network and skill code: layers, the damage, defence and DOT tables,
/// version strings and the skill upgrade keys.
/// </summary>
public class EW_CONST
{
	#region Layers
	// Layer numbers. Player and enemy match LayerMask.NameToLayer("player") and ("enemy"), which
	// CharController compares against.
	public const int LAYER_PLAYER = 8;
	public const int LAYER_ENEMY = 9;
	public const int LAYER_PLAYER_WEAPON = 10;
	public const int LAYER_ENEMY_WEAPON = 11;
	public const int LAYER_DIE = 12;
	public const int LAYER_WEB = 13;
	/// <summary>
	/// Layer of attack boxes that hit nothing.
	/// </summary>
	public const int LAYER_NONE = 14;
	/// <summary>
	/// The opponent's layer once a PvP fight has begun; the own player stays on LAYER_PLAYER.
	/// </summary>
	public const int LAYER_PLAYER_2 = 15;
	public const int LAYER_PLAYER_WEAPON_2 = 22;
	public const int LAYER_PLANE = 23;
	/// <summary>
	/// Raycast mask holding only the ground plane layer.
	/// </summary>
	public const int LAYER_PLANE_MASK = 1 << LAYER_PLANE;
	#endregion

	#region Damage tables
	/// <summary>
	/// Damage types in the order of EW_HIT_DAMAGE_TYPE_INDEX_TABLE. Bit i + 1 of a damage set picks
	/// entry i, and bullets index the tables below by their EW_HIT_DAMAGE_TYPE_INDEX_TABLE value.
	/// </summary>
	public static EW_HIT_DAMAGE_TYPE[] EW_HIT_DAMAGE_SET = new EW_HIT_DAMAGE_TYPE[]
	{
		EW_HIT_DAMAGE_TYPE.PHYSICAL,
		EW_HIT_DAMAGE_TYPE.FIRE,
		EW_HIT_DAMAGE_TYPE.ICE,
		EW_HIT_DAMAGE_TYPE.THUNDER,
		EW_HIT_DAMAGE_TYPE.POISON,
	};

	/// <summary>
	/// The defence that answers each entry of EW_HIT_DAMAGE_SET.
	/// </summary>
	public static EW_HIT_DEFENCE_TYPE[] EW_HIT_DEFENCE_SET = new EW_HIT_DEFENCE_TYPE[]
	{
		EW_HIT_DEFENCE_TYPE.PHYSICAL,
		EW_HIT_DEFENCE_TYPE.FIRE,
		EW_HIT_DEFENCE_TYPE.ICE,
		EW_HIT_DEFENCE_TYPE.THUNDER,
		EW_HIT_DEFENCE_TYPE.POSION,
	};

	/// <summary>
	/// Scale of the damage left after defence, a value for each entry of EW_HIT_DAMAGE_SET.
	/// </summary>
	public static float[] DAMAGE_SCALE = new float[] { 1.0f, 1.0f, 1.0f, 1.0f, 1.0f };

	/// <summary>
	/// DOT kinds in the order of EW_HIT_DOT_TYPE_SET_INDEX_TABLE; each value is the hit parameter
	/// slot of the DOT's chance.
	/// </summary>
	public static EW_HIT_DOT_TYPE_SET[] EW_HIT_DOT_SET = new EW_HIT_DOT_TYPE_SET[]
	{
		EW_HIT_DOT_TYPE_SET.UNVALID,
		EW_HIT_DOT_TYPE_SET.FREEZE,
		EW_HIT_DOT_TYPE_SET.FIRE,
		EW_HIT_DOT_TYPE_SET.BLOOD,
		EW_HIT_DOT_TYPE_SET.STUN,
		EW_HIT_DOT_TYPE_SET.POISON,
		EW_HIT_DOT_TYPE_SET.PARALYSIS,
	};

	/// <summary>
	/// The value slot of each entry of EW_HIT_DOT_SET.
	/// </summary>
	public static EW_HIT_DOT_TYPE_SET_VALUE[] EW_HIT_DOT_VALUE_SET = new EW_HIT_DOT_TYPE_SET_VALUE[]
	{
		EW_HIT_DOT_TYPE_SET_VALUE.UNVALID,
		EW_HIT_DOT_TYPE_SET_VALUE.FREEZE,
		EW_HIT_DOT_TYPE_SET_VALUE.FIRE,
		EW_HIT_DOT_TYPE_SET_VALUE.BLOOD,
		EW_HIT_DOT_TYPE_SET_VALUE.STUN,
		EW_HIT_DOT_TYPE_SET_VALUE.POISON,
		EW_HIT_DOT_TYPE_SET_VALUE.PARALYSIS,
	};

	/// <summary>
	/// Id code of the base damage hit; HIT_DamageDirectly hashes its ID the same way.
	/// </summary>
	public static readonly int BASE_DAMAGE_CODE = "BASE_DAMAGE".GetHashCode();

	/// <summary>
	/// Last attack id handed out; each new attack takes the next one.
	/// </summary>
	public static int ATTACK_ID = 0;
	#endregion

	#region Network
	public const string PRODUCT_ID = "ew2";
	public const string PVP_SERVER_STAGE_VERSION = "1.0.0";

	public const string PHOTON_SERVER_US = "127.0.0.1";
	public const string PHOTON_SERVER_EU = "127.0.0.1";
	public const string PHOTON_SERVER_ASIA = "127.0.0.1";
	public const string PHOTON_CONNECT_VERSION_LIVE = "1.0";
	public const string PHOTON_CONNECT_VERSION_STAGE = "1.0_stage";

	/// <summary>
	/// Room variant of co-op games for each device level index (low, high); the level's index is
	/// added to it for invites.
	/// </summary>
	public static int[] VALMELOR_CONNECT_VERSION = new int[] { 100, 200 };

	/// <summary>
	/// PvP room variants start at these values; a player's score moves the variant up by at most
	/// VALMELOR_PVP_SCALE_FACTOR.
	/// </summary>
	public const int VALMELOR_PVP_POWERSCORE_START_IDX_FOR_PRACTICE = 300;
	public const int VALMELOR_PVP_POWERSCORE_START_IDX_FOR_TOURNEMENT = 400;
	public const int VALMELOR_PVP_SCORE_START_IDX_FOR_TOURNEMENT = 500;
	public const float VALMELOR_PVP_SCALE_FACTOR = 50.0f;
	public const int VALMELOR_PVP_MAX_POWERSCORE = 100000;
	#endregion

	#region Skill upgrade
	// Skill and route names; a route's key is skill + "_" + route, e.g. "dash_damage".
	public const string SKILL_UPGRADE_TYPE_DASH = "dash";
	public const string SKILL_UPGRADE_TYPE_DEFENSE = "defense";
	public const string SKILL_UPGRADE_TYPE_CHARGE = "charge";

	public const string SKILL_UPGRADE_ROUTE_DAMAGE = "damage";
	public const string SKILL_UPGRADE_ROUTE_RAGE = "rage";
	public const string SKILL_UPGRADE_ROUTE_SPECIAL = "special";
	#endregion
}
