using UnityEngine;

/// <summary>
/// The claw trail of a beast's attack, switched on for the attack and off after it.
/// </summary>
public class PawSlide : MonoBehaviour
{
	private Material _material;
	private bool _isEnabled = false;

	public void SetMaterial(Material pawSlide)
	{
		_material = pawSlide;
	}

	public void Enable()
	{
		_isEnabled = true;
	}

	public void Disable()
	{
		_isEnabled = false;
	}
}
