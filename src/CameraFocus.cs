using UnityEngine;
using System.Collections;

/// <summary>
/// Camera focus, Show through animation
/// For example: Thief's kick, show team's scenario
/// </summary>
public class CameraFocus : MonoBehaviour {

    /// <summary>
    /// Stay time
    /// </summary>
    public float _cameraStayTimeSecond = 1.0f;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    /// <summary>
    /// On look at
    /// </summary>
    private void OnLookAt() {
        // Animation events call this by name, so renaming it breaks them. Each call starts its own
        // wait and nothing cancels an earlier one.
        StartCoroutine(OnHandleStay());
    }

    private IEnumerator OnHandleStay() {
        // Uses scaled time, so a lower timeScale stretches the stay. Disabling this object first
        // stops the coroutine.
        yield return new WaitForSeconds(_cameraStayTimeSecond);
        CombatController.Instance.UpdateCameraCutScene();
    }

    /// <summary>
    /// Handle spawn enemy
    /// </summary>
    private void OnLookAtAndHandleSpawnEnemy()
    {
        StartCoroutine(OnDelayCameraBackToPlayer());
    }

    private void OnLookAtInBattleEnd()
    {
        // The cut scene ends at once; only the return to the player waits.
        CombatController.Instance.EndCameraCutScene();
        StartCoroutine(OnDelayCameraBackToPlayer());
    }

    private IEnumerator OnDelayCameraBackToPlayer()
    {
        yield return new WaitForSeconds(_cameraStayTimeSecond);

        CombatController.Instance.CameraBackToPlayer();
    }

    /// <summary>
    /// On pvp look at begin.
    /// </summary>
    private void OnPVPLookAtBegin()
    {
        StartCoroutine(OnDelayCameraBackToPlayer());
    }

    private void OnPVPLookAtNextRound()
    {
    }
}
