/*
 * Applies remote procedure calls to one networked object by forwarding them to the object that the
 * attached NetworkComponentController observes. Every handler reaches that object through the
 * _obj, _controller or _player properties, which read networkController.Observer again on each
 * call, so networkController must be assigned before any RPC arrives. Hurt messages have a Photon
 * entry point and a Unity networking entry point. Each one resolves the attacker's view to its
 * root GameObject and then passes it to HandleRPCHurt. The other RPCs push state changes, opponent
 * info, equipment, threat membership, boss stages and delay probes into the shared managers and
 * controllers.
 */
using UnityEngine;

[AddComponentMenu("Network Sync/RPC Controller  Component")]
public class NetworkRPCController : MonoBehaviour
{
	protected Transform _transform;
	public NetworkComponentController networkController;
	
	protected IObjectEW _obj
	{
		get{ return networkController.Observer; }
	}
	
	protected ActionController _controller
    {
        // This is a direct cast, so it throws InvalidCastException when the observed object is not
        // an ActionController.
        get{ return (ActionController)networkController.Observer; }
    }
    protected PlayerWarrior _player
    {
		// Yields null for any type other than OBJ_PLAYER, so handlers that use it without a check
		// depend on the RPC being sent to a player's view.
		get{ if( _obj.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER )
				return (PlayerWarrior)networkController.Observer;
			else
				return null;
		}
    }
    	
	void Awake()
	{
		_transform = transform;
	}
	
	void Start()
	{
	}

	[RPC]
	public void OnRPCChangeState( int stateCode, bool force, int eventType, int eventParam )
	{
		
		
		// Players only log here. Enemies whose born performance is not over return early, so the
		// remote state is dropped rather than queued.
		if( _controller.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER )
			Logger.log( LOG_TYPE.NetworkDebug, "OnRPCChangeState + viewID = " + _controller.Networkcontroller.strViewID + ", isMine = " + _controller.IsMine );

		else if( _controller.ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY )
		{
			// 同步場景上的物件，收到遠端送來的切換動作時會啟動坐下起來的表演，此時先忽略，等表演完成後再切動作
			if( _controller.IsBornOver == false )
				return;
		}

		
		
		
		// The event type and parameter are stored before OnChangeStateInteral runs, so the new
		// state sees the remote event context rather than the previous one.
		_controller.AniViewer._currentEventType		= (EW_ANI_EVENT_TYPE)eventType;
		_controller.AniViewer._currentEventParam	= eventParam;
		
		_controller.ClearHitBackList();
		_controller.AniViewer.OnChangeStateInteral( stateCode, force, 1f );
	}

	[RPC]
	public void OnRPCBind( string _id )
	{
		// Only enemies are rebound. The bind runs as a coroutine on this component, and the log
		// below fires as soon as it starts, not when the bind finishes.
		if( _controller.ObjectType != EW_OBJECT_TYPE.OBJ_ENEMY )
			return;

		// 由於編輯器場景重建物件，UID會產生變化
		StartCoroutine( GameManager.Instance.OnBind( ((Component)_controller.Networkcontroller.Observer).gameObject, _id ) );
		
		Logger.log( LOG_TYPE.NetworkDebug, "OnRPCBind + viewID = " + _controller.Networkcontroller.strViewID + ",objtype =" + _controller.ObjectType );
	}

	[RPC]
	public void OnRPCHurtPhoton( int attackerPlayerViewID, Vector3 pos, float damage, int eht, int currWeaponIdx, bool isCriticalHit, int damageType )
	{
		// transform.root takes the topmost object, so the IObjectEW is looked up on the attacker's
		// root rather than on the object holding the view. A view that is not found gives null,
		// and HandleRPCHurt logs that case and stops.
		PhotonView attacker = PhotonView.Find( attackerPlayerViewID );

		GameObject attackerPlayer = attacker != null ? attacker.transform.root.gameObject : null;

		HandleRPCHurt( attackerPlayer, pos, damage, eht, currWeaponIdx, isCriticalHit, damageType );
	}
	
