/*
 * Controls how a level's enemies come in and how the level moves on: the door trigger that carries
 * players into the next map, pool warm-up for enemies, arrows, blood bars, name tags and network
 * components, the trigger-driven wave rule, and the separate flows for dragon and arena (boss
 * rush) levels. Update drives it each frame: it reads input, counts down timers, runs
 * RunSpawnEnemyRule on non-dragon levels, handles the boss rush time-up window, and on the judging
 * side opens the next door or finishes the mission once a map's last wave is cleared. Progress
 * lives in shared fields: _nextWaveId indexes the next wave to spawn, _curWaveEnemyCount
 * accumulates the enemies each spawn reports, and _isSpawnEnemyEnabled gates most spawning entry
 * points. Multiplayer paths branch between VALMELORNetworkManager and NetworkManager (Photon or
 * UNET); the server or owner decides and tells the others by packet or RPC.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;		// Lists are incorporated within this name space. 
using System.Linq;

public partial class CombatController : MonoBehaviour {

	/// <summary>
	/// Static trigger callback for a door between maps; me is the trigger collider and other the
	/// object passing it. Every map-entry call here uses triggerId + 1. In multiplayer, only the
	/// owner of the entering object broadcasts OnRPCPlayerEnterMap, and the local door-closing
	/// steps run only while the door mesh's collider is disabled.
	/// </summary>
	public static void CloseDoorTrigger( Collider me, Collider other, int triggerId, TRIGGER_STATE state )
	{
		IObjectEW obj = other.GetComponent<IObjectEW>();
		Logger.log (LOG_TYPE.Normal,"CloseDoorTrigger() me = " + me.name + " other = " + other.name + " tripperID " + triggerId + " state = " + state );
		if( VALMELORNetworkManager.UsingVALMELOR )
		{
			if( VALMELORNetworkManager.Instance.IsMultiplayerMode
				&& obj.IsNetworkSyncEnabled  )
			{
				int currentPlayerCounts = Instance.Players.Count;
				int allPlayerCounts = Zenmetor.Plugins.ASocial.PlayGameServices.Participants.Count;
				Logger.log(LOG_TYPE.Normal,"CloseDoorTrigger() currentPlayerCounts = " + currentPlayerCounts + " allPlayerCounts = " + allPlayerCounts);
				// Once the local Players list has as many entries as the session has players,
				// everyone has arrived, so the trigger is switched off. Otherwise it stays an
				// enabled trigger so later players can still pass.
				if( currentPlayerCounts == allPlayerCounts )
				{
					// Close trigger when get all player.
					me.isTrigger	= false;
					me.enabled = false;
				}
				else
				{
					me.isTrigger	= true;
					me.enabled = true;
				}
				
				// Non-owners return here, before the door-closing code below. Only the owner's
				// side broadcasts and closes the door.
				if(!obj.IsMine)
				{
					Logger.log(LOG_TYPE.Normal,"CloseDoorTrigger() !obj.IsMine ");
					return;
				}
				//tell all players to trigger mechanism
				Instance.SendRPC("OnRPCPlayerEnterMap", RPCMode.All, obj.gameObject.name, obj.Networkcontroller.ownerID, obj.Networkcontroller.guid,  triggerId + 1);	
			}
			// Reached in solo play, for an object that is not network-synced, or by the owner
			// after broadcasting. The trigger's parent holds the MechanismSimple whose normal
			// model has a child named doorMesh.
			GameObject ga = me.transform.parent.gameObject;
			MechanismSimple valmelorSimpleBase = ga.GetComponent<MechanismSimple>();
			GameObject valmelorDoorMesh = valmelorSimpleBase._normalModel.transform.FindChild("doorMesh").gameObject;
			if( !valmelorDoorMesh.collider.enabled )
			{
				//I trigger mechanism
				ga.SendMessage("OnDoorClose");
				// All three calls take the index after triggerId. For example, triggerId 0
				// activates the mechanisms, collisions and entry of map 1.
				Instance.OnActiveMechanismInArea( triggerId + 1 );
				Instance.OnActiveCollisionInArea( triggerId + 1 );
				Instance.EnterMap( triggerId + 1 );
			}
			// VALMELOR sessions always end here, so the code below runs only under NetworkManager.
			return;
		}
		// Online game.
		if( NetworkManager.Instance.IsMultiplayerEnabled 
			&& obj.IsNetworkSyncEnabled 	)
		{
			int currentPlayerCounts = Instance.Players.Count;
			int allPlayerCounts = NetworkManager.Instance.PlayerCounts;
			// avoid other multiplay enemy to trigger this
			
			if( currentPlayerCounts == allPlayerCounts )
			{
				// Close trigger when get all player.
				me.isTrigger	= false;
				me.enabled = false;
			}
			else
			{
				me.isTrigger	= true;
				me.enabled = true;
			}
			if( !obj.IsMine )
			{
				return;
			}
			
			// Both branches broadcast the entering object's view id with triggerId + 1. Photon
			// identifies a view by an int viewID, UNET by a NetworkViewID.
			if( NetworkManager.Instance.IsPhotonEnabled )
			{
				PhotonView view = obj.Networkcontroller._thisPhotonViewRPC;
				int viewID = view.viewID;
				Instance.SendRPC("OnRPCPlayerEnterMap", RPCMode.All, viewID,  triggerId + 1);
			}
			else	// UNET
			{
				NetworkView view = obj.Networkcontroller._thisNetworkViewRPC;
				NetworkViewID viewId = view.viewID;
				Instance.SendRPC("OnRPCPlayerEnterMap", RPCMode.All, viewId,  triggerId + 1);
			}
		}
		
		GameObject go = me.transform.parent.gameObject;
		MechanismSimple simpleBase = go.GetComponent<MechanismSimple>();
		GameObject doorMesh = simpleBase._normalModel.transform.FindChild("doorMesh").gameObject;
		if( !doorMesh.collider.enabled )
		{
			go.SendMessage("OnDoorClose");
			Instance.OnActiveMechanismInArea( triggerId + 1 );
			Instance.OnActiveCollisionInArea( triggerId + 1 );
			Instance.EnterMap( triggerId + 1 );
		}
	}
	
	/// <summary>
	/// Looks the enemy up by name. On a hit, isUsePool carries GameManager's IsEnemyNeedCache
	/// verdict (the Enemy is passed by ref) and the prefab is returned. On a miss it logs the name
	/// and returns null, with isUsePool left false.
	/// </summary>
	public GameObject GetEnemyPrefabByName(string name, out bool isUsePool)
	{
		isUsePool = false;
		Enemy enemy = EnemyManager.GetEnemyWithName(name);
		if (null != enemy)
		{
			isUsePool = GameManager.Instance.IsEnemyNeedCache(ref enemy);
			return enemy.Prefab;
		}
		
		Debug.LogError("GetEnemyPrefabWithName: [" + name + "]");
		return null;
	}
	
	/// <summary>
	/// Warms the object pool for every map of the combat config. For each spawn entry whose enemy
	/// needs caching, it acquires _enemyAmount instances at the spawn point and releases them
	/// again. Trunk entries are released entry by entry, while the branch entries of a map are all
	/// held and released together at the end of that map.
	/// </summary>
	private void SpawnAllEnemyToPool()
	{
		if (null == spawnPoint)
		{
			Debug.LogError("spawnPoint is null");
		}

		foreach (MapData mapData in _combatConfig._map)
		{
			List<GameObject> gos = new List<GameObject>();

			foreach (Wave wave in mapData._waveGroup)
			{
				foreach (EnemySpawnData enemySpawnData in wave._enemySpawnDataList)
				{
					Enemy enemy = EnemyManager.GetEnemyWithId(enemySpawnData._enemyId);
					// The return value is dropped. enemy goes in by ref, and enemy.IsNeedCache is
					// read only after this call.
					GameManager.Instance.IsEnemyNeedCache(ref enemy);

					// With pooling disabled, trunk entries acquire nothing and the release loop
					// finds an empty list.
					if (!GameObjectPool._disable)
					{
						for (int i = 0; i < enemySpawnData._enemyAmount; i++)
						{
							if (enemy.IsNeedCache)
							{
								GameObject go = GameObjectPool.Instance.AcquireLocal(enemy.Prefab, spawnPoint.transform.position, Quaternion.identity, enemy.IsNeedCache);
								gos.Add(go);
							}
						}
					}
					
					foreach (GameObject go in gos)
					{
						GameObjectPool.Instance.Release(go);
					}
					gos.Clear();
				}
			}

			foreach (Wave wave in mapData._branchGroup)
			{
				foreach (EnemySpawnData enemySpawnData in wave._enemySpawnDataList)
				{
					// Branch entries take the prefab from EnemyManager's id indexer and call
					// AcquireLocal without the caching flag that trunk entries pass.
					GameObject prefab = EnemyManager[enemySpawnData._enemyId];
					Enemy enemy = EnemyManager.GetEnemyWithId(enemySpawnData._enemyId);
					GameManager.Instance.IsEnemyNeedCache(ref enemy);

					for (int i = 0; i < enemySpawnData._enemyAmount; i++)
					{
						if (enemy.IsNeedCache)
						{
							GameObject go = GameObjectPool.Instance.AcquireLocal(prefab, spawnPoint.transform.position, Quaternion.identity);
							gos.Add(go);
						}
					}
				}
			}
			
			foreach (GameObject go in gos)
			{
				GameObjectPool.Instance.Release(go);
			}
		}
	}
	
	/// <summary>
	/// Holds MAX_ENEMY_SWAPN_TRIGGER up-arrows at the origin before releasing any, then releases
	/// them all.
	/// </summary>
	private void SpawnArrowToPool()
	{
		List<GameObject> gos = new List<GameObject>();
		
		for (int i = 0; i < MAX_ENEMY_SWAPN_TRIGGER; i++)
		{
			GameObject go = GameObjectPool.Instance.AcquireLocal(ArrowManager.Instance.ArrowUp, Vector3.zero, Quaternion.identity);
			gos.Add(go);
		}

		foreach (GameObject go in gos)
		{
			GameObjectPool.Instance.Release(go);
		}
	}
	
	/// <summary>
	/// Blood bar 0 gets MAX_ENEMY_SWAPN_TRIGGER instances and blood bar 1 gets five more. All are
	/// held before any is released.
	/// </summary>
	private void SpawnBloodBarToPool()
	{
		List<GameObject> gos = new List<GameObject>();
		
		for (int i = 0; i < MAX_ENEMY_SWAPN_TRIGGER; i++)
		{
			GameObject go = GameObjectPool.Instance.AcquireLocal(BloodBarManager.Instance.GetBloodBar(0), Vector3.zero, Quaternion.identity);
			gos.Add(go);
		}

		for (int i = 0; i < 5; i++)
		{
			GameObject go = GameObjectPool.Instance.AcquireLocal(BloodBarManager.Instance.GetBloodBar(1), Vector3.zero, Quaternion.identity);
			gos.Add(go);
		}
		
		foreach (GameObject go in gos)
		{
			GameObjectPool.Instance.Release(go);
		}
	}
	
	/// <summary>
	/// Five monster name prefabs are held together, then released.
	/// </summary>
	private void SpawnMonsterNameToPool()
	{
		List<GameObject> gos = new List<GameObject>();

		for (int i = 0; i < 5; i++)
		{
			GameObject go = GameObjectPool.Instance.AcquireLocal(MonsterNameManager.Instance.GetNamePrefab(),Vector3.zero, Quaternion.identity);
			gos.Add(go);
		}
		
		foreach (GameObject go in gos)
		{
			GameObjectPool.Instance.Release(go);
		}
	}
	
	private void SpawnCoinToPool()
	{
	}

	private void SpawnAllNetworkComponetToPool()
	{
		List<GameObject> gos = new List<GameObject>();
		
		// MAX_ENEMY_COUNT * 0.6 is a double, so i runs while below it. With MAX_ENEMY_COUNT 20
		// that makes 12 components; with 21 it makes 13, since 12 < 12.6.
		for (int i = 0; i < MAX_ENEMY_COUNT * 0.6; i++)
		{
			GameObject go = GameObjectPool.Instance.AcquireLocal(NetworkManager.Instance.NetworkSyncComponentPrefab, Vector3.zero, Quaternion.identity);
			gos.Add(go);
		}

		foreach (GameObject go in gos)
		{
			GameObjectPool.Instance.Release(go);
		}
	}

	/// <summary>
	/// Spawns the branch wave bound to triggerId, unless the level is over or spawning is off. Ids
	/// below _curMapId * MAX_ENEMY_SWAPN_TRIGGER are ignored; with 10 triggers per map on map 2,
	/// ids 0–19 return. Only the first branch wave whose TriggerID matches is spawned, and its
	/// count is added to _curWaveEnemyCount.
	/// </summary>
	private void SpawnOneWaveBranchEnemy(int triggerId)
	{
		if (_isOver)
		{
			return;
		}
		//check if we need to emit enemy. if not, return.
		if( triggerId < _curMapId * MAX_ENEMY_SWAPN_TRIGGER )
		{
			return;	
		}
		if( !_isSpawnEnemyEnabled )
		{
			return;	// for mechanism turn off spawn enemy
		}
		
		foreach (Wave wave in _map._branchGroup) 
		{
 			if (wave.TriggerID == triggerId)
			{
				_curWaveEnemyCount += SpawnOneWaveEnemyBranch(wave);
				 return;
			}
		}
		return;
	}

	/// <summary>
	/// Returns true when _nextWaveId is 0 or has reached the trunk wave count. At exactly the
	/// count, it first points _curWave at the last wave. Otherwise it returns true only when no
	/// counted enemy is left and the next wave uses a different trigger; it returns false when
	/// enemies remain or the trigger is the same.
	/// </summary>
	public bool EndlessCurrentTriggerFinish()
	{
		// check boundary
		if (_nextWaveId <= 0 || _nextWaveId >= _map._waveGroup.Length)
		{
			if( _nextWaveId == _map._waveGroup.Length )
			{
				// initalization for finish check
				_curWave = _map._waveGroup[_nextWaveId - 1];
			}
			return true;
		}
		
		// next wave.
		if (_curWaveEnemyCount == 0)
		{
			// _nextWaveId - 1 is the wave just spawned, which is safe because the check above
			// excludes 0. Example: triggers [0,0,1] with _nextWaveId 2 compare trigger 0 with
			// trigger 1, so the result is true once the field is clear.
			_curWave = _map._waveGroup[_nextWaveId - 1];
			_nextWave = _map._waveGroup[_nextWaveId];

			if (_nextWave.TriggerID != _curWave.TriggerID)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Shows a dragon tip for 4 seconds with no speaker name. Indexes outside 0–8 and null tips are
	/// ignored.
	/// </summary>
	public void ShowDragonMessage( int index )
	{
		if( index < 0 || index >= 9 )
		{
			return;
		}
		// get string
		string stringMessage = GetDragonData().dragonTips[ index ];
		if( stringMessage == null )
		{
			return;
		}
		MessageController.Instance.ShowMessageNoName( 4.0f, true, stringMessage, null );
	}
	
	public DragonLevelData GetDragonData()
	{
		// DragonData is read at floor id minus one, so floor 1 reads entry 0. A floor id larger
		// than the array's length logs and returns null.
		if ( _combatConfig._level._floor_Id > GameManager.Instance.LateGameConst.DragonData.Length )
		{
			Debug.LogError( "level id: " + _combatConfig._level._floor_Id + "   DragonData length" + GameManager.Instance.LateGameConst.DragonData.Length );
			return null;
		}	
		return GameManager.Instance.LateGameConst.DragonData[ _combatConfig._level._floor_Id -1 ];
	}
	
	// arena control functions
	// arena information
	public bool ShowPlayerIndicator
	{
		get
		{
			return _showPlayerIndicator;
		}
		set
		{
			_showPlayerIndicator = value;
		}
	}
	
	public bool PlayerAcceptInput
	{
		get
		{
			return _playerAcceptInput;
		}
		set
		{
			_playerAcceptInput = value;
			Debug.Log("Player accept input = " + _playerAcceptInput);
		}
	}
	
	// for arena battle input
	public bool DragonNomalEnemy
	{
		// Read-only from outside. The dragon flow sets it true while normal dragon waves are out,
		// and false for crystals, for wave 0 and when the dragon lands.
		get
		{
			return _dragonNomalEnemy;
		}
	}


	/// <summary>
	/// Starts a crystal phase of the dragon fight. The first phase (_dragonCrystalWaveId 0) reads
	/// the number of extra crystals from NeedSpawnMoreCrystal_1, later phases from
	/// NeedSpawnMoreCrystal_2. It then bumps the phase id and spawns a crystal from the first
	/// branch wave, adding its count. CheckSpawnOneCrystal feeds the remaining crystals one at a
	/// time. The attribute also makes this runnable from the inspector.
	/// </summary>
	[ContextMenu("SpawnDragonCrystal")]
	public void SpawnDragonCrystal()
	{
		if( !_isSpawnEnemyEnabled )
		{
			return; // for mechanism simple call.
		}
		ShowPlayerIndicator = true;				// let player be indicated.
		
		_spawnOneCrystalFlag = false;
		if( _dragonCrystalWaveId == 0 )
		{
			_needMoreCrystal = GetDragonData().NeedSpawnMoreCrystal_1;	
		}
		else
		{
			_needMoreCrystal = GetDragonData().NeedSpawnMoreCrystal_2;
		}
		_nextCrystalPos = 0;
		_dragonNomalEnemy = false;
		_dragonCryStalFlag = true;
		_dragonCrystalWaveId ++;
		_curWaveEnemyCount += SpawnOneWaveEnemy( _map._branchGroup[0], true );	// spawn crystal.
	
		Debug.Log("SpawnDragonCrystal:"+_dragonCrystalWaveId);
	}
	
	/// <summary>
	/// The spawning check runs before the wait, not after it. The crystal is spawned with
	/// _spawnOneCrystalFlag set, and its count is not added because CheckSpawnOneCrystal has
	/// already counted it.
	/// </summary>
	IEnumerator DelaySpawnOneCrystal( float time )
	{
		if( !_isSpawnEnemyEnabled )
		{
			yield break; //for mechanism simple call.
		}
		// waiting animation to play.
		yield return new WaitForSeconds(time);
		
		_spawnOneCrystalFlag = true;
		SpawnOneWaveEnemy( _map._branchGroup[0], true );	// spawn crystal.
	}
	
	/// <summary>
	/// Resetting _dragonCrystalWaveId after the spawn makes the next crystal phase read
	/// NeedSpawnMoreCrystal_1 again.
	/// </summary>
	IEnumerator DelaySpawnDragon( float time )
	{		
		// waiting animation to play.
		yield return new WaitForSeconds(time);
		
		// spawn Dragon
		SpawnDragonWaveEnemys();
		
		// reset dragon flag.
		_dragonCrystalWaveId =  0;
	}
	
	/// <summary>
	/// _isArenaBattleStart is cleared before the wait, so SpawnAreaWaveEnemys returns early until
	/// it is set again. The cut scene plays after time seconds.
	/// </summary>
	IEnumerator DelayBeginAreaBattle( float time )
	{
		_isArenaBattleStart = false;
		// waiting for door animation play over then begin | depends on the map size
		yield return new WaitForSeconds(time);
		PlayCameraCutScene();
	}
	
	
	/// <summary>
	/// Ends a crystal phase and spawns the dragon wave chosen by _nextWaveId. 0 spawns the first
	/// trunk wave without counting it. 1 and 2 spawn WaveEnemys[_nextWaveId - 1] random trunk waves
	/// from index 1 up, and 3 and 4 draw the same way from branch waves. The id then advances, and
	/// advances once more if the new id is 2–4 and its WaveEnemys entry is 0. Example: after wave 1
	/// the id is 2, or 3 if WaveEnemys[1] is 0.
	/// </summary>
	[ContextMenu("SpawnDragonWaveEnemys")]
	public void SpawnDragonWaveEnemys()
	{
		if( !_isSpawnEnemyEnabled )
		{
			return; //for mechanism simple call.	
		}
		//clear dragon flag.
		_dragonCryStalFlag = false;
		_dragonNomalEnemy = true;
		_needMoreCrystal = 0;
		
		ShowPlayerIndicator = false;			// Set Players out of indicator	
		if( _nextWaveId == 0 )
		{
			_dragonNomalEnemy = false;
			SpawnOneWaveEnemy( _map._waveGroup[0], false );
		}
		else if( _nextWaveId == 1 )
		{
			_curWaveEnemyCount += SpawnDragonEnemys(_map._waveGroup, 1, GetDragonData().WaveEnemys[_nextWaveId - 1]);
		}
		else if( _nextWaveId == 2)
		{
			_curWaveEnemyCount += SpawnDragonEnemys(_map._waveGroup, 1, GetDragonData().WaveEnemys[_nextWaveId - 1]);
		}
		else if ( _nextWaveId == 3 )
		{
			_curWaveEnemyCount += SpawnDragonEnemys(_map._branchGroup, 1, GetDragonData().WaveEnemys[_nextWaveId - 1]);
		}
		else if ( _nextWaveId == 4 )
		{
			_curWaveEnemyCount += SpawnDragonEnemys(_map._branchGroup, 1, GetDragonData().WaveEnemys[_nextWaveId - 1]);
		}
		_nextWaveId++;
		
		if( _nextWaveId >= 2 && _nextWaveId <= 4 
			&& GetDragonData().WaveEnemys[_nextWaveId - 1]== 0 )
		{
			_nextWaveId++;	
		}
	}
	
	/// <summary>
	/// Spawns times waves, each picked from waves[begin] to waves[Length - 1] (int Random.Range
	/// excludes its upper bound), with repeats allowed. It returns their total enemy count; times 0
	/// spawns nothing.
	/// </summary>
	public int SpawnDragonEnemys( Wave[] waves, int begin, int times )
	{
		int enemyCount = 0;
		for (int i = 0; i < times; i++)
		{
			int current = UnityEngine.Random.Range( begin, waves.Length);
			enemyCount += SpawnOneWaveEnemy( waves[current], false );
			Debug.Log ( "SpawnDragonEnemys   begin:" + begin +"   waves:" + current +"  count:" + enemyCount );
		}
		
		return enemyCount;
	}
	
	/// <summary>
	/// Sorts the map's trunk waves into five arena groups by TriggerID, so group i holds the waves
	/// with trigger i. A group with no match keeps a fresh, empty ArenaWaveGroupData. It then loads
	/// the five per-wave time limits for the selected stage and starts the timer with the first
	/// limit.
	/// </summary>
	private void preProcessArenaGroupWaveData()
	{
		for( int i = 0; i < 5; i++ )
		{
			_arenaWaveGroupdata[i] = new ArenaWaveGroupData();
			foreach (Wave wave in _map._waveGroup) 
			{
				if( i == wave.TriggerID )
				{
					_arenaWaveGroupdata[i].WaveGroup_GroupsID = i;
					_arenaWaveGroupdata[i].waveGroup_Groups.Add(wave);
				}
			}
		}
		
		int bossRushIndex = BossRushManager.Instance.getIndex(GameManager.Instance.SelectedStageId); 
		for( int i = 0; i < 5; i++ )
		{
			_arenaWaveTimeLimitedArr[i]  = BossRushManager.Instance.getBossTimeStep( bossRushIndex, i );
		}
		
		BossRushTimerController.Instance.startTimer( _arenaWaveTimeLimitedArr[0] );	// the first window is different
	}
	
	/// <summary>
	/// Starts an arena wave once _isArenaBattleStart is set. The server sends
	/// OnRPCCombatState(false, false) to everyone; on the VALMELOR server it is sent as a packet
	/// and also called locally, and other sides call it locally. Every side then restarts and shows
	/// the boss rush timer, switches the camera to focus mode, and two seconds later
	/// HandleSpawnWaveEnemys spawns the wave.
	/// </summary>
	[ContextMenu("SpawnAreaWaveEnemys")]
	public void SpawnAreaWaveEnemys()
	{
		if( !_isArenaBattleStart )
		{
			return;
		}
		
		// Online game.
		
		Logger.log(LOG_TYPE.Normal,"SpawnAreaWaveEnemys()");
		if( VALMELORNetworkManager.UsingVALMELOR )
		{
			if( VALMELORNetworkManager.Instance.IsMultiplayerMode && VALMELORNetworkManager.Instance.IsServer )
			{
				Zenmetor.Plugins.ASocial.Packet a = Zenmetor.Plugins.ASocial.Packet.BuildPacketToWrite(Zenmetor.Plugins.ASocial.PlayGameServices.ParticipantID ,
					gameObject.name,
					GetType().FullName,
					"OnRPCCombatState",
					new object[]{false,false});
				a.SendPacket(false);
				OnRPCCombatState(false,false);
			}
			else
			{
				OnRPCCombatState(false,false);
			}
			// _nextWaveId has not advanced yet, so this reads the time limit of the wave about to
			// spawn.
			BossRushTimerController.Instance.startTimer( _arenaWaveTimeLimitedArr[_nextWaveId] );
			BossRushTimerController.Instance.show();
			ChangeCameraState(EW_CAMERA_TYPE.FOCUS_OBJ, 2, "cameraFocus_spawn", "OnLookAtAndHandleSpawnEnemy");
			StartCoroutine( OnDelayHandleSpawnWaveEnemys() );
		}
		else
		{
			if( NetworkManager.Instance.IsMultiplayerEnabled && NetworkManager.Instance._isServer )
			{
				PhotonView.RPC("OnRPCCombatState", PhotonTargets.All, false,false); //timer calculate is simply calculated one by one
			}
			else
			{
				//Online or offline game must call local
				OnRPCCombatState(false,false);	// timer calculate is simplely calculated one by one
			}
			BossRushTimerController.Instance.startTimer( _arenaWaveTimeLimitedArr[_nextWaveId] );
			BossRushTimerController.Instance.show();
			ChangeCameraState(EW_CAMERA_TYPE.FOCUS_OBJ, 2, "cameraFocus_spawn", "OnLookAtAndHandleSpawnEnemy");
			StartCoroutine( OnDelayHandleSpawnWaveEnemys() );
		}
	}
	
	IEnumerator OnDelayHandleSpawnWaveEnemys()
	{
		// waitting for camera focus
		yield return new WaitForSeconds(2.0f);
		
		// delay handle spawn wave enemys
		Instance.HandleSpawnWaveEnemys();
	}
	
	// call from trigger. trigger is closed!
	public void HandleSpawnWaveEnemys()
	{
		// Only arena levels react. The server tells everyone OnRPCCombatState(true, true) while
		// others call it locally, and every side then runs HandleSpawnAreaWaveEnemys, whose own
		// checks stop it when spawning is off or past the fifth wave.
		if( IsArenaLevel() )
		{
			// Online game.
			if( VALMELORNetworkManager.UsingVALMELOR )
			{
				Logger.log(LOG_TYPE.Normal,"HandleSpawnWaveEnemys()");
				if( VALMELORNetworkManager.Instance.IsMultiplayerMode && VALMELORNetworkManager.Instance.IsServer )
				{
					Zenmetor.Plugins.ASocial.Packet a = Zenmetor.Plugins.ASocial.Packet.BuildPacketToWrite(Zenmetor.Plugins.ASocial.PlayGameServices.ParticipantID,
						gameObject.name,
						GetType().FullName,
						"OnRPCCombatState",
						new object[]{true,true});
					a.SendPacket(false);
					OnRPCCombatState(true,true);	// update for server)
				}
				else
				{
					OnRPCCombatState(true,true);	//update for non-server)
				}
				HandleSpawnAreaWaveEnemys();

			}
			else
			{
				// Online game.
				if( NetworkManager.Instance.IsMultiplayerEnabled  && NetworkManager.Instance._isServer )
				{
					PhotonView.RPC("OnRPCCombatState", PhotonTargets.All, true, true); //server planning logic, owner just follow what server told.
				}
				else
				{
					//Online or offline game must call local
					OnRPCCombatState(true,true);	// update for arena timer.
				}
				HandleSpawnAreaWaveEnemys();
			}
		}
	}
	
	/// <summary>
	/// Spawns arena group _nextWaveId (0–4). It announces the wave by its 1-based number, copies
	/// the group's waves into a Wave array, spawns one of them at random, adds the count and
	/// advances the id. Example: _nextWaveId 2 announces wave 3 and draws from the waves with
	/// TriggerID 2.
	/// </summary>
	public void HandleSpawnAreaWaveEnemys()
	{
		if( !_isSpawnEnemyEnabled )
		{
			return;	// mechanism simple call
		}
		
		// checl if all over
		if( _nextWaveId >= 5 )
		{
			return;
		}
		
		_playerController.AddToThreat();
		MessageController.Instance.ShowMessageNoName( 2.0f, true, "IDS_NAME_BOSS_RUSH_WAVE_START", _nextWaveId + 1);
		ArenaWaveGroupData groupData = _arenaWaveGroupdata[_nextWaveId];
		object[] o = groupData.waveGroup_Groups.ToArray();
		Wave[] wave = new Wave[ groupData.waveGroup_Groups.Count ];
		Array.Copy( o, wave, wave.Length );
		_curWaveEnemyCount += SpawnRandomEnemys( wave );
		
		// update state
		_nextWaveId ++ ;
		
		// wait until next trigger
	}
	
	/// <summary>
	/// Spawns one wave picked from the whole array.
	/// </summary>
	public int SpawnRandomEnemys( Wave[] waves )
	{
		return SpawnRandomEnemys( waves, 0, 1 );
	}
	
	public int SpawnRandomEnemys( Wave[] waves, int begin, int times )
	{
		int enemyCount = 0;
		for (int i = 0; i < times; i++)
		{
			int current = UnityEngine.Random.Range( begin, waves.Length);
			enemyCount += SpawnOneWaveEnemy( waves[current], false );
			Debug.Log ( "SpawnRandomEnemys   begin:" + begin +"   waves:" + current +"  count:" + enemyCount );
		}
		
		return enemyCount;
	}
	
	public bool IsDragonLevel()
	{
		if( _combatConfig._level._towerId == "dungeon_04"
			|| _combatConfig._level._towerId == "dungeon_04_h" )
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// A missing config, level or tower id reads as not arena, so the comparisons below never see
	/// null.
	/// </summary>
	public bool IsArenaLevel()
	{
		if( _combatConfig == null )
		{
			return false;
		}
		if( _combatConfig._level == null )
		{
			return false;
		}
		if( _combatConfig._level._towerId == null )
		{
			return false;
		}
		if( _combatConfig._level._towerId == "dungeon_05"
			|| _combatConfig._level._towerId == "dungeon_05_h" )
		{
			return true;
		}
		return false;
	}
		

	/// <summary>
	/// While a crystal phase still owes crystals, it takes one from _needMoreCrystal and counts it
	/// at once, before the delayed spawn. This way DragonWaveClear cannot see both values at zero
	/// while a crystal is still on its way.
	/// </summary>
	public void CheckSpawnOneCrystal()
	{
		// need more crystal
		if( _dragonCryStalFlag && _needMoreCrystal > 0 )
		{
			_needMoreCrystal--;
			_curWaveEnemyCount++;
			
			// delay spawn crystal
			StartCoroutine( DelaySpawnOneCrystal( GetDragonData().DelaySpawnCrystalTime ) );
		}
	}
	
	/// <summary>
	/// Acts only when nothing counted is alive and no crystal is owed. After crystal phase 1 or 2
	/// it sends UpdateBossStage to the object tagged dragon. Otherwise _nextWaveId picks the step:
	/// 2 and 4 spawn the next dragon wave, while 3 and 5 end the normal waves, return the camera to
	/// third-person view and send Land to the dragon.
	/// </summary>
	public void DragonWaveClear()
	{
		if( _curWaveEnemyCount == 0 && _needMoreCrystal == 0)
		{
			Debug.Log("DragonWaveClear  :" + _dragonCryStalFlag +  "   crystal:" + _dragonCrystalWaveId + "  enemy:"+_nextWaveId );
			if( _dragonCryStalFlag )
			{
				if( _dragonCrystalWaveId == 1 )
				{
					// spawn some  minion
					GameObject.FindGameObjectWithTag("dragon").SendMessage("UpdateBossStage");
				}
				else if( _dragonCrystalWaveId == 2 )
				{
					GameObject.FindGameObjectWithTag("dragon").SendMessage("UpdateBossStage");
				}
			}
			else
			{
				// spawn next wave or dragon like
				if( _nextWaveId == 2 )
				{
					SpawnDragonWaveEnemys();
				}
				else if ( _nextWaveId == 3 )
				{
					_dragonNomalEnemy = false;
					ChangeCameraState(EW_CAMERA_TYPE.THE_3RD_ROLE_VIEW, 2, null);
					
					GameObject.FindGameObjectWithTag("dragon").SendMessage("Land");
					
				}
				else if ( _nextWaveId == 4 )
				{
					SpawnDragonWaveEnemys();
				}
				else if ( _nextWaveId == 5)
				{
					_dragonNomalEnemy = false;
					ChangeCameraState(EW_CAMERA_TYPE.THE_3RD_ROLE_VIEW, 2, null);
					GameObject.FindGameObjectWithTag("dragon").SendMessage("Land");
				}
			}
		}
	}

	/// <summary>
	/// Drives the level while it runs: the back key, the level-up banner and the charge unlock tip,
	/// the block tutorial's button lock, the timers, the wave rule, the boss rush time-up window
	/// and, in solo play or on the host, once a map's last wave is cleared: the door to the next map
	/// (the player passing it enters that map, CloseDoorTrigger), or the win on the level's last map.
	/// </summary>
	void Update()
	{
		// Input is read before the start and over checks, so the back key works before the level
		// starts and after it ends.
		updateInput();
		
		if( !_isLevelStart || _isOver )
		{
			return;
		}
		
		if( _showLevelUpEffect )
		{
			_showLevelUpEffect = false;
			DoLevelUpEffect();
		}
		if( _showChargeUnlock )
		{
			_showChargeUnlock = false;
			CheckSkillState();
			DoShowChargeUnlockTip();
		}
		CheckTutorialBlock();
		
		// A running timer counts down to zero, where HandleTimer takes over.
		if( !_pauseTimer )
		{
			// A slot counts down only while positive. Crossing zero clamps it to 0 and calls
			// HandleTimer once, since a zero slot is skipped on later frames.
			for( int i = 0; i < _timers.Length; i++ )
			{
				if( _timers[i] <= 0 )
				{
					continue;
				}
				_timers[i] -= Time.deltaTime;
				if( _timers[i] <= 0 )
				{
					_timers[i] = 0;
					HandleTimer( (EW_Timer)i );
				}
				else
				{
					UpdateTimerHUD( (EW_Timer)i );
				}
			}
			// _isOver is checked again after the timer handlers, so a level that ended does no
			// more work this frame.
			if( _isOver )
			{
				return;
			}
		}
		
		// RunSpawnEnemyRule holds a triggered wave until this wait drops below zero.
		if( _nextWaveWaitingTime >= 0 )
		{
			_nextWaveWaitingTime -= Time.deltaTime;
		}
		
		// Dragon waves follow the dragon (SpawnDragonWaveEnemys, DragonWaveClear), not the triggers.
		if( !IsDragonLevel() )
		{
			RunSpawnEnemyRule();
		}
		
		if( IsArenaLevel() )
		{
			// showTimeUpWindow may be called every frame while the timer is finished; past the
			// first call it only sets isShowingResurgeWindow.
			if( BossRushTimerController.Instance.isFinish() )
			{
				showTimeUpWindow();
			}
			// The extra time is paid, here or by the other player: the round goes on.
			if( _isShowTimeUpWindow && _isAddBossRushTime )
			{
				doAddBossRushTime();
			}
		}
		
		// A duel ends by rounds (PlayerDeadNotification, roundTimeUp, onNextRound).
		if( NetworkManager.Instance.IsPVPEnabled )
		{
			return;
		}
		
		// Only the spawning side counts the enemies, so it decides the win and tells the others.
		bool isJudge;
		if( VALMELORNetworkManager.UsingVALMELOR )
		{
			isJudge = !VALMELORNetworkManager.Instance.IsMultiplayerMode || VALMELORNetworkManager.Instance.IsServer;
		}
		else
		{
			isJudge = !NetworkManager.Instance.IsMultiplayerEnabled || NetworkManager.Instance._isServer;
		}
		
		int lastWaveId = _map._waveGroup.Length;
		if( IsArenaLevel() )
		{
			lastWaveId = ArenaWavesMaxCount;
		}
		else if( IsDragonLevel() )
		{
			lastWaveId = 5;	// after the fourth wave the dragon lands for the last time (DragonWaveClear)
		}
		// Bosses are not in _curWaveEnemyCount and a wave's enemies appear up to 3 s after it is
		// spawned, so a map is cleared once every wave is out, none is counted, none is alive and
		// those 3 s have passed.
		if( isJudge && _nextWaveId >= lastWaveId && _curWaveEnemyCount == 0 && _enemys.Count == 0
			&& Time.realtimeSinceStartup - _lastWaveTime > 3.0f )
		{
			// The last map wins the mission. Any other map opens its door once: _openedDoorCount
			// == _curMapId guards against reopening. On map 0 with no door open, the count becomes
			// 1 and door 0 opens, and the next frame fails the check.
			if( _curMapId + 1 == _combatConfig._map.Length )
			{
				MissionFinished( true, true );
			}
			else if( _openedDoorCount == _curMapId )
			{
				_openedDoorCount++;
				bool isMultiplayer = VALMELORNetworkManager.UsingVALMELOR ? VALMELORNetworkManager.Instance.IsMultiplayerMode : NetworkManager.Instance.IsMultiplayerEnabled;
				if( isMultiplayer )
				{
					// RPCMode.All also reaches this side, so the host opens its own door through
					// the RPC as well; solo play calls DoorOpen directly.
					SendRPC( "OnRPCChangeDoorState", RPCMode.All, _curMapId, true );
				}
				else
				{
					DoorOpen( _curMapId );
				}
			}
		}
	}
	
// state
	private void RunSpawnEnemyRule()
	{
		// Trunk wave rule, run each frame. When nothing counted is alive (always in the arena), it
		// allows the next wave's trigger and enables its box collider unless _enemySpawnActive is
		// already set for it. Once _enemySpawnActive is set and the wait is over, it spawns: a
		// wave with _mode > 0 goes out after _mode seconds since the last wave if the enemy cap
		// allows, even with enemies alive, while _mode 0 waits for a clear field.
		if( !_isSpawnEnemyEnabled )
		{
			return; // mechanism simple call.
		}
		// io scholar controll set number of enemy to sapwn in next wave.
		// when arena is on, number of spawn is ocntrolled by rule.
		if( IsArenaLevel() )
		{
			if( _nextWaveId >= 5
				|| _resureWindow.IsShowing() )	
			{
				return;
			}
		}
		
		// check boundary
		if (_nextWaveId < _map._waveGroup.Length)
		{
			// next wave.
			_nextWave = _map._waveGroup[_nextWaveId];
			
			// spawn wave enemy in trigger.
			if (_curWaveEnemyCount == 0 || IsArenaLevel())	// for multi-player. need active trigger
			{
				_enemySpawnCanActive[_nextWave.TriggerID] = true;
				if (!_enemySpawnActive[_nextWave.TriggerID])
				{
					BoxCollider bc = _triggers[_nextWave.TriggerID].GetComponent<BoxCollider>();
					bc.enabled = true;
				}
			}

			// spawn wave.
			if (_enemySpawnActive[_nextWave.TriggerID] && _nextWaveWaitingTime < 0.0f)
			{
				// for mode > 0. concurrency mode
				if (_nextWave._mode > 0)
				{
					// check time. boundary set.
					if (Time.realtimeSinceStartup - _lastWaveTime > _nextWave._mode)
					{
						// check spawn validation. single enemy amount must match.
						int totalSpawnCount = 0;
						for (int dInd = 0; dInd < _nextWave._enemySpawnDataList.Length; dInd++)
						{
							EnemySpawnData esd = _nextWave._enemySpawnDataList[dInd];
							totalSpawnCount += esd._enemyAmount;
						}

						// Cap check: with MAX_ENEMY_COUNT 20, 12 enemies alive and a wave
						// totalling 9, 21 > 20, so the wave waits for a later frame.
						if (totalSpawnCount	+ _curWaveEnemyCount <= MAX_ENEMY_COUNT)
						{
							_curWaveEnemyCount += SpawnOneWaveEnemyTrunk(_nextWave);
							_nextWaveId++;
							_lastWaveTime = Time.realtimeSinceStartup; 
							CheckWaveCleared();
						}
					}
				}
				else if (_curWaveEnemyCount == 0)
				{
					// Arena waves go through SpawnAreaWaveEnemys; _nextWaveId advances later, in
					// HandleSpawnAreaWaveEnemys, not here.
					if( IsArenaLevel() )
					{
						SpawnAreaWaveEnemys();
					}
					else
					{
						_curWaveEnemyCount += SpawnOneWaveEnemyTrunk(_nextWave);
						_nextWaveId++;	
					}
					_lastWaveTime = Time.realtimeSinceStartup; 
					CheckWaveCleared();
				}
			}
		}	
	}

	/// <summary>
	/// Opens the boss rush time-up window. isShowingResurgeWindow is set on every call so the back
	/// key drives this window; the rest runs only while _isShowTimeUpWindow is false, which
	/// doAddBossRushTime restores. It ends any HP or rage tip, resumes a paused game, slides out
	/// the bag and, outside split screen, the joystick and buttons, then hides the timer.
	/// </summary>
	private void showTimeUpWindow()
	{
		isShowingResurgeWindow = true;
		
		if (_isShowTimeUpWindow)
			return;
		
		_isShowTimeUpWindow = true;
		_isAddBossRushTime = false;
	
		if (_inHpTip)
			this.FinishHpTip();
		else if (_inRageTip)
			this.FinishRageTip();
		
		if (_pauseWindow.IsShowing())
			this.Resume();
		
		_combatBag.MoveOut();

		_resureWindow.Show(true);
		
		if (!AirPlayManager.Instance.SplitScreenEnabled)
		{
			// The button background's position is saved before the move-outs and set back after
			// them, so it ends where it was.
			Vector3 newPos = _buttonInput._apbg.transform.position;
			
			_joyStick.MoveOut();
			_buttonInput.MoveOut();
	
			CombatController.Instance._buttonInput._apbg.transform.position = newPos;
		}
		
		AirPlayManager.Instance.uiCtrlShowInDeviceWhenAP = true;
		
		_hud.DisableBuyButton();
		
		BossRushTimerController.Instance.hide();
	}

	/// <summary>
	/// Closes the time-up window after extra time is bought. It clears the no-input flag and, on
	/// the solo or server side, restarts the timer with the limit of the wave already spawned
	/// (_nextWaveId - 1, since the id has advanced). It then brings the controls back, re-enables
	/// the buy button outside multiplayer and shows the resurge window if the player is dead.
	/// </summary>
	private void doAddBossRushTime()
	{
		_isShowTimeUpWindow = false;
		
		_playerController.ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_ACCEPT_INPUT);
		
		Logger.log(LOG_TYPE.Normal,"doAddBossRushTime()");
		if( VALMELORNetworkManager.UsingVALMELOR )
		{
			if( !VALMELORNetworkManager.Instance.IsMultiplayerMode || VALMELORNetworkManager.Instance.IsServer )
			{
				BossRushTimerController.Instance.startTimer( _arenaWaveTimeLimitedArr[_nextWaveId - 1] );	
				BossRushTimerController.Instance.show();
			}
		}
		else
		{
			// not client. only server and offline.
			if( !NetworkManager.Instance.IsMultiplayerEnabled ||  NetworkManager.Instance._isServer )
			{
				BossRushTimerController.Instance.startTimer( _arenaWaveTimeLimitedArr[_nextWaveId - 1] );
				BossRushTimerController.Instance.show();
			}
		}
		_resureWindow.MoveOut();

		_joyStick.MoveIn();
		_buttonInput.MoveIn();

		AirPlayManager.Instance.uiCtrlShowInDeviceWhenAP = false;
		
		if( !NetworkManager.Instance.IsMultiplayerEnabled )	// coop modes aren't allowed to purchase an ero while resurge window is showing.
			_hud.EnableBuyButton();	
		
		// show resurge
		if( _playerController.CurrentState == (int)EW_STATE_LIST.STATE_DIE )
		{
			this.ShowResurgeWindow();
		}
		
	}

	
	/// <summary>
	/// Buys extra arena time, and solo play pays at once. In multiplayer only the server pays, then
	/// sends ReceiveDataAddTimeResult(false) to the others. A client instead asks the server with
	/// ReceiveDataAddTime, sets _isAddBossRushTime and locks its timer. While the flag is set, a
	/// second purchase or request is ignored, and the next Update with the window open calls
	/// doAddBossRushTime.
	/// </summary>
	public void addBossRushTime()
	{
		Logger.log(LOG_TYPE.Normal,"doAddBossRushTime()");
		if( VALMELORNetworkManager.UsingVALMELOR )
		{
			if( VALMELORNetworkManager.Instance.IsMultiplayerMode )
			{
				if( VALMELORNetworkManager.Instance.IsServer )
				{
					if( !_isAddBossRushTime )
					{
						// update interface
						costToAddTime();
						
						Zenmetor.Plugins.ASocial.Packet a = Zenmetor.Plugins.ASocial.Packet.BuildPacketToWrite(Zenmetor.Plugins.ASocial.PlayGameServices.ParticipantID ,
							gameObject.name,
							GetType().FullName,
							"ReceiveDataAddTimeResult",
							new object[]{false});
						a.SendPacket(false);
					}
				}
				else
				{
					if( !_isAddBossRushTime )
					{	
						Zenmetor.Plugins.ASocial.Packet a = Zenmetor.Plugins.ASocial.Packet.BuildPacketToWrite(Zenmetor.Plugins.ASocial.PlayGameServices.ParticipantID,
							gameObject.name,
							GetType().FullName,
							"ReceiveDataAddTime",
							null);
						a.SendPacket(false);
						_isAddBossRushTime = true;
						
						BossRushTimerController.Instance.lockTimerForAddTime();
					}
				}
			}
			else
			{
				// only single user
				costToAddTime();
			}

			return;
		}
		// only coop need
		if( NetworkManager.Instance.IsMultiplayerEnabled )
		{
			if( NetworkManager.Instance._isServer )
			{
				if( !_isAddBossRushTime )
				{
					// update interface
					costToAddTime();
					PhotonView.RPC("ReceiveDataAddTimeResult", PhotonTargets.Others, false );
				}
			}
			else
			{
				if( !_isAddBossRushTime )
				{
					PhotonView.RPC("ReceiveDataAddTime", PhotonTargets.Others, null );	// wait for server's decision
					_isAddBossRushTime = true;
					
					// hide timer
					BossRushTimerController.Instance.lockTimerForAddTime();
				}
			}
		}
		else // single
		{
			// only single user
			costToAddTime();
		}
		
	}
	
	
	/// <summary>
	/// Sets _isAddBossRushTime before charging. The cost comes from the late-game constants; it is
	/// subtracted through GWalletHelper, recorded with UseHcInGame and reported to PluginManager
	/// with the player count.
	/// </summary>
	private void costToAddTime()
	{
		_isAddBossRushTime = true;
		
		// update interface
		int cost = GameManager.Instance.LateGameConst.BossRushAddTimeCost;
		GWalletHelper.SubtractCurrency( cost, "DEBIT_IN_APP_PURCHASE", "Boss Rush Add Time Cost" );
		
		Instance.UseHcInGame( cost );
		PluginManager.Instance.trackHcConsume( PluginManager.HcSource.E_HCS_ADD_TIME, cost, GameManager.Instance.GetPlayerCount() );
	}
	
	public void CheatCrash()
	{
		_timers = new float[ 0 ];
		_map = null;	// set the map null while update is not finished!!
		DestroyImmediate( gameObject );
	}

	/// <summary>
	/// Escape works only once the tutorial level is finished, and acts on the first match in this
	/// order. A give-up popup goes back to the resurge window; a resurge or time-up window opens
	/// the give-up popup. A multiplayer failure returns to the store, and the recommended or plain
	/// purchase popup closes. Otherwise Escape toggles pause. The menu key only pauses.
	/// </summary>
	private void updateInput()
	{
		
		if( TutorialManager.Instance.IsTutorialLevelFinish
		&&  Input.GetKeyUp( KeyCode.Escape )
		
		)
		{
			if( isShowingResurgeWindow )
			{
				if( isShowingGiveUpPopUp )
				{
					// _isShowTimeUpWindow is passed, the same flag that showTimeUpWindow sets
					// before its own Show(true).
					_resureWindow.Show(_isShowTimeUpWindow);

					PopupManager.Instance.Close();
					isShowingGiveUpPopUp = false;
					isShowingResurgeWindow = true;
				}
				else
				{
					isShowingGiveUpPopUp = true;
					_resureWindow.OnGiveUp();
				}
			}
			else if ( isMultiFailed )
			{
				isMultiFailed = false;
				BackToStore();
			}
			else if ( isShowingRecommendedIAPPopUp )
			{
				isShowingRecommendedIAPPopUp = false;
				RecommendIAPPopupController.Instance.Hide();
			}
			else if ( isShowingIAPPopUp )
			{
				isShowingIAPPopUp = false;
				DoClosePopup();
			}
			else if( !_inPause )
			{
				Pause();
			}
			else if( _inPause )
			{
				Resume();
			}
		}
		else
		if( TutorialManager.Instance.IsTutorialLevelFinish
		&&  Input.GetKeyUp( KeyCode.Menu )
			)
		{
			if ( !_inPause )
			{
				Pause();
			}
		}
	}
	
	private void resumeGame()
	{
		Time.timeScale = 1;
	}
}
