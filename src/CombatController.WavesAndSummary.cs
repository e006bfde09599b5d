/*
 * Runs the combat flow from wave spawning to the end-of-level screens. SpawnOneWaveEnemyTrunk and
 * SpawnOneWaveEnemyBranch roll a wave's trigger chance, sort the trigger's child spawn points by
 * name and start one delayed SpawnOneEnemy coroutine per enemy; each coroutine adds its enemy to
 * _enemys. onReceiveEnemyKilled and ReceiveEnemyDead then keep _killButNotDieCount and
 * _curWaveEnemyCount in step, remove the enemy and run the wave-clear checks. The victory and fail
 * popups use ButtonConfig entries whose _method strings name methods of this controller, so
 * renaming one of those methods means changing the matching strings. Each exit method sets
 * GameManager destination flags before switching to State.HOME.
 */
using UnityEngine;
using System.Collections;

public partial class CombatController : MonoBehaviour {

	/// <summary>
	/// ContextMenu lets the Unity editor run this from the component's menu. It shows the sell
	/// result: a fresh 0.7-scale icon and "x" plus TotalPrice, so a TotalPrice of 150 shows "x150".
	/// </summary>
	[ContextMenu("ShowPopupSell")]
	public void ShowPopuoSell(){
		// A new icon instance is made on every call and handed to the popup.
		GameObject scIcon = Instantiate(_scIconPrefab) as GameObject;
		scIcon.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
		ButtonConfig button = new ButtonConfig();
		button._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
		button._method = "DoClosePopup";
		button.script = this;
		
        string title = LanguageTextManager.GetString("IDS_INVENTORY_FULL");
        PopupManager.Instance.ShowDeconstructPopup(title, "x" + GameManager.Instance.PlayerProfile.TotalPrice, string.Empty, scIcon, button, null);
    }
    
	/// <summary>
	/// Shows the disassemble result, with ElementCount formatted like the sell amount. ContextMenu
	/// also makes it callable from the editor.
	/// </summary>
	[ContextMenu("ShowPopupDisassemble")]
	public void ShowPopupDisassemble(){
		GameObject element = Instantiate(_elementPrefab) as GameObject;
		ButtonConfig button = new ButtonConfig();
		button._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
		button._method = "DoClosePopup";
		button.script = this;
		
        string title = LanguageTextManager.GetString("IDS_YOU_GET");
        PopupManager.Instance.ShowDeconstructPopup(title, "x" + GameManager.Instance.PlayerProfile.ElementCount, string.Empty, element, button, null);
    }
	
	/// <summary>
	/// Closes the current popup, then sells the temporary inventory. The result popup only appears
	/// when the sale earned more than zero. In that case the summary screen's NewTitle flag is
	/// cleared if a summary controller exists.
	/// </summary>
	private void DoSell(){
		PopupManager.Instance.Close();
		
        GameManager.Instance.PlayerProfile.TempInventoryDoSell();

        if(GameManager.Instance.PlayerProfile.TotalPrice > 0){
            ShowPopuoSell();
            if (SummaryUIController.Instance != null)
            {
                SummaryUIController.Instance.NewTitle = false;
            }
        }
	}
	
	/// <summary>
	/// Same pattern as DoSell, but it disassembles and shows the result only when at least one
	/// element was produced.
	/// </summary>
	private void DoDisassemble(){
		PopupManager.Instance.Close();
		
        GameManager.Instance.PlayerProfile.TempInventoryDoDisassemble();

		if(GameManager.Instance.PlayerProfile.ElementCount > 0){
			ShowPopupDisassemble();
		}
    }

    /// <summary>
    /// Moves camera focus to the next player and wraps around. With 3 participants, an index of 2
    /// becomes (2+1)%3 = 0. The count comes from the VALMELOR participants or from Photon's player
    /// list, depending on which network layer is active.
    /// </summary>
    public void ChangeCameraFollow()
    {
		if(VALMELORNetworkManager.UsingVALMELOR)
		{
			Instance.CameraFocusPlayerIdx = (Instance.CameraFocusPlayerIdx+1) % Zenmetor.Plugins.ASocial.PlayGameServices.Participants.Count;
			Instance.FollowCameraToPlayerByNID(Instance.CameraFocusPlayerIdx);
		}
		else
		{
	        Instance.CameraFocusPlayerIdx = (Instance.CameraFocusPlayerIdx + 1) % PhotonNetwork.playerList.Length;
	        Instance.FollowCameraToPlayerByNID(Instance.CameraFocusPlayerIdx);
		}
    }

	/// <summary>
	/// doorId indexes _doors. In multiplayer, the player list is reset before the door's feature
	/// camera runs.
	/// </summary>
	public void DoorOpen(int doorId) {
        Logger.log(LOG_TYPE.Normal, "DoorOpen()");

		if(VALMELORNetworkManager.UsingVALMELOR)
		{
			if (VALMELORNetworkManager.Instance.IsMultiplayerMode)
				ResetPlayerList();

			FeatureCamera featureCamera = _doors[doorId].GetComponent<FeatureCamera>();
			MechanismSimple mechanism = _doors[doorId].GetComponent<MechanismSimple>();
			// The door must carry both FeatureCamera and MechanismSimple. The camera plays for
			// mechanism.cameraInterval and then names "OnDoorActive" as the callback on the door
			// object.
			CameraController.Inst().SetFeatureCamera(featureCamera, mechanism.cameraInterval, _doors[doorId], "OnDoorActive");
		}
		else
		{
			// This branch matches the VALMELOR one and differs only in which manager reports
			// multiplayer.
			if (NetworkManager.Instance.IsMultiplayerEnabled)
				ResetPlayerList();
			
			FeatureCamera featureCamera = _doors[doorId].GetComponent<FeatureCamera>();
			MechanismSimple mechanism = _doors[doorId].GetComponent<MechanismSimple>();
			CameraController.Inst().SetFeatureCamera(featureCamera, mechanism.cameraInterval, _doors[doorId], "OnDoorActive");
		}
    }

