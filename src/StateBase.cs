/*
 * StateCodeInfo pairs a state with animation clip names. StateBase turns every listed name into an
 * animation code and writes the codes into the state-code table. The slot used is the state's
 * integer value. Each code gets a wrap mode chosen by its state.
 */
using System;
using UnityEngine;

[Serializable]
public class StateCodeInfo
{
	public EW_STATE_LIST _state;
	public string[] _aniName;
}

public class StateBase : MonoBehaviour
{
	public StateCodeInfo[] _stateCodeInfo;

	public void InitStateAni(ref EW_State_code[] stateCode, ref AnimationViewer aniViewer)
	{
		for (int i = 0; i < _stateCodeInfo.Length; ++i)
		{
			// The enum value is used directly as the array index, so stateCode must be at least
			// that long. If a state is listed twice, the later entry overwrites the earlier one.
			int index = (int)_stateCodeInfo[i]._state;
			stateCode[index].code = null;
			// Each slot gets a fresh array, replacing any codes it held before.
			stateCode[index].code = new int[_stateCodeInfo[i]._aniName.Length];
			for (int j = 0; j < stateCode[index].code.Length; ++j)
			{
				stateCode[index].code[j] = aniViewer.GetAniCode(_stateCodeInfo[i]._aniName[j]);
				// IDLE, RUN, IDLE_SPECIAL and TIRED loop. DIE, STAND, BORN, IDLE_1, IDLE_DUAL1,
				// RUN_SPECIAL, FLY and TURN play once. CUTSCENE and any other state keep the
				// viewer's existing wrap mode.
				switch (_stateCodeInfo[i]._state)
				{
					case EW_STATE_LIST.STATE_IDLE:
						aniViewer.SetAniLoop(stateCode[index].code[j], WrapMode.Loop);
						break;
					case EW_STATE_LIST.STATE_DIE:
						aniViewer.SetAniLoop(stateCode[index].code[j], WrapMode.Once);
						// Death clips are additionally marked non-initiative through
						// SetAniInitiative.
						aniViewer.SetAniInitiative(stateCode[index].code[j], false);
						break;
					case EW_STATE_LIST.STATE_RUN:
						aniViewer.SetAniLoop(stateCode[index].code[j], WrapMode.Loop);
						break;
					case EW_STATE_LIST.STATE_STAND:
						aniViewer.SetAniLoop(stateCode[index].code[j], WrapMode.Once);
						break;
					case EW_STATE_LIST.STATE_BORN:
						aniViewer.SetAniLoop(stateCode[index].code[j], WrapMode.Once);
						break;
					case EW_STATE_LIST.STATE_IDLE_1:
					case EW_STATE_LIST.STATE_IDLE_DUAL1:
						aniViewer.SetAniLoop(stateCode[index].code[j], WrapMode.Once);
						break;
					case EW_STATE_LIST.STATE_IDLE_SPECIAL:
						aniViewer.SetAniLoop(stateCode[index].code[j], WrapMode.Loop);
						break;
					case EW_STATE_LIST.STATE_RUN_SPECIAL:
						aniViewer.SetAniLoop(stateCode[index].code[j], WrapMode.Once);
						break;
					case EW_STATE_LIST.STATE_FLY:
						aniViewer.SetAniLoop(stateCode[index].code[j], WrapMode.Once);
						break;
					case EW_STATE_LIST.STATE_TIRED:
						aniViewer.SetAniLoop(stateCode[index].code[j], WrapMode.Loop);
						break;
					case EW_STATE_LIST.STATE_TURN:
						aniViewer.SetAniLoop(stateCode[index].code[j], WrapMode.Once);
						break;
					case EW_STATE_LIST.STATE_CUTSCENE:
						break;
					default:
						break;
				}
			}
		}
	}
}
