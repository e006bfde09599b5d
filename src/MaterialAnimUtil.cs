using UnityEngine;

/// <summary>
/// The material changes of actors, kept by MaterialManager: lighting on and off, rim light, hit
/// flashes, the fade-out of the dead and the weapon glow.
/// </summary>
public class MaterialAnimUtil
{
	public static void RegisterActor(MaterialManager mgr, ActionController actor)
	{
		mgr.Register(actor.thisObject);
	}

	/// <summary>
	/// Lights the actor from lightPos with the scene's light settings.
	/// </summary>
	public static void EnableActor(MaterialManager mgr, GameObject thisObject, Transform lightPos, SceneSettings g_lightInfo, bool isSupportXRay)
	{
		MaterialManager.ActorMaterial actor = mgr.Register(thisObject);
		actor._enabled = true;
		actor._lightPos = lightPos;
		actor._lightInfo = g_lightInfo;
		actor._isSupportXRay = isSupportXRay;
		actor._useRimLight = false;
	}

	/// <summary>
	/// As EnableActor, with a rim light of rimColor and the tint customColor (elite enemies).
	/// </summary>
	public static void EnableActorWithRimLight(MaterialManager mgr, GameObject thisObject, Transform lightPos, SceneSettings g_lightInfo, bool isUseNormalTex, Color rimColor, Color customColor, bool isSupportXRay)
	{
		EnableActor(mgr, thisObject, lightPos, g_lightInfo, isSupportXRay);
		MaterialManager.ActorMaterial actor = mgr.Register(thisObject);
		actor._useRimLight = true;
		actor._isUseNormalTex = isUseNormalTex;
		actor._rimColor = rimColor;
		actor._customColor = customColor;
	}

	/// <summary>
	/// Lights the player's own hero with the scene's light settings.
	/// </summary>
	public static void EnableHero(MaterialManager mgr, GameObject thisObject, SceneSettings g_lightInfo, bool isSupportXRay)
	{
		EnableActor(mgr, thisObject, null, g_lightInfo, isSupportXRay);
		mgr.Register(thisObject)._isHero = true;
	}

	public static void DisableActor(MaterialManager mgr, GameObject thisObject)
	{
		mgr.Register(thisObject)._enabled = false;
	}

	/// <summary>
	/// Tints the actor with color for lifeTime seconds.
	/// </summary>
	public static void FlashActor(MaterialManager mgr, GameObject thisObject, Color color, float lifeTime)
	{
		MaterialManager.ActorMaterial actor = mgr.Register(thisObject);
		actor._isFlashing = true;
		actor._flashColor = color;
		actor._flashEnd = Time.time + lifeTime;
	}

	/// <summary>
	/// Fades the actor out over fadeTime seconds, starting delay seconds from now.
	/// </summary>
	public static void FadeoutEffect(MaterialManager mgr, GameObject thisObject, float delay, float fadeTime)
	{
		MaterialManager.ActorMaterial actor = mgr.Register(thisObject);
		actor._isFading = true;
		actor._fadeStart = Time.time + delay;
		actor._fadeTime = fadeTime;
		actor._alpha = 1.0f;
	}

	/// <summary>
	/// Shows the weapon's forge level as its glow.
	/// </summary>
	public static void SetWeaponLevel(MaterialManager mgr, int weaponCraftLvl, Attacker attacker)
	{
		mgr.Register(attacker.gameObject)._weaponLevel = weaponCraftLvl;
	}
}
