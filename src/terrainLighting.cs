/*
 * Wires the combat player into scene lighting and camera. BindLightingData first points every
 * OctMap at the player's Terrain Light child, enabling only the one whose object name matches the
 * device level, then gives the camera controller the player's CameraTarget child. Awake and
 * OnDestroy keep the latest instance in currentTerrainConfig.
 */
using UnityEngine;

public class terrainLighting : MonoBehaviour {
	public static terrainLighting currentTerrainConfig =null;
	
	public void BindLightingData()
	{
		BindSpotLightPosition();
		BindCameraTarget();
	}
	
	private void BindSpotLightPosition()
	{
		CombatController combatController = CombatController.Instance;
		if(combatController != null)
		{
			GameObject player = combatController.Player;
			if(player != null)
			{
				//reset light position
				GameObject lightGameObject = player.transform.Find("Terrain Light") != null ? player.transform.Find("Terrain Light").gameObject : null;
				if(lightGameObject != null)
				{
					int qualityLevel = GameManager.Instance.GetDeviceLevel();
					// Device level 1 or lower selects the alignedquad map; 2 and above select
					// sytlebox.
					string targetName = qualityLevel <= 1 
						? "alignedquad"
						: "sytlebox";
						
					var feildObjs = FindObjectsOfType(typeof(OctMap)) as OctMap[];
					foreach(var feildObj in feildObjs)
					{
						feildObj.enabled = targetName == feildObj.name;
						// Disabled maps still get Target, so their high material still receives
						// the light range and colour.
						feildObj.Target = lightGameObject.transform;
					};				
				}
			}
		}
	}

    private void BindCameraTarget()
    {
        CombatController combatController = CombatController.Instance;
        GameObject player = combatController != null ? combatController.Player : null;
        if (player != null)
        {
            Transform target = player.transform.Find("Player_warrior/CameraTarget");

            CameraController cameraController = CameraController.Inst();
            if (target != null && cameraController != null)
			{
				
				cameraController.SetTarget(target);
            }
        }
    }
	
	// Use this for initialization
	void Awake () {
		currentTerrainConfig = this;
	}
	
	void OnDestroy () {
		if(currentTerrainConfig == this)
		{
			currentTerrainConfig = null;
		}
	}
}