	[RPC]
	public void OnRPCHurtUnity( NetworkViewID attackerPlayerViewID, Vector3 pos, float damage, int eht, int currWeaponIdx, bool isCriticalHit, int damageType )
	{
		// Resolves the attacker the same way as the Photon entry, but through Unity's NetworkView
		// lookup.
		NetworkView attacker = NetworkView.Find( attackerPlayerViewID );

		GameObject attackerPlayer = attacker != null ? attacker.transform.root.gameObject : null;

		HandleRPCHurt( attackerPlayer, pos, damage, eht, currWeaponIdx, isCriticalHit, damageType );
	}

	// 處理所有Server送來的HurtRPC訊息
	// 因為Server送來的訊息都是其他Client正在測試是否有hurt其他物件而廣播召喚的，不一定是發訊者的物件
	public void HandleRPCHurt( GameObject attackerPlayer, Vector3 pos, float damage, int eht, int currWeaponIdx, bool isCriticalHit, int damageType )
	{
		if( attackerPlayer == null )
		{
			Logger.logError( LOG_TYPE.NetworkDebug, "Don't find attacker player" );
			return;
		}

		IObjectEW attackerObject = attackerPlayer.GetComponent<IObjectEW>();

		if( attackerObject == null )
		{
			Logger.logError( LOG_TYPE.NetworkDebug, "Don't find attacker object" );
			return;
		}

		// 當送出來的attacker不是Player，且送出來的type和自己的type相同時，不處理
		if( attackerObject.ObjectType != EW_OBJECT_TYPE.OBJ_PLAYER
		&& attackerObject.ObjectType == _controller.ObjectType )
			return;

		// Reaching this line means the attacker is a player or differs in type from this object.
		// An enemy hitting an enemy returned above, while a player hitting a player continues. The
		// cast throws if the attacker is not an ActionController.
		ActionController attackObjectController = (ActionController)attackerObject;


		// 由於該訊息可以說是老闆廣播出來的（別人呼叫我的物件）
		// 拿到由attackerObject送出的劍氣對象
		if( !IsValidIndex( attackObjectController._currentWeapon, currWeaponIdx ) )
		{
			Logger.logError( LOG_TYPE.NetworkDebug, "Invalid weapon index " + currWeaponIdx );
			return;
		}
		// IsValidIndex rejects out-of-range indices and non-collection lists, and the 'as' cast
		// turns weapon entries that are not an Attacker into null.
		Attacker attacker = attackObjectController._currentWeapon[currWeaponIdx] as Attacker;
		if( attacker == null )
		{
			Logger.logError( LOG_TYPE.NetworkDebug, "Don't find attacker weapon" );
			return;
		}
		// 異動編號
		attacker._attackID = ++attacker.Owner.AttackID;

		// The owner's AttackID was pre-incremented and copied to the weapon, so each received hit
		// gets a fresh ID: an owner at 7 gives this hit 8. Both the new ID and the HitType persist
		// even when the invulnerability check below ignores the hit.
		attacker.HitType = (EW_HIT_TYPE)eht;
		
		// 若是自己無敵就不接受受創
		if( _controller.HasActionSwitchFlag( (int)EW_ACTION_SWITCH_FLAG.IN_GOD ) ||
			_controller.HasActionSwitchFlag( (int)EW_ACTION_SWITCH_FLAG.IN_GOD_2 ) )
			return;

		// 暫時選擇不讓別台client在自己的螢幕上看到的effect有papa動畫(也就是iscomposite = false)
		_controller.OnHurt( attacker, pos, attacker.HitType, false, false, isCriticalHit, damage, (EW_HIT_DAMAGE_TYPE)damageType );

        // PvP模式中，當被打到的玩家不是自己控制時，把他的HitBack判定拿掉
        if (NetworkManager.Instance.IsPVPEnabled == true && _controller.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER && _controller.IsMine == false && _controller.BeHitType != EW_HIT_TYPE.FORCE_DIZZY)
        {
            // This runs after OnHurt. In PvP, a remote-controlled player keeps FORCE_DIZZY, but
            // any other hit type it received is reset to NORMAL.
            _controller.BeHitType = EW_HIT_TYPE.NORMAL;
        }
	}

	[RPC]
	protected void OnRPCDestroyObject()
	{
		_controller.OnDestroyObject();
	}

	[RPC]
	void OnRPCRemoveFromThreat()
	{
		// Threat membership changes only on the server instance; clients ignore both threat RPCs.
		if( NetworkManager.Instance._isServer == false )
			return;

		_player.OnRemoveFromThreat();
	}
	
