/*
 * Weapon equipment that turns its attribute list into hit parameters, works out the damage of one
 * hit against an ActionController, applies damage over time, and plays hit feedback. Init rebuilds
 * a fresh 39-entry parameter array, reads attribute 0 as the base damage value and type, and sums
 * every attribute into the equipment parameters. AddToTarget also runs Init. Init reads _owner, so
 * the owner must be set before it runs. CountHit combines the owner's Hit_Params and
 * Hit_Params_add, the target's defence entries, PVP state and combo bonuses into one damage
 * number, a critical flag and a damage type. PlayHitEffect takes that critical flag and damage
 * type as its inputs.
 */
using System;
using UnityEngine;

public class Attacker : EquipBase
{
    public Transform _skillFireTransform;
    public Transform _defenceRecoilTransform;
    public string _hitSound;
    public string _criticleHitSound;
    public float _hitEffectTime;
    public GameObject _hitObject;
    /// <summary>
    /// CountHit multiplies the owner's parameter by this value for damage types other than the
    /// weapon's base type. The field is hidden from the Inspector but is still public and
    /// serialized, with a default of 1.
    /// </summary>
    [HideInInspector]
    public float _baseDamageScale = 1f;
    private HIT_CoreBase[] _hit_CoreBase;
    private EW_HIT_TYPE _hitType;
    /// <summary>
    /// _weaponTrail and _pawTrail are public, but Awake overwrites both with the first matching
    /// component on this object or its children, so values assigned in the Inspector do not
    /// survive.
    /// </summary>
    public BladeSlide _weaponTrail;
    public PawSlide _pawTrail;
    public EW_WEAPON_TYPE _weaponType;
    private bool _inAttack;
    public int _attackID;
    public bool _isSingle;
    private int _weaponCraftLvl;
    /// <summary>
    /// Defaults to 1 and is the divisor of the PVP physical-damage formula in CountHit. Init
    /// replaces it only when the owner is a player.
    /// </summary>
    private int _forgeMaxLv = 1;
    private MODEL_LIST[] _modelList;

    protected override void Awake()
    {
        base.Awake();
        ObjectType = EW_OBJECT_TYPE.OBJ_ATTACK;
        this._hit_CoreBase = base.GetComponents<HIT_CoreBase>();
        this._weaponTrail = base.GetComponentInChildren<BladeSlide>();
        this._pawTrail = base.GetComponentInChildren<PawSlide>();
    }

    public override void Init()
    {
        // 0x27 is 39 entries. The array is newly allocated and zeroed on every Init, so
        // _hit_Params always starts from zero.
        this._hit_Params = new float[0x27];
        // Both calls read _attributeList._equipAttributes[0], which must exist, and both depend on
        // _isSingle through the ParamScale properties.
        this.GetBaseDamage();
        this.CountWeaponParams();
        this._inAttack = false;
        if(this._owner.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER)
        {
            // Player owners take the maximum forge level from the equipped weapon in the profile.
            // Other owners keep the value already held, which is 1 by default.
            this._forgeMaxLv = (short)GameManager.Instance.PlayerProfile.getEquippedWeaponMaxForgeLv();
        }
    }

    private void GetBaseDamage()
    {
        // Attribute 0 is the base attack: its value times ParamScaleMain becomes _baseValue, and
        // its parameter enum is cast to the damage type. The two enums must therefore line up
        // numerically.
        this._baseValue = this._attributeList._equipAttributes[0].HitValues * this.ParamScaleMain;
        this._baseDamageType = (EW_HIT_DAMAGE_TYPE) this._attributeList._equipAttributes[0].HitParames;
    }

    public bool CanHit(EW_WEAPON_TYPE weaponType)
    {
        // Returns true when the requested type equals this weapon's type, when MAX is requested,
        // or when DOUBLE is requested and this weapon is main or secondary. Example: DOUBLE on a
        // WEAPON_SECONDARY weapon gives true, while WEAPON_MAIN on a WEAPON_SECONDARY weapon gives
        // false.
        if((weaponType != this.WeaponType) && ((weaponType != EW_WEAPON_TYPE.MAX) && ((weaponType != EW_WEAPON_TYPE.DOUBLE) || ((this.WeaponType != EW_WEAPON_TYPE.WEAPON_MAIN) && (this.WeaponType != EW_WEAPON_TYPE.WEAPON_SECONDARY)))))
        {
            return false;
        }
        return true;
    }

