using UnityEngine;

/// <summary>
/// One upgrade of a skill route in the skill upgrade list. Its state follows from the route's
/// level in the player's profile: items up to the level are upgraded, the next one can be bought
/// (with coins once the player reaches its level lock, before that with gems only), the later ones
/// are locked. A slot without data is empty. Tapping the item selects it in the
/// SkillUpgradeController.
/// </summary>
public class SkillUpgradeItemController : MonoBehaviour
{
	public enum SKILL_UPGRADE_ITEM_STATE
	{
		STATE_NULL,
		STATE_LOCKED,
		STATE_READY_TO_UPGRADE,
		STATE_READY_TO_UPGRADE_LEVEL_LIMIT,
		STATE_UPGRADED,
	}

	public UIButton _touchButton;
	public SpriteBase _lockIcon;
	public SpriteBase _upgradedIcon;
	public SpriteBase _selectedFrame;
	public GameObject _upgradeEffect;
	public GameObject _unlockEffect;

	[HideInInspector]
	public SKILL_UPGRADE_ITEM_STATE State = SKILL_UPGRADE_ITEM_STATE.STATE_NULL;
	/// <summary>
	/// The upgrade shown; an empty entry (no route, index 0) while the slot has none.
	/// </summary>
	[HideInInspector]
	public SkillUpgradeData Data = new SkillUpgradeData();

	private bool _selected = false;

	public bool Selected
	{
		get
		{
			return _selected;
		}
		set
		{
			_selected = value;
			if (_selectedFrame != null)
			{
				_selectedFrame.Hide(!value);
			}
		}
	}

	void Awake()
	{
		if (_touchButton != null)
		{
			_touchButton.scriptWithMethodToInvoke = this;
			_touchButton.methodToInvoke = "OnTouched";
		}
	}

	void OnTouched()
	{
		SkillUpgradeController.Instance.OnItemSelected(this);
	}

	/// <summary>
	/// Shows data, or an empty slot for null, and works out the state from the profile.
	/// </summary>
	public void FillData(SkillUpgradeData data)
	{
		if (data == null)
		{
			Data = new SkillUpgradeData();
			State = SKILL_UPGRADE_ITEM_STATE.STATE_NULL;
		}
		else
		{
			Data = data;
			PlayerProfile profile = GameManager.Instance.PlayerProfile;
			int routeLevel = profile.GetSkillUpgradLevel(data._attributeId);
			if (data._index <= routeLevel)
			{
				State = SKILL_UPGRADE_ITEM_STATE.STATE_UPGRADED;
			}
			else if (data._index == routeLevel + 1)
			{
				State = profile.CurrentLevel >= data._levelLock ?
					SKILL_UPGRADE_ITEM_STATE.STATE_READY_TO_UPGRADE :
					SKILL_UPGRADE_ITEM_STATE.STATE_READY_TO_UPGRADE_LEVEL_LIMIT;
			}
			else
			{
				State = SKILL_UPGRADE_ITEM_STATE.STATE_LOCKED;
			}
		}

		ShowState();
		if (_upgradeEffect != null)
		{
			_upgradeEffect.SetActive(false);
		}
		if (_unlockEffect != null)
		{
			_unlockEffect.SetActive(false);
		}
	}

	/// <summary>
	/// Flash of a bought upgrade; it stays until the item is filled again.
	/// </summary>
	public void PlayUpgradeEffect()
	{
		if (_upgradeEffect != null)
		{
			_upgradeEffect.SetActive(true);
		}
	}

	/// <summary>
	/// Shows the item as bought.
	/// </summary>
	public void SetUpgraded()
	{
		State = SKILL_UPGRADE_ITEM_STATE.STATE_UPGRADED;
		ShowState();
	}

	public void PlayUnlockAnimation()
	{
		if (_unlockEffect != null)
		{
			_unlockEffect.SetActive(true);
		}
		if (_lockIcon != null)
		{
			_lockIcon.Hide(true);
		}
	}

	public void StopUnlockAnimation()
	{
		if (_unlockEffect != null)
		{
			_unlockEffect.SetActive(false);
		}
	}

	private void ShowState()
	{
		if (_lockIcon != null)
		{
			_lockIcon.Hide(State != SKILL_UPGRADE_ITEM_STATE.STATE_LOCKED);
		}
		if (_upgradedIcon != null)
		{
			_upgradedIcon.Hide(State != SKILL_UPGRADE_ITEM_STATE.STATE_UPGRADED);
		}
	}
}