    /// <summary>
    /// The parameter named transform hides the component's own transform, so the arrow points at
    /// the passed target. PlayerTransform is the player's transform. The arrow object comes from
    /// the pool rather than being instantiated.
    /// </summary>
    public void SetDoorArrow(Transform transform) {
        GameObject arrow = GameObjectPool.Instance.Acquire(ArrowManager.Instance.Door, Vector3.zero, Quaternion.identity);
        _doorArrow = arrow.GetComponent<Arrow>();
        _doorArrow.Self = transform;
        _doorArrow.PlayerTransform = Player.transform;
        _doorArrow.IsDoor = true;
    }

    /// <summary>
    /// Unity's bool conversion on _doorArrow is false before any arrow was set. The reference is
    /// kept after Dismiss.
    /// </summary>
    public void RemoveDoorArrow() {
        if (_doorArrow) {
            _doorArrow.Dismiss();
        }
    }

    /// <summary>
    /// Every 2 seconds, sends the current value of Timers[type] to the other players. It then
    /// starts a new copy of itself and waits on it, so the chain repeats until the timer reaches
    /// zero.
    /// </summary>
    private IEnumerator SyncTimeLimited(int type, float timer) {
		yield return new WaitForSeconds(2);

        // When the timer has run out, this level ends with yield break. Each outer level that was
        // waiting on it then also finishes.
        if (Instance.Timers[type] <= 0) {
            StopCoroutine("SyncTimeLimited");
            yield break;
        }
		if(VALMELORNetworkManager.UsingVALMELOR)
		{
			// The packet carries the sender's participant ID, this object's name, the class full
			// name and the handler name "OnRPCSyncTimeLimited". The arguments are the timer type
			// and its current value.
			Zenmetor.Plugins.ASocial.Packet packet = Zenmetor.Plugins.ASocial.Packet.BuildPacketToWrite(Zenmetor.Plugins.ASocial.PlayGameServices.ParticipantID, name, this.GetType().FullName, "OnRPCSyncTimeLimited", new object[] {type,Instance.Timers[type]});
			packet.SendPacket(false);
			yield return StartCoroutine(SyncTimeLimited(type, timer));
		}
		else
		{
			// OthersBuffered means the RPC goes to the other players and is buffered by Photon, so
			// players who join later also receive it.
			PhotonView.RPC("OnRPCSyncTimeLimited", PhotonTargets.OthersBuffered, new object[] { type,Instance.Timers[type] });
			yield return StartCoroutine(SyncTimeLimited(type, timer));
		}
    }

	/// <summary>
	/// Sends the boss-rush timer's current time, shown flag and started flag to other players. It
	/// does nothing outside multiplayer mode.
	/// </summary>
	public void SyncBossRushTime() {
		if(VALMELORNetworkManager.UsingVALMELOR)
		{
			if (VALMELORNetworkManager.Instance.IsMultiplayerMode)
			{	
				Zenmetor.Plugins.ASocial.Packet packet = Zenmetor.Plugins.ASocial.Packet.BuildPacketToWrite(Zenmetor.Plugins.ASocial.PlayGameServices.ParticipantID,name, this.GetType().FullName, "OnRPCSyncBossRushTime", new object[] {BossRushTimerController.Instance.getCurrentTime(),BossRushTimerController.Instance.isShow(),BossRushTimerController.Instance.isStart()});
				packet.SendPacket(false);
			}
		}
		else
		{
			if (NetworkManager.Instance.IsMultiplayerEnabled)
			{								
				PhotonView.RPC("OnRPCSyncBossRushTime", PhotonTargets.OthersBuffered, new object[] { BossRushTimerController.Instance.getCurrentTime(),BossRushTimerController.Instance.isShow(),BossRushTimerController.Instance.isStart()});
			}
		}
	}

    /// <summary>
    /// Trunk waves look up their trigger in _triggers.
    /// </summary>
    private int SpawnOneWaveEnemyTrunk(Wave wave) {
        return SpawnOneWaveEnemy(wave, false);
    }

    /// <summary>
    /// Branch waves look up their trigger in _branchTriggers with the same TriggerID.
    /// </summary>
    private int SpawnOneWaveEnemyBranch(Wave wave) {
        return SpawnOneWaveEnemy(wave, true);
    }

