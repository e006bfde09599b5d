using UnityEngine;

public class TipManager : MonoBehaviour {
	
	public string[] _loadingTips;

	public string GenerateLoadingTip()
	{
		// Random.Range with ints excludes the upper bound, so idx runs from 0 to Length-1; an
		// empty array throws here.
		int idx = Random.Range(0, _loadingTips.Length);
		return _loadingTips[idx];
	}
}
