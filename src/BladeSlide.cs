using UnityEngine;

/// <summary>
/// The trail a weapon leaves while Emit is on, drawn with the material the current attack sets.
/// isEffectOn switches weapon trails for the whole game (off on low-end devices and by the cheat
/// menu).
/// </summary>
public class BladeSlide : MonoBehaviour
{
	public static bool isEffectOn = true;

	public bool Emit = false;

	private Material _material;

	public void SetMaterial(Material bladeSlide)
	{
		_material = bladeSlide;
	}
}