    /// <summary>
    /// Returns the number of non-boss enemies that were scheduled, because they arrive later
    /// through coroutines. It returns 0 on a missed roll or a null trigger. It returns 1 as soon as
    /// a crystal is placed while _spawnOneCrystalFlag is set.
    /// </summary>
    private int SpawnOneWaveEnemy(Wave wave, bool isBranch) {
        // A miss on the wave's trigger-rate roll skips the whole wave.
        bool isHit = RollUtility.IsHit(wave._triggerRatePercent);

        if (isHit == false) {
            return 0;
        }

        GameObject trigger = null;
        if (isBranch == false) {
            trigger = _triggers[wave.TriggerID];
        }
        else {
            trigger = _branchTriggers[wave.TriggerID];
        }

        if (trigger == null) {
            Logger.logError(LOG_TYPE.CombatController, "SpawnOneWaveEnemy(Branch = " + isBranch + "):" + wave.TriggerID + " is null");
            return 0;
        }

        // These shared lists are reused on every call. Clearing them first makes them hold only
        // this trigger's points.
        spawnPoints_Normal.Clear();
        spawnPoints_Boss.Clear();
        spawnPoints_Special.Clear();

        // Each child's GameObject name decides its bucket. Children with any other name are
        // ignored.
        int spawnPointCount = trigger.transform.childCount;
        for (int i = 0; i < spawnPointCount; i++) {
            GameObject spawnPoint = trigger.transform.GetChild(i).gameObject;
            string spawnPointType = spawnPoint.name;

            if (spawnPointType.Equals(ENEMY_TYPE_NORMAL)) {
                spawnPoints_Normal.Add(spawnPoint);
            }
            else if (spawnPointType.Equals(ENEMY_TYPE_BOSS)) {
                spawnPoints_Boss.Add(spawnPoint);
            }
            else if (spawnPointType.Equals(ENEMY_TYPE_SPECIAL)) {
                spawnPoints_Special.Add(spawnPoint);
            }
        }

        // Each type starts at a random point and then rotates through the rest. With 4 normal
        // points, the start index is 0 to 3. Empty buckets are never read, because of the Count
        // checks below.
        int spawnPosIndex_Normal = Random.Range(0, spawnPoints_Normal.Count);
        int spawnPosIndex_Boss = Random.Range(0, spawnPoints_Boss.Count);
        int spawnPosIndex_Special = Random.Range(0, spawnPoints_Special.Count);

        int totalSpawnedNonBossEnemyCount = 0;

        for (int i = 0; i < wave._enemySpawnDataList.Length; i++) {
            EnemySpawnData enemySpawnData = wave._enemySpawnDataList[i];

            for (int j = 0; j < enemySpawnData._enemyAmount; j++) {
                Vector3 spawnPos = Vector3.zero;
                Quaternion spawnRotation = Quaternion.identity;
                bool bSpawned = false;

                // Normal enemies and crystals share the normal spawn points.
                if (enemySpawnData._enemyType.Equals(ENEMY_TYPE_NORMAL) ||
                    enemySpawnData._enemyType.Equals(ENEMY_TYPE_CRYSTAL)) {
                    if (0 < spawnPoints_Normal.Count) {
                        // [Spawn one crystal] The next crystal spawn will use the same spawn point as previous spawned crystal.
                        if (enemySpawnData._enemyType.Equals(ENEMY_TYPE_CRYSTAL) && _spawnOneCrystalFlag) {
                            // The stored index is the one GetEnemySpawnPosition advanced to. With
                            // 3 points and _nextCrystalPos 1, the crystal is placed at point 1 and
                            // _nextCrystalPos becomes 2.
                            spawnPosIndex_Normal = _nextCrystalPos;
                        }

                        spawnPos = GetEnemySpawnPosition(spawnPoints_Normal, ref spawnPosIndex_Normal, ref spawnRotation);
                        bSpawned = true;
                        if (enemySpawnData._enemyType.Equals(ENEMY_TYPE_CRYSTAL)) {
                            _nextCrystalPos = spawnPosIndex_Normal;
                        }
                    }
                }
                else if (enemySpawnData._enemyType.Equals(ENEMY_TYPE_SPECIAL)) {
                    if (0 < spawnPoints_Special.Count) {
                        spawnPos = GetEnemySpawnPosition(spawnPoints_Special, ref spawnPosIndex_Special, ref spawnRotation);
                        bSpawned = true;
                    }
                }
                else if (enemySpawnData._enemyType.Equals(ENEMY_TYPE_BOSS)) {
                    if (0 < spawnPoints_Boss.Count) {
                        spawnPos = GetEnemySpawnPosition(spawnPoints_Boss, ref spawnPosIndex_Boss, ref spawnRotation);
                        bSpawned = true;
                    }
                }

                // Skips the enemy when its type has no spawn points or is not one of the known
                // types. A skipped enemy is not counted.
                if (bSpawned == false) {
                    continue;
                }

                // An integer from 0 to 299 is divided by 100, so 157 gives a delay of 1.57
                // seconds. The very first enemy of the wave spawns without a delay.
                float delayTime = Random.Range(0, 300) / 100.0f; // [0, 3)
                if (i == 0 && j == 0) {
                    delayTime = 0;
                }

                // crystal spawn doesn't have delay
                if (enemySpawnData._enemyType.Equals(ENEMY_TYPE_CRYSTAL)) {
                    delayTime = 0;
                }

                // Only the coroutine starts here. The enemy joins _enemys when it actually spawns,
                // which may be later because of the delay or the device limit.
                StartCoroutine(SpawnOneEnemy(enemySpawnData._enemyId, spawnType: enemySpawnData._enemyType, 
                                spawnPos: spawnPos, spawnRotation: spawnRotation, delayTime: delayTime));

                // Bosses are left out of the count, matching ReceiveEnemyDead, which only lowers
                // _curWaveEnemyCount for non-boss enemies.
                if (enemySpawnData._enemyType.Equals(ENEMY_TYPE_BOSS) == false) {
                    totalSpawnedNonBossEnemyCount += 1;
                }

                // spawn only one crystal
                if (enemySpawnData._enemyType.Equals(ENEMY_TYPE_CRYSTAL) && 
                    _spawnOneCrystalFlag) {
                        // Returns 1 no matter how many enemies were already scheduled, and any
                        // remaining entries of the wave are dropped.
                        return 1;
                }
            }
        }

        return totalSpawnedNonBossEnemyCount;
    }

