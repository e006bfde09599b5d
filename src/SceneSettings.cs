/*
 * Applies per-scene rendering and audio settings when the object wakes. It sets the skybox, turns
 * fog off on low device levels, publishes itself through a static field and starts background
 * music. BindLightingData does nothing for the light or the camera until CombatController has a
 * player. Once a player exists, it enables the shadow projection camera by shadow level, points
 * the matching OctMap at the player's terrain light and aims the camera controller at the player's
 * camera target node.
 */
using UnityEngine;
using System;

[AddComponentMenu("Scene/SceneSettings")]
public class SceneSettings : MonoBehaviour
{
    public Material _skyBox;

    public bool _lightEnable;
    public Color _startColor;
    public Color _endColor;

    public float radius = 0;

    public bool _isPointLightSource = false;
    public Transform _lightSource;
    public Transform _projectCamNode;
    public Camera _projectCamera;

    public bool _isXRayEnabled = true;
    public bool _isfullScreenEffectEnabled = false;
    public Color _fullScreenEffectColor;

    public string _bgMusicName;

    /// <summary>
    /// Holds the most recently awakened instance. OnDestroy clears it only while it still points to
    /// this object, so destroying an older scene object does not wipe a newer one.
    /// </summary>
    public static SceneSettings g_lightInfo = null;

    void Awake()
    {
        RenderSettings.skybox = _skyBox;
        // Device levels of 2 and below lose fog. The check is skipped when GameManager is absent.
        if (GameManager.Instance != null && GameManager.Instance.GetDeviceLevel() <= 2)
        {
            RenderSettings.fog = false;
        }

        g_lightInfo = this;

        if (SoundManager.Instance != null && _bgMusicName != null && _bgMusicName != string.Empty)
        {
            SoundManager.Instance.PlayBGM(_bgMusicName, 0.7f);
        }
    }

    void OnDestroy()
    {
        if (this == g_lightInfo)
        {
            g_lightInfo = null; 
        }
    }

    public void BindLightingData()
    {
        BindPrerenderCamera();
        BindSpotLightPosition();
        BindCameraTarget();
    }

    void BindSpotLightPosition()
    {
        CombatController combat_ctrl = CombatController.Instance;
        if (combat_ctrl != null)
        {
            GameObject player = combat_ctrl.Player;
            if (player != null)
            {
                Transform terrainLight = player.transform.Find("Terrain Light");
                if (terrainLight != null)
                {
                    int deviceLevel = GameManager.Instance.GetDeviceLevel();
                    // Levels 0 and 1 pick the OctMap named alignedquad, and higher levels pick
                    // sytlebox. Every OctMap receives the light as Target, but only the one whose
                    // name matches stays enabled.
                    string type = deviceLevel <= 1 ? "alignedquad" : "sytlebox";

                    OctMap[] maps = FindObjectsOfType(typeof(OctMap)) as OctMap[];
                    foreach (OctMap oct in maps)
                    {
                        oct.enabled = type.Equals(oct.name);
                        oct.Target = terrainLight;
                    }
                }
            }
        }
    }

    void BindCameraTarget()
    {
        CombatController combat_ctrl = CombatController.Instance;
        if (combat_ctrl != null)
        {
            GameObject player = combat_ctrl.Player;
            if (player != null)
            {
                Transform targetTransform = Utils.GetNode("CameraTarget", player).transform;

                CameraController cameraCtrl = CameraController.Inst();
                if (targetTransform != null && cameraCtrl != null && targetTransform != player)
                {
                    cameraCtrl.SetTarget(targetTransform);
                }
            }
        }
    }

    void BindPrerenderCamera()
    {
        // Shadow level 0 disables the projection camera. Above level 1, outside the dragon level,
        // its orthographic size is scaled by 1.2 on each call, so 10 becomes 12 and a second call
        // gives 14.4.
        int shadowLevel = GameManager.Instance.GetShadowLevel();
        _projectCamera.enabled = shadowLevel > 0;
        if (shadowLevel > 1)
        {
            bool isUnderwater = GameManager.Instance.IsDragonLevel();
            if (isUnderwater == false)
            {
                float defaultVal = _projectCamera.orthographicSize;
                _projectCamera.orthographicSize = defaultVal * 1.2f;
            }
        }
    }
}
