/*
 * Armour piece with an extra effect object that DisableFancyHatEffect destroys and then forgets.
 */
using UnityEngine;

public class FancyHat : Defender
{
	public GameObject _fancyHatEffect;

	void DisableFancyHatEffect()
	{
		GameManager.Instance.DestoryObject(_fancyHatEffect);

		_fancyHatEffect = null;
	}	
}