    public override void AddToTarget(ref float[] target, ref float baseValue)
    {
        // Init runs on every call, so each aggregation recomputes this weapon's parameters and
        // also clears InAttack.
        this.Init();
        // Only main and secondary weapons contribute. Other types are still initialized but add
        // nothing.
        if((this.WeaponType != EW_WEAPON_TYPE.WEAPON_MAIN) && (this.WeaponType != EW_WEAPON_TYPE.WEAPON_SECONDARY))
        {
            return;
        }
        // Adds all 39 entries element by element, so target must hold at least 39 elements.
        for(int i = 0; i < 0x27; i++)
        {
            target[i] += this._hit_Params[i];
        }
    }

    public void CountHit(ActionController ac, int damageSet, out float damageTotal, out bool beCriticalHit, out EW_HIT_DAMAGE_TYPE ehdt)
    {
        float defence;
        float newDefense;
        // Inside the loop damageTotal is the working value for each damage type. The value
        // returned to the caller is assigned only after criticals are applied.
        damageTotal = 0f;
        beCriticalHit = false;
        string message = string.Empty;
        if(!CheatManager._disableHitInfo)
        {
            message = message + "-----------------------------------------------------------------------\n";
            message = message + "Begin to count Damage per Hit\n";
            string str2 = message;
            message = str2 + "Attack Target: " + this._owner.thisObject.name + "\n";
            str2 = message;
            message = str2 + "Hurt Target: " + ac.thisObject.name + "\n";
        }
        // num sums the damage of every selected type. num6 holds the best random roll so far and
        // starts at -1, so the first type with positive damage always wins.
        float num = 0f;
        float num6 = -1f;
        ehdt = this._baseDamageType;
        for(int i = 0; i < EW_CONST.EW_HIT_DAMAGE_SET.Length; i++)
        {
            // Entry i is used only when Utils.HasFlag accepts i + 1 against damageSet. The damage
            // and defence indices come from the parallel EW_HIT_DAMAGE_SET and EW_HIT_DEFENCE_SET
            // arrays at the same position.
            if(Utils.HasFlag((i + 1), damageSet))
            {
                int num8 = (int) EW_CONST.EW_HIT_DAMAGE_SET[i];
                int num9 = (int) EW_CONST.EW_HIT_DEFENCE_SET[i];
                // The weapon's own base type uses _baseValue from attribute 0. Other types use the
                // owner's parameter scaled by _baseDamageScale. Both add the owner's
                // Hit_Params_add bonus.
                if(EW_CONST.EW_HIT_DAMAGE_SET[i] == this._baseDamageType)
                {
                    damageTotal = this._baseValue + this.Owner.Hit_Params_add[num8];
                }
                else
                {
                    damageTotal = (this.Owner.Hit_Params[num8] * this._baseDamageScale) + this.Owner.Hit_Params_add[num8];
                }
                // Chooses the reported damage type. Each type with positive damage rolls 0 to 99,
                // and the highest roll wins, with ties going to the earlier type. If no type is
                // positive, ehdt stays the base type.
                if(damageTotal > 0f)
                {
                    float num10 = UnityEngine.Random.Range(0, 100);
                    if(num10 > num6)
                    {
                        ehdt = EW_CONST.EW_HIT_DAMAGE_SET[i];
                        num6 = num10;
                    }
                }
                if(NetworkManager.Instance.IsPVPEnabled)
                {
                    // The special formulas apply only when a player hits a player. Any other
                    // pairing in PVP subtracts defence instead. Buff effects adjust both attack
                    // and defence before they are compared.
                    if(this._owner.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER && ac.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER)
                    {
                        damageTotal = this.Owner.GetNewDamageByBuffEffect(damageTotal);
                        defence = ac.Hit_Params[num9];
                        newDefense = ac.GetNewDefenseByBuffEffect(defence);
                        // Keeps the divisor below positive: a forge level of zero or less is reset
                        // to 1.
                        if(this.ForgeMaxLv <= 0f)
                        {
                            this._forgeMaxLv = 1;
                        }
                        // The base type uses the physical formula and every other type uses the
                        // magic formula. Magic example: damage 100 against defence 40 gives 500 -
                        // 8 + 10 = 502.
                        if(EW_CONST.EW_HIT_DAMAGE_SET[i] == this._baseDamageType)
                        {
                            // Example: damage 100 against defence 40 with forge level 2 gives (200
                            // - 40) / 2 + 30 = 110. Damage 30 against defence 40 gives 3.
                            if(damageTotal > newDefense)
                            {
                                //Damage = ( ( 2 * ATK(Weapon Physics Damage) - DEF(Armor Physics Defence) ) / Forge Lv(武器鍛造等級) ) +30
                                damageTotal = ((2f * damageTotal) - newDefense) / ((float) this.ForgeMaxLv) + 30;
                            }
                            else
                            {
                                //Damage = Final  Damage (DM) * 10%
                                damageTotal *= 0.1f;
                            }
                        }
                        else if(damageTotal > newDefense)
                        {
                            //Damage = ( 5 * ATK(Weapon Magic Damage) - DEF(Armor Physics Defence)/5) +10
                            damageTotal = (5f * damageTotal) - (newDefense / 5) + 10;
                        }
                        else
                        {
                            //Damage = Final Damage (DM)* 10%
                            damageTotal *= 0.1f;
                        }
                    }
                    else
                    {
                        damageTotal -= ac.Hit_Params[num9];
                    }
                    // Example: an owner scale of 0.2 and a target scale of 0.1 multiply the damage
                    // by 1.1. A target scale larger than 1 plus the owner scale makes the damage
                    // negative, and the clamp below turns it into 0.
                    if(NetworkManager.Instance.IsPVPEnabled)
                    {
                        //Final Damage (DM) =  Damage * (1+ Damage Multiplier - Damage Reduction)
                        damageTotal *= (1f + (this.Owner.SpecialEquipDamageScale - ac.SpecialEquipDefenseScale));
                    }
                }
                else
                {
                    // Outside PVP, damage is only reduced by the target's matching defence, so 100
                    // against 40 leaves 60.
                    damageTotal -= ac.Hit_Params[num9];
                }
                // Each type is clamped at zero before its DAMAGE_SCALE factor, so high defence can
                // never add health to the target.
                if(damageTotal <= 0f)
                {
                    damageTotal = 0f;
                }
                damageTotal *= EW_CONST.DAMAGE_SCALE[i];
                num += damageTotal;
                if(!CheatManager._disableHitInfo && (damageTotal > 0.01f))
                {
                    string str3 = message;
                    message = str3 + EW_CONST.EW_HIT_DAMAGE_SET[i].ToString() + " Damage hurt (add) = " + damageTotal + "\n";
                    message = message + "++++++++++++++++++++++++++++++++++++\n";
                }
            }
        }
        // Every hit deals at least 1 before criticals and the final scale, even when defence
        // absorbed every type.
        if(num < 1f)
        {
            num = 1f;
        }
        //Final Damage (DM) = Damage * (1 + Critical Damage%)
        float num11 = UnityEngine.Random.Range((float) 0f, (float) 1f);
        // One roll in [0, 1] decides the critical. Owners other than the local player use
        // Hit_Params[2] as the chance and Hit_Params[3] as the bonus. The local player also gets
        // the combo counter's chance and damage increases. Example: num 50 with a bonus of 0.5
        // becomes 75.
        if(!this.Owner.IsPlayerSelf)
        {
            if(num11 < this.Owner.Hit_Params[2])
            {
                num += (num * this.Owner.Hit_Params[3]);
                beCriticalHit = true;
                string str4 = message;
                message = str4 + "this is a critical hit, daamge = " + num + "\n";
            }
        }
        else if(num11 < (this.Owner.Hit_Params[2] + ComboCounter.Instance.CurrentCriChaIncrease))
        {
            num += (num * (this.Owner.Hit_Params[3] + ComboCounter.Instance.CurrentCriDamIncrease));
            beCriticalHit = true;
            // A critical hit by the local player in special-equip mode also triggers the extra MP
            // recovery equipment skill.
            if(this.Owner.HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SPECIAL_EQUIP))
            {
                this.Owner.OnHandleSepcialEquipmentSkill(EQUIPMENT_SKILL_TYPE.EXTRA_RECOVER_MP_CRITIAL);
            }
            string str5 = message;
            message = str5 + "this is a critical hit, daamge = " + num + "\n";
        }
        // 0x11 is index 17. The summed damage is multiplied by the owner's parameter at that index
        // to give the returned value.
        damageTotal = num * this.Owner.Hit_Params[0x11];
        if(!CheatManager._disableHitInfo)
        {
            string str6 = message;
            message = str6 + "Final damage before scale= " + num + "\n";
            str6 = message;
            message = str6 + "Final damage= " + damageTotal + "\n";
            message = message + "End to count Damage per Hit\n";
            str6 = message;
            message = str6 + ac.thisObject.name + " current hp befor hit = " + ac.HitPoint + "\n";
            message = message + "-----------------------------------------------------------------------\n\n";
            Debug.Log(message);
        }
        if(this.Owner.HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SUPER_SAIYAJIN))
        {
            // With IN_SUPER_SAIYAJIN set, damage becomes ten times the target's Hit_Params[0] plus one,
            // which overrides everything above.
            damageTotal = (ac.Hit_Params[0] * 10f) + 1f;
        }
    }

    public void HitPlayer(ActionController ac, DotHandle dotSH)
    {
        float dotRatio = 0f;
        float dotValue = 0f;
        // Applies at most one damage-over-time effect. The first type whose owner ratio exceeds 1
        // is passed to dotSH with its paired value, and the target records the owner as the source
        // of that value. The scan then stops, even when dotSH is null.
        for(int i = 0; i < EW_CONST.EW_HIT_DOT_SET.Length; i++)
        {
            int index = (int) EW_CONST.EW_HIT_DOT_SET[i];
            int num3 = (int) EW_CONST.EW_HIT_DOT_VALUE_SET[i];
            if(this.Owner.Hit_Params[index] > 1f)
            {
                dotRatio = this.Owner.Hit_Params[index];
                dotValue = this.Owner.Hit_Params[num3];
                if(dotSH != null)
                {
                    dotSH(EW_CONST.EW_HIT_DOT_SET[i], dotRatio, dotValue);
                    if(this._owner != null)
                    {
                        ac.DamageFromWho(dotValue, this._owner);
                    }
                }
                break;
            }
        }
        // Runs on every call, with or without a damage-over-time effect, so each hit counts toward
        // the owner's combo.
        this.Owner.AddComboCount();
    }

    private void UpdateDotSys()
    {
        for(int i = 0; i < this._hit_CoreBase.Length; i++)
        {
        }
    }

    private void CountWeaponParams()
    {
        // Attribute 0 uses ParamScaleMain, like the base damage. Later attributes use
        // ParamScaleMagic, and critical chance and critical damage are read as percentages.
        // Example: a critical chance of 20 on a single weapon adds 20 / 100 * 0.5 = 0.1.
        base.Hit_Params_equip[(int) this._attributeList._equipAttributes[0].HitParames] += this._attributeList._equipAttributes[0].HitValues * this.ParamScaleMain;
        for(int i = 1; i < this._attributeList._equipAttributes.Length; i++)
        {
            if((this._attributeList._equipAttributes[i].HitParames == EW_HIT_PARAMS.CRITICAL_STRIKE_CHANCE) || (this._attributeList._equipAttributes[i].HitParames == EW_HIT_PARAMS.CRITICAL_STRIKE_DAMAGE))
            {
                base.Hit_Params_equip[(int) this._attributeList._equipAttributes[i].HitParames] += (this._attributeList._equipAttributes[i].HitValues / 100f) * this.ParamScaleMagic;
            }
            else
            {
                base.Hit_Params_equip[(int) this._attributeList._equipAttributes[i].HitParames] += this._attributeList._equipAttributes[i].HitValues * this.ParamScaleMagic;
            }
        }
    }

    public int ForgeMaxLv
    {
        get
        {
            return this._forgeMaxLv;
        }
    }

    /// <summary>
    /// Write-only. It must be assigned before DisableWeapon, which loops over it.
    /// </summary>
    public MODEL_LIST[] ModelList
    {
        set
        {
            this._modelList = value;
        }
    }

    public int WeaponCraftLvl
    {
        get
        {
            return this._weaponCraftLvl;
        }
        set
        {
            this._weaponCraftLvl = value;
        }
    }

    public float ParamScaleMain
    {
        get
        {
            if(this._isSingle)
            {
                return 1f;
            }
            return 1f;
        }
    }

    public float ParamScaleMagic
    {
        get
        {
            // A single weapon adds only half of each secondary attribute through
            // CountWeaponParams.
            if(this._isSingle)
            {
                return 0.5f;
            }
            return 1f;
        }
    }

    public EW_WEAPON_TYPE WeaponType
    {
        get
        {
            return this._weaponType;
        }
        set
        {
            this._weaponType = value;
        }
    }

    public bool InAttack
    {
        get
        {
            return this._inAttack;
        }
        set
        {
            this._inAttack = value;
        }
    }

    public EW_HIT_TYPE HitType
    {
        get
        {
            return this._hitType;
        }
        set
        {
            this._hitType = value;
        }
    }

    /// <summary>
    /// HitPlayer calls this with the damage-over-time type, its ratio parameter and its value
    /// parameter.
    /// </summary>
    public delegate void DotHandle(EW_HIT_DOT_TYPE_SET dotType, float p1, float p2);

    public void PlayHitSFX(bool isCriticalHit)
    {
        // An empty sound name means no sound is played for that case.
        if(isCriticalHit)
        {
            if(this._criticleHitSound.Length != 0)
            {
                SoundManager.Instance.PlaySoundEffect(this._criticleHitSound);
            }
        }
        else if(this._hitSound.Length != 0)
        {
            SoundManager.Instance.PlaySoundEffect(this._hitSound);
        }
    }

    private void Update()
    {
    }

    public void PlayHitEffect(EW_OBJECT_TYPE objT, ref Vector3 point, bool isCriticalHit, EW_HIT_DAMAGE_TYPE ehdt)
    {
        // A critical hit on an enemy or player runs camera animation 0. The critical bar appears
        // only for the owner's own hits: always against enemies, and against players only in PVP.
        if(objT == EW_OBJECT_TYPE.OBJ_ENEMY || objT == EW_OBJECT_TYPE.OBJ_PLAYER)
        {
            if(isCriticalHit)
            {
                CameraController.Inst().SetCameraAnimation(0);

                if (objT == EW_OBJECT_TYPE.OBJ_ENEMY && _owner.IsMine )
                {                   
                    EZCriticalBar.Instance.Show(true);
                }
                else if (NetworkManager.Instance.IsPVPEnabled && _owner.IsMine)
                {
                    EZCriticalBar.Instance.Show(true);
                }
            }
        }

        // The visual effect plays for every target type, including mechanisms. Only the sound is
        // skipped for mechanisms.
        CommonHitEffect.Instance.PlayHitEffect(ehdt, objT, isCriticalHit, ref point);

        if(objT == EW_OBJECT_TYPE.OBJ_MECHANISM)
        {
            return;
        }

        this.PlayHitSFX(isCriticalHit);
    }

    public void DisableWeapon(bool disableWeapon)
    {
        // Hides every model when disableWeapon is true and shows them when it is false, skipping
        // null entries and entries without a model.
        for(int i = 0; i < this._modelList.Length; i++)
        {
            if((this._modelList[i] != null) && (this._modelList[i]._model != null))
            {
                this._modelList[i]._model.SetActive(!disableWeapon);
            }
        }
    }

    private void OnDestroy()
    {
        this._modelList = null;
    }
}
