/*
 * Once the controller's default skill list is available, previews the skill camera named in
 * PrevewSkill one time.
 */
using System;
using UnityEngine;

public class SkillCameraEditorScene : MonoBehaviour
{
    public CameraController Controller;
    public String PrevewSkill;

    protected bool isStarted;

    void Start()
    {
        isStarted = false;
    }

    void Update()
    {
        if (!isStarted && Controller != null && Controller.skillCamera != null && Controller.skillCamera._skillCameraList != null)
        {
            // The index comes from the default list, while PreviewSkillCamera reads whichever list
            // the controller's mode flags select.
            int index = Controller.skillCamera.GetIndex(PrevewSkill);
            Controller.PreviewSkillCamera(index);
            isStarted = true;
        }
    }
}