	[RPC]
	void OnRPCAddToThreat()
	{
		if( NetworkManager.Instance._isServer == false )
			return;
		
		_player.OnAddToThreat();
	}

	[RPC]
	void OnRPCGetPlayerInfo( int NID, 
	                         string nickName, 
	                         int dashDamageLvl, 
	                         int dashRageLvl,
	                         int dashSpecialLvl,
	                         int defenseDamageLvl, 
	                         int defenseRageLvl,
	                         int defenseSpecialLvl,
	                         int chargeDamageLvl, 
	                         int chargeRageLvl,
	                         int chargeSpecialLvl,
	                         int dragonPoint,
	                         bool canGetReward,
	                         int rankScore,
	                         int powerScore,
	                         int pvpWinningStreak,
	                         string gamecenterNickname
	                         )
	{
		// _NID and _NickName must be set before OnSetNickNameText, OnSetDetailInfo and
		// BindPlayerIndicator, because those calls read them from _player.
		GameManager.Instance.OtherDragpnPoint = dragonPoint;
		CombatController.Instance._hud.ShowOtherTitle();
		// 該玩家的資訊(Name、暱稱)
		_player._NID = NID;
		_player._NickName = nickName;
		// 如果還沒有進入PVP戰鬥時，仍用player layer
		if( NetworkManager.Instance.IsPVPEnabled == false )
		{
			// Outside PvP every player uses LAYER_PLAYER. In PvP only the locally owned player
			// keeps it, and the opponent moves to LAYER_PLAYER_2.
			_player.thisObject.layer = EW_CONST.LAYER_PLAYER;
		}else{
			// 以自己為主，而自己的layer皆為player_1
			if( _player.IsMine ){
				_player.thisObject.layer = EW_CONST.LAYER_PLAYER;
			} else {
				//如果已經進入PVP戰鬥後，對手的layer為player_2
				_player.thisObject.layer = EW_CONST.LAYER_PLAYER_2;
			}
			// 更新NetworkManager的MatchClientAlias
			NetworkManager.Instance.MatchClientAlias = gamecenterNickname;
		}
		
		//檢查別人獲得獎勵狀態
		GameManager.Instance.CanOtherGetArenaReward = canGetReward;
		// 設定左上角相對應的 nick name 文字
		CombatController.Instance.OnSetNickNameText( _player._NID, _player._NickName );
		// 顯示詳細資訊
		CombatController.Instance.OnSetDetailInfo( _player._NID );
		// 向目前遊戲中的所有玩家查詢 redis 所存的目標玩家位置
		_player.StartCoroutine( _player.BindPlayerIndicator(NID) );

		ConsoleManager.Instance.OutputToConsole( "player nid = "+_player._NID +" , chargeDamageLvl = "+chargeDamageLvl + ", chargeRageLvl = "+chargeRageLvl +",chargeSpecialLvl =  "+chargeSpecialLvl, EW_OUTPUT_TYPE.DAMAGE );
		// 更新對手的技能等級數值
		_player.CurrentAttackSkill.SetSkillData( dashDamageLvl, dashRageLvl, dashSpecialLvl );
		((WarriorDefense)_player.CurrentDefenseSkill).SetSkillData( defenseDamageLvl, defenseRageLvl, defenseSpecialLvl );
		// The skill levels arrive as three values per skill (damage, rage, special). The defense
		// skill must be a WarriorDefense, or the cast above throws.
		_player.CurrentChargeSkill.SetSkillData( chargeDamageLvl, chargeRageLvl, chargeSpecialLvl );

		// 重置對手資訊
		PvPManager.Instance.ResetOtherData();
		// 對手的排名積分
		PvPManager.Instance.OtherRankScore = rankScore;
		// 對手的戰鬥力
		PvPManager.Instance.OtherPowerScore = powerScore;
		// ResetOtherData runs before the rank and power scores are stored, so they survive the
		// reset. The nickname and winning streak are assigned after startBattle.
		if( NetworkManager.Instance.IsPVPEnabled == true )
		{
			// 於競技場模式中，從這個 RPC 指令開始計時
			PvPManager.Instance.startBattle();
		}
		//onRPCGetPlayerInfo中曾傳回玩家的暱稱：nick name，而非gamecenter暱稱
		PvPManager.Instance.OtherNickname = nickName;
		PvPManager.Instance.OtherWinningStreak = pvpWinningStreak;	
	}

