/*
 * Drives a special animation state with its own cooldown. NextAni picks one of the looping clips
 * and starts the cooldown, GetEndAni switches to the final one-shot clip, and SetEnabled toggles
 * two effect renderers and a sound. Update counts the cooldown down only when IsMine was set, and
 * mirrors it on the special button.
 */
using UnityEngine;

public class Gangnum : MonoBehaviour
{
	public string[] _aniClipName;
	
	public MeshRenderer _efffectRender;
	public MeshRenderer _efffectGroundRender;	

	private int _currnetAniPoint = 0;

	public int CurrnetAniPoint
	{
		get
		{
			return _currnetAniPoint;
		}
	}
	
	public float _cdTime;
	
	public string _soundEffect;
	
	public int _aniLoopCount;
	
	private bool _isMine;	
	
	public bool IsMine
	{
		set
		{
			_isMine = value;
		}
	}
	
	private float _cdTimeRemaining;
	
	public int NextAni
	{
		get
		{
			_cdTimeRemaining = _cdTime;
			if (_aniCode.Length > 1)
			{
				// Integer Random.Range excludes its maximum, so the last clip, kept for GetEndAni,
				// is never chosen; with two clips this always gives 0.
				_currnetAniPoint = Random.Range(0, _aniCode.Length - 1);
			}
			else
			{
				_currnetAniPoint = 0;
			}
			return _currnetAniPoint;
		}
	}

	void Awake()
	{
		_efffectRender.enabled = false;
		_efffectGroundRender.enabled = false;

		// The inspector values for cooldown and loop count are replaced by the game constants
		// here.
		_cdTime = GameManager.Instance.LateGameConst.GangnamCDTime;
		_aniLoopCount = GameManager.Instance.LateGameConst.GangnamAniLoopCount;
		
		_isMine = false;
	}
	
	// Use this for initialization
	void Start()
	{
	}
	
	// 杀死
	public int GetEndAni()
	{
		// Returns -1 when already on the last clip, so the caller can tell the end clip is
		// playing.
		if (_currnetAniPoint < _aniCode.Length-1)
		{
			_currnetAniPoint = _aniCode.Length - 1;
			return _currnetAniPoint;
		}
		else
		{
			return -1;
		}
	}
	
	public void SetEnabled(bool isEnabled)
	{
		_efffectRender.enabled = isEnabled;
		_efffectGroundRender.enabled = isEnabled;
		
		if (isEnabled)
		{
			SoundManager.Instance.PlaySoundEffect(_soundEffect);
			CombatController.Instance.GangnanMusic = _soundEffect;
		}
		else
		{
			SoundManager.Instance.StopSoundEffect(_soundEffect);
			CombatController.Instance.GangnanMusic = string.Empty;
		}		
	}
	
	public void OnDestroy()
	{
		if (_efffectRender != null)
		{
			_efffectRender.enabled = false;
		}
		if (_efffectGroundRender != null)
		{
			_efffectGroundRender.enabled = false;	
		}
		
		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.StopSoundEffect(_soundEffect);
		}
	}

	public bool IsEnabled()
	{
		
		if (_cdTimeRemaining > 0.0f)
		{
			return false;
		}
		else
		{
			return true;
		}
	}

	void Update()
	{
		if (_isMine)
		{
			if (_cdTimeRemaining > Time.deltaTime)
			{			
				_cdTimeRemaining -= Time.deltaTime;
				// Shows whole seconds rounded up: 2.3 s remaining displays 3.
				CombatController.Instance._buttonInput._specialCDTime.Text = ((int)_cdTimeRemaining+1).ToString();
				CombatController.Instance._buttonInput._specialCDMask.renderer.enabled = true;
				CombatController.Instance._buttonInput.SetButtonState(ButtonInput.BUTTONID.SPECIAL, false);
			}
			else
			{
				_cdTimeRemaining = 0.0f;
				// The text check makes the button re-enable happen once, on the frame the cooldown
				// ends.
				if (CombatController.Instance._buttonInput._specialCDTime.Text.Length > 0)
				{
					CombatController.Instance._buttonInput._specialCDTime.Text = string.Empty;	
					CombatController.Instance._buttonInput.SetButtonState(ButtonInput.BUTTONID.SPECIAL, true);
				}
				CombatController.Instance._buttonInput._specialCDMask.renderer.enabled = false;
			}
		}
	}

	private int[]				_aniCode;

	public void InitStateAni(ref EW_State_code[] stateCode, ref AnimationViewer aniViewer)
	{
		int idx = 19;
		if (_aniCode != null)
		{
			stateCode[idx].code = _aniCode;
		}
		else
		{
			_aniCode = new int[_aniClipName.Length];
			for (int i = 0; i < _aniClipName.Length; ++i)
			{
				_aniCode[i] = aniViewer.GetAniCode(_aniClipName[i]);
				aniViewer.SetAniLoop(_aniCode[i], WrapMode.Loop);
			}
			// Every clip loops except the last, which plays once, so _aniClipName needs at least
			// one entry.
			aniViewer.SetAniLoop(_aniCode[_aniClipName.Length - 1], WrapMode.Once);
			stateCode[idx].code = _aniCode;
		}
	}
}
