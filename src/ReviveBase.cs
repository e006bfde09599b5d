/*
 * Holds a revive's animation clips and hit settings. InitStateAni turns the clip names into
 * animation codes and caches them, so later calls reuse the same array. NextAni then steps through
 * the clips.
 */
using UnityEngine;

public class ReviveBase : MonoBehaviour
{
	public string[] _aniClipName;
	public EW_HIT_TYPE _hitType;
	public float _reviveDamagePercent;
	public float _damageRaduis;
	public float _reviveTime;

	private int _currnetAniPoint;
	private int[] _aniCode;

	public int CurrnetAniPoint
	{
		get
		{
			return _currnetAniPoint;
		}
	}

	public int NextAni
	{
		get
		{
			// The point is incremented before the check, so clip 0 counts as already played. With
			// 3 clips, calls from 0 return 1, then 2, then -1, and the point resets to 0 for the
			// next run.
			++_currnetAniPoint;
			if (_currnetAniPoint < _aniClipName.Length)
				return _currnetAniPoint;
			_currnetAniPoint = 0;
			return -1;
		}
	}

	private void Start()
	{
	}

	public void InitStateAni(ref EW_State_code[] stateCode, ref AnimationViewer aniViewer)
	{
		// Revive animations always fill state-code slot 13.
		int index = 13;
		if (_aniCode != null)
		{
			stateCode[index].code = _aniCode;
		}
		else
		{
			// The first call resolves every name and marks it as play-once; later calls only
			// reassign the cached codes.
			_aniCode = new int[_aniClipName.Length];
			for (int index1 = 0; index1 < _aniClipName.Length; ++index1)
			{
				_aniCode[index1] = aniViewer.GetAniCode(_aniClipName[index1]);
				aniViewer.SetAniLoop(_aniCode[index1], WrapMode.Once);
			}
			stateCode[index].code = _aniCode;
		}
	}
}