	[RPC]
	void OnRPCRebindEquip( string strEquipmentIds, string strHitParams, int weaponLv, float maxHp )
	{
		// Split(',') on an empty string yields one empty id rather than an empty array.
		string[] ids = strEquipmentIds.Split(',');
		_player.EquipAllIds( ids, weaponLv );

		string[] strHitParam = strHitParams.Split( ',' );
		// Stops at the shorter of the two lists: five values for three slots fill slots 0 to 2 and
		// drop the rest. The invariant culture makes "1.5" parse the same on any device locale,
		// while a non-numeric entry throws and skips every step after it.
		for( int i = 0 ; i < strHitParam.Length && IsValidIndex( _player.Hit_Params, i ) ; ++i )
		{
			_player.Hit_Params[i] = float.Parse( strHitParam[i], System.Globalization.CultureInfo.InvariantCulture );
		    ConsoleManager.Instance.OutputToConsole( "OnRPCRebindEquip Hit_Params["+i+"] = " + _player.Hit_Params[i], EW_OUTPUT_TYPE.NETWORK );
		}

		// 數值已經從對手傳過來了，故不再重新從equipment計算
		// 武器與盔甲加總後更新數值 //
		_player.EquitWeaponAndArmorData();
		// 生效裝備技能
		_player.ActiveEquipmentSkill( ids );

		// 這裡是屬於相對遠端的玩家，不能透過角色移動來重設 controller.hp
		// 其他玩家在鏡頭前應該先把他的血量補滿
		// 但不要去影響自身在 server 的 fullhp 數值
		_player.FullHpValue		= maxHp;
		// Current HP is set equal to the new maximum, so the remote player appears at full health.
		_player.HitPoint		= maxHp;		
	}

	private static bool IsValidIndex( object list, int index )
	{
		System.Collections.ICollection collection = list as System.Collections.ICollection;
		// Anything that is not an ICollection, including null, is rejected. With Count 3, only
		// indices 0, 1 and 2 pass.
		return collection != null && index >= 0 && index < collection.Count;
	}

	[RPC]
	protected void OnRPCPlayEffect( string effectName )	// 此式僅用於呼叫控制玩家角色的effect
	{
		_player.AniViewer._particleListArray.PlayParticle( effectName );
	}

	[RPC]
	protected void OnRPCRevive()
	{
		_player.OnRevive();
	}

	// 此式僅用於呼叫控制玩家角色結束該控制權
	[RPC]
	protected void OnRPCPlayerDead()
	{
		Logger.log( LOG_TYPE.PvPBattle, "OnRPCPlayerDead" );
		// 若是自己的物件，則停止輸入
		if( NetworkManager.Instance.IsPVPEnabled == true && PvPManager.Instance.PvPGameMode == PvPManager.PVP_GameMode.PVP_1VS1 )
		{
			// Only 1vs1 PvP freezes input and level flow and plays the kill camera.
			// PlayerDeadNotification below runs in every mode.
			CombatController.Instance.PlayerAcceptInput = false;
			CombatController.Instance.IsLevelStart = false;
			// 透過鏡頭表演時間減緩戰鬥場景
			CameraController.Inst().SetCameraAnimationByName( "pvpKillPlayer" );
		}
		
		CombatController.Instance.PlayerDeadNotification(_player.IsMine, false);
		// 真的死亡後就不再接受同步訊息
		_controller.Networkcontroller.SetSyncUpdateLerpEnabled( false );
	}

	[RPC]
	protected void OnRPCSetTimeScale( float timeScale )
	{
		// Time.timeScale is global, so this slows or speeds the whole local game; a value of 0
		// halts scaled time.
		Time.timeScale = timeScale;
	}

    [RPC]
	protected void OnRPCSetLayer(int layer)
	{
        Logger.log(LOG_TYPE.PvPBattle, "receive setlayer: " + LayerMask.LayerToName(layer));
        // The layer number is applied exactly as received. LayerToName is used only for the log
        // text.
        _obj.thisObject.layer = layer;
	}