    /// <summary>
    /// Waits delayTime, then spawns once the enemy cap allows it. Multiplayer always applies the
    /// cap. Single player applies it only when LodLevel is at or below LowerDeviceLodLevel.
    /// </summary>
    private IEnumerator SpawnOneEnemy(string enemyId, string spawnType, Vector3 spawnPos, Quaternion spawnRotation, float delayTime) {
        
        yield return new WaitForSeconds(delayTime);

        bool useLowerDeviceLimit = false;

        if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay) {
            useLowerDeviceLimit = true;
        }
        else {
            if (GameManager.Instance.LodLevel <= GameManager.Instance.LateGameConst.LowerDeviceLodLevel) {
                useLowerDeviceLimit = true;
            }
        }

        // Polls every 0.5 seconds while the cap is reached. For example, with LowerDeviceMaxEnemy
        // 10 and 10 enemies alive, it waits until ReceiveEnemyDead removes one.
        while (true) {
            if (useLowerDeviceLimit == false ||
                (useLowerDeviceLimit == true && _enemys.Count < GameManager.Instance.LateGameConst.LowerDeviceMaxEnemy)) {

                GameObject enemy = GameManager.Instance.SpawnEnemy(enemyId, spawnPos, spawnRotation);

				if(IsArenaLevel())
				{
					// Arena enemies are scaled by multiplying their current local scale.
					enemy.transform.localScale *= EnemyCommonScaleFactor;
				}

                Logger.log(LOG_TYPE.NetworkDebug, "spawn one enemy !!! pos = " + spawnPos);
                ActionController controller = enemy.GetComponent<ActionController>();
                // The spawn type stored here is what ReceiveEnemyDead checks to decide whether a
                // death counts toward the wave.
                controller._type = spawnType;
                _enemys.Add(controller);
                
                yield break;
            }
            else {
                yield return new WaitForSeconds(0.5f);
            }
        }
    }

    /// <summary>
    /// Acts only when the wave count reaches zero in an endless level, the current trigger is
    /// finished and the level is not an arena. It then sets a 3-second wait and shows the cleared
    /// message with a 1-based wave number, so TriggerID 0 shows "1".
    /// </summary>
    public void CheckWaveCleared() {
        if (_curWaveEnemyCount == 0 && GameManager.Instance != null) {
            if (GameManager.Instance.IsEndlessLevel()) {
                if(EndlessCurrentTriggerFinish()) {
                    if(!IsArenaLevel())
                    {
                        _nextWaveWaitingTime = 3;
                        MessageController.Instance.ShowMessageNoName(_nextWaveWaitingTime, true, "IDS_WAVE_CLEARED", (_curWave.TriggerID + 1).ToString());                        
                    }
                }
            }
        }
    }

	/// <summary>
	/// Counts enemies that have been killed but not yet processed by ReceiveEnemyDead. In an arena
	/// with 5 enemies in the wave, the fifth kill gives 5-5 = 0 and hides the boss-rush timer.
	/// </summary>
	public void onReceiveEnemyKilled(){
		_killButNotDieCount++;

		if (IsArenaLevel() && _curWaveEnemyCount - _killButNotDieCount <= 0)
		{
			BossRushTimerController.Instance.hide();				
		}        
	}

    public void ReceiveEnemyDead(GameObject enemy) {
        if (TutorialManager.Instance != null) {
            TutorialManager.Instance.OnKillEnemy();
        }
        // Balances the increment in onReceiveEnemyKilled now that the death is being processed.
        _killButNotDieCount--;

        ActionController actionScript = enemy.GetComponent<ActionController>();
        // Removing the enemy frees a slot for any SpawnOneEnemy coroutine waiting on the enemy
        // cap.
        _enemys.Remove(actionScript);

        if (actionScript._type.Equals(ENEMY_TYPE_BOSS) == false) {
            _curWaveEnemyCount -= 1;

            // Dragon levels use the crystal and dragon wave checks instead of CheckWaveCleared.
            if (IsDragonLevel()) {
                CheckSpawnOneCrystal();
                DragonWaveClear();
            }
            else {
                CheckWaveCleared();
            }
        }
        
        if ((GameObjectPool.Instance != null)) {
            // The enemy definition decides whether the released object stays cached in the pool.
            Enemy enemyData = EnemyManager.GetEnemyWithId(actionScript._id);
            GameObjectPool.Instance.Release(enemy, enemyData.IsNeedCache);
        }

        // Clears the cache only when the level's data asks for it, the wave has no enemies left
        // and the device level is below 2.
        if (GameManager.Instance.CurrlevelCacheEnemyData != null) {
            if (GameManager.Instance.CurrlevelCacheEnemyData._clearResource) {
                if (_curWaveEnemyCount == 0) {
                    if (GameManager.Instance.GetDeviceLevel() < 2) {
                        ClearCache();
                    }
                }
            }
        }

        if (GameManager.Instance != null) {
            // Records the kill by enemy class. Ids containing "Boss_d4_dragon" are also marked as
            // dragon-boss kills.
            GameManager.Instance.PlayerProfile.AddKill(GameManager.Instance.EnemyDataManager[actionScript._id]._class);
            if(actionScript._id.Contains("Boss_d4_dragon")) {
                GameManager.Instance.PlayerProfile.MarkDragonBossKilled(actionScript._id);
            }
        }
    }
    
    /// <summary>
    /// Picks spawn points round-robin. An out-of-range index is reset to 0, the point's position is
    /// dropped to the ground, and the index moves forward with wraparound. With 3 points and index
    /// 2, it uses point 2 and leaves the index at 0.
    /// </summary>
    private Vector3 GetEnemySpawnPosition(ArrayList spawnPoints, ref int nextIndex, ref Quaternion spawnRotation) {
        int spawnPointsCount = spawnPoints.Count;
        if (nextIndex < 0 || nextIndex >= spawnPointsCount) {
            nextIndex = 0;
        }

        GameObject spawnPoint = (GameObject)spawnPoints[nextIndex];
        Vector3 spawnPos = spawnPoint.transform.position;

		SpawnPointInfo spawnInfo = spawnPoint.GetComponent<SpawnPointInfo>();
		// Without a SpawnPointInfo, the caller's rotation is kept, which is identity from
		// SpawnOneWaveEnemy. With one, the enemy faces _spawnFaceToAngle degrees around the up
		// axis.
		if(spawnInfo)
		{
			spawnRotation = Quaternion.AngleAxis(spawnInfo._spawnFaceToAngle, Vector3.up);
		}
        
		// FALLDOWN TO GROUND
        CollisionTile._currentTile.FallDownToGround(ref spawnPos);

        nextIndex += 1;
        if (nextIndex >= spawnPointsCount) {
            nextIndex = 0;
        }

        return spawnPos;
    }

    /// <summary>
    /// In the tutorial level, an empty temporary inventory first receives the item
    /// "AD_warrior_axe1". The summary then shows Inventory, Skill and Next buttons.
    /// </summary>
    public void ShowVictory() {
        if (TutorialManager.Instance.IsTutorialLevel && GameManager.Instance.PlayerProfile.TempInventory.Inventory.Count == 0) {
            ItemData gift = GameManager.Instance.ItemDatabase["AD_warrior_axe1"];
            LootObject.OnCollectWeapon(gift, null);
        }

        if (null != SummaryUIController.Instance) {
            ButtonConfig buttonInventory = new ButtonConfig();
            buttonInventory._text = LanguageTextManager.GetString("IDS_BUTTON_INVENTORY");
            buttonInventory.script = this;
            buttonInventory._method = "SummaryGoToInventory";

            ButtonConfig buttonSkill = new ButtonConfig();
            buttonSkill._text = LanguageTextManager.GetString("IDS_SKILL");
            buttonSkill.script = this;
            buttonSkill._method = "SummaryGoToSkill";

            ButtonConfig buttonNext = new ButtonConfig();
            buttonNext._text = LanguageTextManager.GetString("IDS_BUTTON_NEXT");
            buttonNext.script = this;
            buttonNext._method = "GoToNext";

            // do we have item to sell?
            bool haveWorthSellItem = false;
            // The sell flag is set only when the inventory can accept items and the temporary
            // inventory holds at least one weapon or armor.
            if (GameManager.Instance.PlayerProfile.CanAddToInventory() && GameManager.Instance.PlayerProfile.TempInventory.GetWeaponAndArmorCount() > 0) {
                haveWorthSellItem = true;
            }

            SummaryUIController.Instance.ShowVictory(buttonInventory, buttonSkill, buttonNext, haveWorthSellItem);
        }        
    }

	/// <summary>
	/// Plays the button sound, then does the same exit as GoToSkill.
	/// </summary>
	public void SummaryGoToSkill()
	{
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		GoToSkill();
	}

	/// <summary>
	/// Plays the button sound, then does the same exit as BackInventory.
	/// </summary>
	public void SummaryGoToInventory()
	{
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		BackInventory();
	}

    /// <summary>
    /// Tutorial failure tip. Its OK button leads to BackToStore.
    /// </summary>
    public void ShowTipGotoShop() {
        string content = LanguageTextManager.GetString("IDS_TUTORIAL_FAILURE_SHOP");
        PopupManager.Instance.ShowGeneralPopup(content, LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "BackToStore");
    }
    
    /// <summary>
    /// Tutorial failure tip. Its OK button leads to GoToSkill.
    /// </summary>
    public void ShowTipSkillUpgrade() {
        string content = LanguageTextManager.GetString("IDS_TUTORIAL_FAILURE_UPGRADE_SKILL");
        PopupManager.Instance.ShowGeneralPopup(content, LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "GoToSkill");
    }
    
    /// <summary>
    /// Tutorial failure tip. Its OK button leads to BackInventory.
    /// </summary>
    public void ShowTipWeaponUpgrade() {
        string content = LanguageTextManager.GetString("IDS_TUTORIAL_FAILURE_UPGRADE_WEAPON");
		PopupManager.Instance.ShowGeneralPopup(content, LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "BackInventory");
    }

    /// <summary>
    /// Does nothing without a PopupManager. In multiplayer with GC_INVITE_PHOTON_MODE, it returns
    /// before setting isMultiFailed and the store recommendation. OK then leads to the GC lobby
    /// when connected, or home otherwise.
    /// </summary>
    public void ShowFail() {
		if (PopupManager.Instance) {
            string content = LanguageTextManager.GetString("IDS_TITLE_FAILED");
			if(GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay) {
                content = LanguageTextManager.GetString("IDS_MULTI_FAILED");
				if(NetworkManager.Instance._multiConnMode == NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE) {
					if(GameCenterMultiplayerManager.IsConnneted) {
                        PopupManager.Instance.ShowGeneralPopup(content, LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "BackToGCLobby");
					}
					else {
                        PopupManager.Instance.ShowGeneralPopup(content, LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "BackHome");
					}
                    return;
                }
			}

			// Every other failure sets these flags and sends the player to the store.
			isMultiFailed = true;
			GameManager.Instance.NeedTryShowFailRecommendInStore = true;
				
			PopupManager.Instance.ShowGeneralPopup(content, LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "BackToStore");
		}
	}

    /// <summary>
    /// Moves every temporary item into the inventory when all of them fit. Otherwise it sells
    /// through DoSell, which may show the sell popup.
    /// </summary>
    public void AlertAddItemToInventory() {
        if (GameManager.Instance.PlayerProfile.TemInventoryCanAllAddToInventory()) {
            GameManager.Instance.PlayerProfile.TempInventoryAddToInventory();
        }
        else {
            DoSell();
        }
    }

	/// <summary>
	/// Leaves the tutorial UI at step "show_summary_10" if it is active, then returns home with
	/// GoToInventory set and GoToStore cleared.
	/// </summary>
	public void BackInventory() {
		if (TutorialManager.Instance.IsTutorialUI) {
			TutorialManager.Instance.ExitTutorialUI("show_summary_10");
		}

		if (PopupManager.Instance) {
			PopupManager.Instance.Close();

			GameManager.Instance.GoToInventory = true;
			GameManager.Instance.GoToStore = false;

            GameManager.Instance.GotoState(GameManager.State.HOME);
            // The network disconnect happens only when a popup manager exists. The VALMELOR reset,
            // crash clear and save below always run.
            NetworkManager.Instance.Disconnect();
        }

		if(VALMELORNetworkManager.UsingVALMELOR && VALMELORNetworkManager.Instance)
			VALMELORNetworkManager.Instance.Reset();

        ClearCrashHc();
        GameManager.Instance.Save();
    }
	
	/// <summary>
	/// Unlike BackInventory, this does not close a popup or check for a PopupManager before
	/// switching state and disconnecting.
	/// </summary>
	public void GoToSkill() {
		GameManager.Instance.GoToSkill = true;
		
		GameManager.Instance.GotoState(GameManager.State.HOME);
        NetworkManager.Instance.Disconnect();
		
		if(VALMELORNetworkManager.UsingVALMELOR && VALMELORNetworkManager.Instance)
			VALMELORNetworkManager.Instance.Reset();

        ClearCrashHc();
        GameManager.Instance.Save();
	}

    /// <summary>
    /// Unlike BackInventory, this neither closes a popup nor calls NetworkManager.Disconnect.
    /// </summary>
    public void BackToPvpLobby() {
        GameManager.Instance.GoToPvpLobby = true;
        GameManager.Instance.GotoState(GameManager.State.HOME);

		// No UsingVALMELOR or null check here, so a missing VALMELOR manager instance makes this throw.
		VALMELORNetworkManager.Instance.Reset();

        ClearCrashHc();
        GameManager.Instance.Save();
    }

    /// <summary>
    /// Same steps as BackToPvpLobby, with the practice-lobby flag instead.
    /// </summary>
    public void BackToPracticeLobby()
    {
        GameManager.Instance.GoToPracticeLobby = true;
        GameManager.Instance.GotoState(GameManager.State.HOME);

		VALMELORNetworkManager.Instance.Reset();

        ClearCrashHc();
        GameManager.Instance.Save();
    }
	
	/// <summary>
	/// Along with the usual exit steps, it clears the enemy cache and drops the current pad
	/// controller. GoToInventory and GoToStore are both cleared, so home opens with neither screen.
	/// </summary>
	public void BackHome()
	{
		if (PopupManager.Instance) {
			PopupManager.Instance.Close();
			
			GameManager.Instance.GoToInventory = false;
			GameManager.Instance.GoToStore = false;
			
			GameManager.Instance.GotoState(GameManager.State.HOME);
			NetworkManager.Instance.Disconnect();
		}

        ClearCache();

		if(VALMELORNetworkManager.UsingVALMELOR && VALMELORNetworkManager.Instance)
			VALMELORNetworkManager.Instance.Reset();

        ClearCrashHc();
        GameManager.Instance.Save();

        IGMPadCtrlManager.Instance.CurPadCtrl = null;
	}

	/// <summary>
	/// Clears the inventory and store flags and sets GoToGCLobby before the usual disconnect, reset
	/// and save.
	/// </summary>
	public void BackToGCLobby()
	{
		if (PopupManager.Instance) {
			PopupManager.Instance.Close();
			
			GameManager.Instance.GoToInventory = false;
			GameManager.Instance.GoToStore = false;
			GameManager.Instance.GoToGCLobby = true;
			
			GameManager.Instance.GotoState(GameManager.State.HOME);
			NetworkManager.Instance.Disconnect();
		}

		if(VALMELORNetworkManager.UsingVALMELOR && VALMELORNetworkManager.Instance)
			VALMELORNetworkManager.Instance.Reset();

        ClearCrashHc();
        GameManager.Instance.Save();
    }
	
	/// <summary>
	/// Sets GoToStore and clears GoToInventory, then exits like the other Back methods.
	/// </summary>
	public void BackToStore()
	{
		if (PopupManager.Instance) {
			PopupManager.Instance.Close();
			
			GameManager.Instance.GoToInventory = false;
			GameManager.Instance.GoToStore = true;
			
			GameManager.Instance.GotoState(GameManager.State.HOME);
			NetworkManager.Instance.Disconnect();
		}
		
		if(VALMELORNetworkManager.UsingVALMELOR && VALMELORNetworkManager.Instance)
			VALMELORNetworkManager.Instance.Reset();

        ClearCrashHc();
        GameManager.Instance.Save();
    }
    
    /// <summary>
    /// The Goto methods each set one destination flag and switch to HOME. They do not disconnect,
    /// reset or save.
    /// </summary>
    public void GotoSelectTower() {
        PopupManager.Instance.Close();
        GameManager.Instance.GotoTowerSelect = true;
        GameManager.Instance.GotoState(GameManager.State.HOME);
    }
    
    public void GotoSelectLevel() {
        PopupManager.Instance.Close();
        GameManager.Instance.GoToLevelSelect = true;
        GameManager.Instance.GotoState(GameManager.State.HOME);
    }
    
    public void GotoSkillUpgrade() {
        PopupManager.Instance.Close();
        GameManager.Instance.GoToSkill = true;
        GameManager.Instance.GotoState(GameManager.State.HOME);
    }
    
    public void GotoShop() {
        PopupManager.Instance.Close();
        GameManager.Instance.GoToStore = true;
        GameManager.Instance.GotoState(GameManager.State.HOME);
    }
    
    /// <summary>
    /// Scans the whole table and keeps the last match. It returns an empty string when no tower
    /// matches.
    /// </summary>
    public string GetTowerName(string towerId) {
        string towerName = string.Empty;
        foreach (TowerData towerData in GameManager.Instance._towerDataBase._dataTable) {
            if (towerData._towerId == towerId) {
                towerName = LanguageTextManager.GetString(towerData._towerName);
            }
        }

        return towerName;
    }

    /// <summary>
    /// The Back button depends on _fromButton. With none of the three values, buttonBack keeps its
    /// default field values. The tower "dungeon_01" gets its own message instead of the formatted
    /// unlock text.
    /// </summary>
    public void ShowNewTower() {
        PopupManager.Instance.Close();
        ButtonConfig buttonGO = new ButtonConfig();
        buttonGO._text = LanguageTextManager.GetString("IDS_BUTTON_LET_US_GO");
        buttonGO.script = this;
        buttonGO._method = "GotoSelectTower";

        ButtonConfig buttonBack = new ButtonConfig();
        if (_fromButton == FROM_NEXT) {
            buttonBack._text = LanguageTextManager.GetString("IDS_BUTTON_BACK");
            buttonBack.script = this;
            buttonBack._method = "GotoSelectLevel";
        }
        else if (_fromButton == FROM_SKILL) {
            buttonBack._text = LanguageTextManager.GetString("IDS_SKILL");
            buttonBack.script = this;
            buttonBack._method = "GotoSkillUpgrade";
        }
		else if (_fromButton == FROM_INVENTORY) {
            buttonBack._text = LanguageTextManager.GetString("IDS_BUTTON_INVENTORY");
            buttonBack.script = this;
            buttonBack._method = "BackInventory";
		}

        string content = string.Empty;
        if (GameManager.Instance.PlayerProfile._tutotialNewTower == "dungeon_01") {
            content = LanguageTextManager.GetString("IDS_TUTORIAL_SPIDER_LAIR_UNLOCK");
        }
        else {
            string towerName = GetTowerName(GameManager.Instance.PlayerProfile._tutotialNewTower);
            content = string.Format(LanguageTextManager.GetString("IDS_TUTORIAL_SUCCESS_TOWER_UNLOCK"), towerName);
        }
        PopupManager.Instance.ShowPopup(string.Empty, content, string.Empty, string.Empty, null, buttonGO, null, buttonBack, null);
    }
    
    /// <summary>
    /// FROM_NEXT shows only a Back button, in a different slot, because Back and GO would both lead
    /// to GotoSelectLevel. With none of the three values, the popup is closed and nothing new is
    /// shown.
    /// </summary>
    public void ShowNewLevel() {
        PopupManager.Instance.Close();

        ButtonConfig buttonGO = new ButtonConfig();
        buttonGO._text = LanguageTextManager.GetString("IDS_BUTTON_BACK");
        buttonGO.script = this;
        buttonGO._method = "GotoSelectLevel";

        string content = LanguageTextManager.GetString("IDS_TUTORIAL_BEAT_DUNGEON");
        
        ButtonConfig buttonBack = new ButtonConfig();
        if (_fromButton == FROM_NEXT) {
            buttonBack._text = LanguageTextManager.GetString("IDS_BUTTON_BACK");
            buttonBack.script = this;
            buttonBack._method = "GotoSelectLevel";
            PopupManager.Instance.ShowPopup(string.Empty, content, string.Empty, string.Empty, null, null, buttonBack, null, null);
        }
        else if (_fromButton == FROM_SKILL) {
            buttonBack._text = LanguageTextManager.GetString("IDS_SKILL");
            buttonBack.script = this;
            buttonBack._method = "GotoSkillUpgrade";
            PopupManager.Instance.ShowPopup(string.Empty, content, string.Empty, string.Empty, null, buttonGO, null, buttonBack, null);
        }
		else if (_fromButton == FROM_INVENTORY) {
            buttonBack._text = LanguageTextManager.GetString("IDS_BUTTON_INVENTORY");
            buttonBack.script = this;
            buttonBack._method = "BackInventory";
            PopupManager.Instance.ShowPopup(string.Empty, content, string.Empty, string.Empty, null, buttonGO, null, buttonBack, null);
		}
    }
    
    /// <summary>
    /// From the skill screen, only one button is shown, because GO and Back would both lead to
    /// GotoSkillUpgrade. With none of the three origins, no popup is shown.
    /// </summary>
    public void ShowNewSkill() {
        PopupManager.Instance.Close();

        ButtonConfig buttonGO = new ButtonConfig();
        buttonGO._text = LanguageTextManager.GetString("IDS_SKILL");
        buttonGO.script = this;
        buttonGO._method = "GotoSkillUpgrade";

        string skillName = LanguageTextManager.GetString(GameManager.Instance.PlayerProfile._tutorialNewSkill);
        string content = string.Format(LanguageTextManager.GetString("IDS_TUTORIAL_SUCCESS_SKILL_UNLOCK"), skillName);

        ButtonConfig buttonBack = new ButtonConfig();
        if (_fromButton == FROM_NEXT) {
            buttonBack._text = LanguageTextManager.GetString("IDS_BUTTON_BACK");
            buttonBack.script = this;
            buttonBack._method = "GotoSelectLevel";
            PopupManager.Instance.ShowPopup(string.Empty, content, string.Empty, string.Empty, null, buttonGO, null, buttonBack, null);
        }
        else if (_fromButton == FROM_SKILL) {
            buttonBack._text = LanguageTextManager.GetString("IDS_SKILL");
            buttonBack.script = this;
            buttonBack._method = "GotoSkillUpgrade";
            PopupManager.Instance.ShowPopup(string.Empty, content, string.Empty, string.Empty, null, null, buttonBack, null, null);
        }
		else if (_fromButton == FROM_INVENTORY) {
            buttonBack._text = LanguageTextManager.GetString("IDS_BUTTON_INVENTORY");
            buttonBack.script = this;
            buttonBack._method = "BackInventory";
            PopupManager.Instance.ShowPopup(string.Empty, content, string.Empty, string.Empty, null, buttonGO, null, buttonBack, null);
		}
    }
    
    /// <summary>
    /// Offers the shop button along with a Back button chosen by _fromButton.
    /// </summary>
    public void ShowLevelTip() {
        PopupManager.Instance.Close();

        ButtonConfig buttonGO = new ButtonConfig();
        buttonGO._text = LanguageTextManager.GetString("IDS_BUTTON_SHOP");
        buttonGO.script = this;
        buttonGO._method = "GotoShop";

        ButtonConfig buttonBack = new ButtonConfig();
        if (_fromButton == FROM_NEXT) {
            buttonBack._text = LanguageTextManager.GetString("IDS_BUTTON_BACK");
            buttonBack.script = this;
            buttonBack._method = "GotoSelectLevel";
        }
        else if (_fromButton == FROM_SKILL) {
            buttonBack._text = LanguageTextManager.GetString("IDS_SKILL");
            buttonBack.script = this;
            buttonBack._method = "GotoSkillUpgrade";
        }
		else if (_fromButton == FROM_INVENTORY) {
            buttonBack._text = LanguageTextManager.GetString("IDS_BUTTON_INVENTORY");
            buttonBack.script = this;
            buttonBack._method = "BackInventory";
		}

        string content = LanguageTextManager.GetString("IDS_TUTORIAL_SUCCESS_SHOP");
        PopupManager.Instance.ShowPopup(string.Empty, content, string.Empty, string.Empty, null, buttonGO, null, buttonBack, null);
    }

    /// <summary>
    /// Returns true when the selected stage is one of the tutorial shop levels and
    /// PlayerProfile.TutorialTip has no entry for that stage yet.
    /// </summary>
    public bool CheakCanShowLevelTip() {
        foreach (string shopLevel in TutorialManager.Instance._tutorialTip._tipInfo._shopLevels) {
            if (shopLevel == GameManager.Instance.SelectedStageId &&
                GameManager.Instance.PlayerProfile.TutorialTip.ContainsKey(GameManager.Instance.SelectedStageId) == false) {
                    return true;
                }
        }

        return false;        
    }
}
