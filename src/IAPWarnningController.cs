/*
 * Shows a one-time free-to-play purchase notice on the first frame after start, then sends the
 * player to the home screen, or into the tutorial combat level when the tutorial is not yet
 * finished.
 */
using UnityEngine;
using System.Collections;

public class IAPWarnningController : MonoBehaviour {
    private bool _firstBoot = true;

    public IAPWarnningController() {
    }

    // Use this for initialization
    public IEnumerator Start() {
        // Waits one frame before reading state or opening the popup.
        yield return null;
        if (_firstBoot) {
            string warnningMessage = "THIS GAME IS FREE TO PLAY, BUT YOU CAN CHOOSE TO PAY FOR SOME EXTRA THINGS. YOU CAN DISABLE IN-APP PURCHASING BY ADJUSING YOUR DEVICE SETTINGS.";
            string buttonText = "Continue"; 

            // The popup gets this component and GoToGame's name as a string rather than a
            // delegate, so renaming GoToGame means changing this string too.
            PopupManager.Instance.ShowGeneralPopup (warnningMessage,buttonText, this, "GoToGame");
        } else {
            GoToGame();
        }
    }
    
    // Update is called once per frame
    void Update () {
        
    }

    private void GoToGame()
    {
        if (TutorialManager.Instance.IsTutorialLevelFinish == true) 
        {
            TutorialManager.Instance.IsTutorialLevel = false;
            GameManager.Instance.GotoState (GameManager.State.HOME);
        } 
        else 
        {
            // The tutorial runs as a local single-player match, and the server flag is cleared
            // only when a NetworkManager exists.
            GameManager.Instance.IsSinglePlayer = true;
			if( NetworkManager.Instance )
				NetworkManager.Instance._isServer = false;
            TutorialManager.Instance.IsTutorialLevel = true;
            GameManager.Instance.SelectedStageId = GameManager.Instance.LevelManager.GetTutorialLevel();
            GameManager.Instance.GotoState( GameManager.State.COMBAT);     
        }

    }
}