	/// <summary>
	/// 拿到 PvP 最終的排名積分計算結果
	/// 在 server 端利用與 client 端相同的計算公式重新計算最終的排名積分
	/// 
	/// 注意：【現在開始計算前，PvP 結果訊息已經送到兩端，或設定為忽略該 PvP 結果訊息；故如果接到 OnRPCPlayerDead 指令的人，不一定會收到此指令】
	/// 因為 server 端與 client 端收到 OnRPCPlayerDead 的時間不一定相同
	/// 
	/// </summary>
	/// <param name="totalScore">Total score.</param>
	/// <param name="rank">Rank.</param>
	[RPC]
	protected void OnRPCGetFinalScore( int totalScore, string rank )
	{
		if( ConsoleManager.Instance.IsActive == true )
			ConsoleManager.Instance.OutputToConsole( "OnRPCGetFinalScore " + totalScore, EW_OUTPUT_TYPE.NETWORK );
		
		_player.SetScoresAndRank( totalScore, rank );
	}

	/// <summary>
	/// 設定崗哨特效目前是否有效特效，這是由玩家的ID參數來呼叫崗哨特效
	/// 在RPC中呼叫不能傳遞物件參考以及custom routine，會喪失功能
	/// </summary>
	/// <param name="isEnabled"></param>
	[RPC]
	private void OnRPCGangnumEnabled(bool isEnabled) {
		_player.OnGangnumEnabled(isEnabled);
	}

	[RPC]
	private void OnRPCAddDot(int dotType, float p1, float p2)
	{			
		// This is the only handler that tests _player. A Unity object converts to false when it is
		// null or destroyed, so non-player views ignore the DoT.
		if (_player) {
			_player.AddDot((EW_HIT_DOT_TYPE_SET)dotType,p1,p2);
		}
	}
	
	[RPC]
	private void OnRPCAutoRevive()
	{			
		_player.OnHandleAutoRevive();
	}
	
	[RPC]
	private void OnRPCShowShield(bool isShow)
	{			
		// The third-person role camera is turned off only when the shield is shown; hiding the
		// shield leaves the camera setting unchanged.
		if(isShow) {
			CameraController.Inst().Is3rdRoleCameraEnabled = false;
		}
		((EnemyBossDragon)_controller).OnShowShield(isShow);
	}
	
	[RPC]
	private void OnRPCSetNextBossState(int state)
	{			
		// The 'if (dragon)' check filters only a null or destroyed controller; a controller that
		// is not an EnemyBossDragon already fails at the cast.
		EnemyBossDragon dragon = (EnemyBossDragon)_controller;
		if( dragon ) {
			dragon.BossState = (EW_ENEMY_STATE_STAGE)state;
			// STAGE_2 and STAGE_5 make the boss invulnerable and raise the crystal wall. FLY_1 and
			// FLY_2 make it invulnerable and lower the wall. Any other stage clears IN_GOD_2 and
			// leaves the wall as it was.
			if( dragon.BossState.Equals(EW_ENEMY_STATE_STAGE.STAGE_2) || dragon.BossState.Equals(EW_ENEMY_STATE_STAGE.STAGE_5) )
			{
				dragon.SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD_2);
				if( CombatController.Instance._crystalWallGroupCollide != null )
					CombatController.Instance._crystalWallGroupCollide.SetActive(true);
			}
			else if( dragon.BossState.Equals(EW_ENEMY_STATE_STAGE.FLY_1) || dragon.BossState.Equals(EW_ENEMY_STATE_STAGE.FLY_2) )
			{
				dragon.SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD_2);
				if( CombatController.Instance._crystalWallGroupCollide != null )
					CombatController.Instance._crystalWallGroupCollide.SetActive(false);
			}else{
				dragon.ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD_2);
			}
		}
	}
	
	[RPC]
	private void OnRPCSetBossIsGod(bool isGod)
	{
		if( isGod )
			_controller.SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD_2);
		else
			_controller.ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD_2);
	}
	
	//Test Delay Time用
	[RPC]
	public void OnRPCTestDelay( PhotonMessageInfo info )
	{
		// The delay is the local network clock minus the send timestamp. A local time of 12.30
		// with a stamp of 12.25 stores 0.05 seconds.
		NetworkManager.Instance.DelayTimeRPC = PhotonNetwork.time - info.timestamp;
	}

	[RPC]
	public void OnRPCTestDelayUnity( NetworkMessageInfo info )
	{
		// Same measurement as the Photon probe, using Unity's Network.time and the
		// NetworkMessageInfo timestamp.
		NetworkManager.Instance.DelayTimeRPC = Network.time - info.timestamp;
	}
}
