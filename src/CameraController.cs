/*
 * Drives the main game camera each frame from a base framing rig (FeatureCamera), a timed blend
 * between two rigs, an optional skill camera motion on top, and an animation-based shake. The mode
 * flags (PVP, third-role view, arena) pick both the rig that SetDefaultCamera uses and the skill
 * camera list that SetCameraAnimation reads, in that priority. LateUpdate calls UpdateInternal. It
 * first writes the rig's offset relative to the origin, lets the skill camera orbit that offset,
 * and only then adds the target position. Transitions started by SetFeatureCamera end with a
 * SendMessage callback to a chosen object.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    protected Camera _coreCamera;
    Transform thisTransform;

    /// <summary>
    /// When _oldCamera is non-null, a rig transition is in progress. UpdateInternal blends from it
    /// toward _currentCamera and clears it when the blend completes.
    /// </summary>
    protected FeatureCamera _currentCamera;
    protected FeatureCamera _oldCamera;

    #region 2nd Camera
    public FeatureCamera DefaultCamera;
    #endregion

    #region 3rd Camera
    public FeatureCamera The3rdRoleCamera;
    #endregion

    #region Arena Camera
    public FeatureCamera DefaultCamera_Arena;
    #endregion

    #region PVP Camera
    public FeatureCamera PVPCamera;
    #endregion

    public bool Is3rdRoleCameraEnabled
    { get; set; }
    public bool IsCameraArenaEnabled
    { get; set; }
    public bool IsPVPCameraEnabled
    { get; set; }
    public bool IsCameraTransforming
    { get; set; }
    /// <summary>
    /// _timer counts up from zero over _duration seconds of a rig transition, and their ratio is
    /// the blend percent.
    /// </summary>
    protected float _timer;
    protected float _duration;
    /// <summary>
    /// This is the name of the method sent by SendMessage to _callbackTarget when a transition
    /// finishes.
    /// </summary>
    protected string _callbackname = string.Empty;
    protected GameObject _callbackTarget;

    #region Skill Camera
    /// <summary>
    /// This is the active skill camera, or null when none runs. _skillTime holds the seconds since
    /// it started, and _lastSkillCamera is the camera its fade-in blends from.
    /// </summary>
    protected SkillCamera _skillCamera;
    protected float _skillTime;
    protected SkillCamera _lastSkillCamera;
    /// <summary>
    /// This neutral skill camera has zero rotation and radius and is the blend source when no skill
    /// camera was active. Its field of view is kept equal to the current rig's.
    /// </summary>
    protected SkillCamera _defaultSkillCamera;
    public SkillCameraList skillCamera;
    public SkillCameraList skillCameraThe3rdRoleView;
    public SkillCameraList skillCamera_Arena;
    public SkillCameraList skillCamera_PVP;
    public ShakeData shakeData;
    protected ShakeCamera _shakeCamera;
    #endregion

    /// <summary>
    /// This multiplier is read from GameManager in Start and applied to the field of view every
    /// frame, after all other updates.
    /// </summary>
    protected float _fovFactor;
    private UnderWater underWaterEffect;

    protected Animation _preserveEffect;

    public bool IsFullScreenEffectEnabled
    {
        get
        {
            // The getter reports false when the camera has no UnderWater component, and the setter
            // then does nothing.
            return underWaterEffect ? underWaterEffect.IsEnabled : false;
        }

        set
        {
            if (underWaterEffect)
            {
                underWaterEffect.IsEnabled = value;
            }
        }
    }

    /// <summary>
    /// 场景调整角度.
    /// 判断标准：玩家出生点和朝向点的偏移方向，在进
    /// 入副本到开始游戏视口处，把场景的任务调整为
    /// 玩家朝向。
    /// </summary>
    protected float _rotationOffsetAngle;

	protected static CameraController _instance = null;
    /// <summary>
    /// Finds the scene's CameraController on the first call and caches it. OnDestroy clears the
    /// cache, so a later call searches again.
    /// </summary>
    public static CameraController Inst()
    {
        if (_instance == null)
            _instance = FindObjectOfType(typeof(CameraController)) as CameraController;
        return _instance;
    }

    void OnDestroy()
    {
        _instance = null;
    }

    public Camera uiCam;
    public Camera apCam;

    public Camera MainCamera
    {
        get { return _coreCamera; }
    }

    public void StartPreserveEffect()
    {
        _preserveEffect.Play("shake3_loop");
    }

    public void StopPreserveEffect()
    {
        _preserveEffect.Stop();
    }

    /// <summary>
    /// Awake clears every mode flag, so the rig chosen in Start depends only on the PVP setting
    /// read there.
    /// </summary>
    void Awake()
    {
        IsCameraArenaEnabled = false;
        Is3rdRoleCameraEnabled = false;
        IsPVPCameraEnabled = false;
        IsCameraTransforming = false;
        apCam.enabled = false;
    }

    // Use this for initialization
    void Start()
    {
        thisTransform = transform;

        // This must run before SetDefaultCamera below, because the PVP flag decides which rig
        // becomes current.
        if (NetworkManager.Instance.IsPVPEnabled)
        {
            IsPVPCameraEnabled = true;
        }

        if (CombatController.Instance._playerspawn)
        {
            SpawnPointInfo spawnInfo = CombatController.Instance._playerspawn.GetComponent<SpawnPointInfo>();
            if (spawnInfo)
            {
                _rotationOffsetAngle = spawnInfo._spawnFaceToAngle;
            }
        }

        // Requires a child named "cameraeffect" with an Animation component, which
        // StartPreserveEffect and StopPreserveEffect drive.
        _preserveEffect = gameObject.transform.FindChild("cameraeffect").gameObject.GetComponent<Animation>();
        _coreCamera = GetComponentInChildren<Camera>();
        _timer = 0;
        _duration = 1000;

        //add shake camera
        _shakeCamera = new ShakeCamera();
        // Whenever a shake stops, the shake helper returns to the camera animation's default clip.
        _shakeCamera.SetAnim(_coreCamera.gameObject.animation, _coreCamera.gameObject.animation.clip.name);

        // Chooses the starting rig from the flags with no blend. _currentCamera must be set here,
        // because the default skill camera below copies its field of view.
        SetDefaultCamera(true);
        _oldCamera = null;
        _fovFactor = GameManager.Instance.GetFovFactor();

        // Without a skybox, the camera clears to the fog color so the background matches fogged
        // geometry.
        if (RenderSettings.skybox != null)
            _coreCamera.clearFlags = CameraClearFlags.Skybox;
        else
        {
            _coreCamera.clearFlags = CameraClearFlags.Color;
            _coreCamera.backgroundColor = RenderSettings.fogColor;
        }
        int deviceLevel = GameManager.Instance.GetDeviceLevel();
        int lowMask = LayerMask.NameToLayer("LOD_low");
        int highMask = LayerMask.NameToLayer("LOD_high");

        // Removes both LOD layers from the culling mask, then adds exactly one back. Device levels
        // up to 2 render LOD_low and higher levels render LOD_high, so level 2 shows LOD_low only.
        _coreCamera.cullingMask = _coreCamera.cullingMask & ~((1 << lowMask) | (1 << highMask));
        if (deviceLevel <= 2)
        {
            _coreCamera.cullingMask = _coreCamera.cullingMask | (1 << lowMask);
        }
        else
        {
            _coreCamera.cullingMask = _coreCamera.cullingMask | (1 << highMask);
        }
        //create default skill camera
        _defaultSkillCamera = new SkillCamera();
        _defaultSkillCamera._cameraName = "last skill camera";
        _defaultSkillCamera._fadeIn = (0);
        _defaultSkillCamera._last = (0);
        _defaultSkillCamera._fadeOut = (0);
        _defaultSkillCamera._horizontalRotation = (0);
        _defaultSkillCamera._verticalRotation = (0);
        _defaultSkillCamera._radius = (0);
        _defaultSkillCamera._fieldOfView = _currentCamera.FieldOfView;
        _defaultSkillCamera._shakeEffect = string.Empty;
        _defaultSkillCamera._shakeTime = (0);

        // The lookup is by type name and yields null if the camera has no such component.
        underWaterEffect = (UnderWater)_coreCamera.GetComponent("UnderWater");
    }

    //This function will be called after Update() and before Draw()
    void LateUpdate()
    {
        // Keeps the component's enabled state in step with its IsEnabled flag.
        underWaterEffect.enabled = IsFullScreenEffectEnabled;
        // Nothing is positioned until a rig and its target exist, but the shake timer still
        // advances.
        if (_currentCamera != null)
        {
            if (_currentCamera.Target != null)
            {
                UpdateInternal(Time.deltaTime);
            }
        }
        _shakeCamera.Update(Time.deltaTime);
    }

    /// <summary>
    /// Builds the pose in a fixed order. The rig, or a blend of two rigs, writes the position as an
    /// offset from the origin. The skill camera then rotates and extends that offset, and only
    /// after that is the target position added. Adding the target earlier would make the skill
    /// orbit happen around the world origin instead of around the target. PreviewUpdate also calls
    /// this with an explicit time step.
    /// </summary>
    void UpdateInternal(float deltaTime)
    {
        Vector3 finalPos = _currentCamera.Target.position;
        if (_oldCamera == null)
        {
            _currentCamera.UpdateLocal(ref _coreCamera, ref thisTransform);
        }
        else
        {
            // For example, a duration of 2 with 0.5 seconds elapsed gives percent 0.25. Offset,
            // field of view and clip planes are then a quarter of the way to the new rig, and the
            // followed point is a quarter of the way from the old target to the new one.
            _timer += deltaTime;
            float percent = Mathf.Min(_timer / _duration, 1f);

            _currentCamera.UpdateLocal(percent, _oldCamera, ref _coreCamera, ref thisTransform);

            finalPos = Vector3.Lerp(_oldCamera.Target.position, finalPos, percent);
            if (percent >= 1f)
            {
                if (percent > 1f)
                {
                    IsCameraTransforming = false;
                }
                // Clearing _oldCamera ends the blend, so from the next frame the new rig applies
                // directly. The callback fires once, here.
                _oldCamera = null;
                if (_callbackTarget != null && _callbackname != null) _callbackTarget.SendMessage(_callbackname);
            }
        }
        //run skill camera
        if (_skillCamera != null)
        {
            // Skill motion is layered only onto the four standard rigs, not onto other cameras
            // passed to SetFeatureCamera.
            if (_currentCamera == DefaultCamera || _currentCamera == The3rdRoleCamera || _currentCamera == DefaultCamera_Arena || _currentCamera == PVPCamera)
            {
                _skillTime += deltaTime;
                // The skill timeline is fade-in, then a hold of _last seconds, then fade-out. With
                // fadeIn 0.5, last 1 and fadeOut 0.5: at 0.25 s, sTime is -1.25 and percent 0.5
                // blends from the previous skill camera. During the hold, percent stays 1. At 1.75
                // s, sTime is 0.25 and percent falls to 0.5. From 2 s on, the skill camera is
                // cleared and the shake stopped.
                float sTime = _skillTime - _skillCamera._fadeIn - _skillCamera._last;
                if (sTime <= 0f)
                {
                    float percent = Mathf.Min(_skillTime / _skillCamera._fadeIn, 1f);
                    _skillCamera.RunCamera(percent, ref _coreCamera, ref thisTransform, _lastSkillCamera);
                }
                else
                {
                    float percent = 1f - Mathf.Min(sTime / _skillCamera._fadeOut, 1f);
                    _skillCamera.RunCamera(percent, ref _coreCamera, ref thisTransform);

                    if (sTime >= _skillCamera._fadeOut)
                    {
                        _skillCamera = null;
                        _shakeCamera.StopShake();
                    }
                }
            }
        }
        //update target position
        if (!Is3rdRoleCameraEnabled)
        {
            // LookAt runs while the position is still relative, so facing the origin becomes
            // facing the target once finalPos is added.
            thisTransform.LookAt(Vector3.zero);
            thisTransform.position += finalPos;
        }
        else
        {
            // In third-role view the camera keeps its own rotation. Only during a transition does
            // it also turn and orbit toward the spawn-facing angle.
            if (IsCameraTransforming)
            {
                thisTransform.LookAt(Vector3.zero);
                thisTransform.position += finalPos;
                UpdateRotationToFollowPlayer(_timer / _duration);
            }
            else
            {
                thisTransform.position += finalPos;
            }

        }

        // The rig or skill camera wrote a fresh field of view this frame, so the factor is applied
        // once per frame and does not compound.
        _coreCamera.fieldOfView *= _fovFactor;

        //project target to main camera's position
        if (SceneSettings.g_lightInfo != null && SceneSettings.g_lightInfo._projectCamera != null && SceneSettings.g_lightInfo._projectCamera.enabled)
        {
            // Keeps the scene's projection camera node on the followed point.
            SceneSettings.g_lightInfo._projectCamNode.position = finalPos;
        }
    }

    /// <summary>
    /// Turns the camera toward a yaw of _rotationOffsetAngle about world up and orbits its offset
    /// from the target by the same angle, each eased by percent. The offset uses the standard
    /// rotation about the Y axis, and 0.017453292 converts degrees to radians. For example, angle
    /// 90 turns offset (0, 5, -10) into (-10, 5, 0).
    /// </summary>
    public void UpdateRotationToFollowPlayer(float percent)
    {
        Quaternion targetRotation = Quaternion.AngleAxis(_rotationOffsetAngle, Vector3.up);
        thisTransform.rotation = Quaternion.Lerp(thisTransform.rotation, targetRotation, percent);

        Vector3 currentCameraOffsetVector = thisTransform.position - _currentCamera.Target.position;
        float rotationOffsetRadian = 0.017453292f * _rotationOffsetAngle;
        Vector3 newCameraOffsetVector = Vector3.one;
        newCameraOffsetVector.x = currentCameraOffsetVector.x * Mathf.Cos(rotationOffsetRadian) + currentCameraOffsetVector.z * Mathf.Sin(rotationOffsetRadian);
        newCameraOffsetVector.z = -currentCameraOffsetVector.x * Mathf.Sin(rotationOffsetRadian) + currentCameraOffsetVector.z * Mathf.Cos(rotationOffsetRadian);
        newCameraOffsetVector.y = currentCameraOffsetVector.y;

        Vector3 newCameraPosition = _currentCamera.Target.position + newCameraOffsetVector;
        thisTransform.position = Vector3.Lerp(thisTransform.position, newCameraPosition, percent);
    }

    /// <summary>
    /// Records what the new skill camera fades in from: the one still running, or the neutral
    /// default. It then restarts the skill timeline at zero.
    /// </summary>
    public void SetSkillCamera(SkillCamera camera)
    {
        _lastSkillCamera = _skillCamera == null ? _defaultSkillCamera : _skillCamera;
        _skillCamera = camera;
        _skillTime = 0f;
    }

    /// <summary>
    /// Picks the list by mode, in the order PVP, third-role view, arena, default. Any running shake
    /// is stopped first. An entry with a negative _fadeIn only shakes and leaves the current skill
    /// motion alone, and an empty _shakeEffect means no shake.
    /// </summary>
    public void SetCameraAnimation(int index)
    {
        SkillCamera camera;

        if (IsPVPCameraEnabled)
        {
            camera = skillCamera_PVP._skillCameraList[index];
        }
        else if (!Is3rdRoleCameraEnabled)
        {
            if (!IsCameraArenaEnabled)
                camera = skillCamera._skillCameraList[index];
            else
                camera = skillCamera_Arena._skillCameraList[index];
        }
        else
        {
            camera = skillCameraThe3rdRoleView._skillCameraList[index];
        }

        _shakeCamera.StopShake();
        if (camera._fadeIn >= 0)
        {
            SetSkillCamera(camera);
        }
        if (camera._shakeEffect != string.Empty)
        {
            _shakeCamera.Shake(camera._shakeEffect, camera._shakeTime, 1);
        }
    }

    /// <summary>
    /// Takes the first entry with a matching name from the same list SetCameraAnimation will use,
    /// so the index refers to the right list. Logs an error if no entry matches.
    /// </summary>
    public void SetCameraAnimationByName(string cameraName)
    {
        int index = 0;
        bool found = false;
        SkillCameraList cameraList;
        if (IsPVPCameraEnabled)
        {
            cameraList = skillCamera_PVP;
        }
        else if (!Is3rdRoleCameraEnabled)
        {
            if (!IsCameraArenaEnabled)
                cameraList = skillCamera;
            else
                cameraList = skillCamera_Arena;
        }
        else
        {
            cameraList = skillCameraThe3rdRoleView;
        }

        for (int i = 0; i < cameraList._skillCameraList.Length; i++)
        {
            if (cameraList._skillCameraList[i]._cameraName == cameraName)
            {
                index = i;
                found = true;
                break;
            }
        }
        if (found)
        {
            SetCameraAnimation(index);
        }
        else
        {
            Debug.LogError("Skill camera [" + cameraName + "] is not exist!");
        }
    }

    /// <summary>
    /// Jumps the skill timeline to the start of its fade-out, so the camera eases back over
    /// _fadeOut instead of snapping.
    /// </summary>
    public void FinishCameraAnimation()
    {
        if (_skillCamera != null)
        {
            _skillTime = _skillCamera._fadeIn + _skillCamera._last;
        }
        _shakeCamera.StopShake();
    }

    /// <summary>
    /// forceFaceToTarget matters only in third-role view, where it sets a yaw of -45 degrees about
    /// the target root's up axis. The other modes get their orientation from LookAt in
    /// UpdateInternal.
    /// </summary>
    public void SetDefaultCamera(bool forceFaceToTarget)
    {
        if (IsPVPCameraEnabled)
        {
            _currentCamera = PVPCamera;
        }
        else if (Is3rdRoleCameraEnabled)
        {
            _currentCamera = The3rdRoleCamera;
            //adjust camera direction when player view is enabled
            if (forceFaceToTarget)
            {
                Quaternion rotation = Quaternion.AngleAxis(-45, The3rdRoleCamera.Target.root.up);
                thisTransform.rotation = rotation;
            }
        }
        else if (IsCameraArenaEnabled)
        {
            _currentCamera = DefaultCamera_Arena;
        }
        else
        {
            _currentCamera = DefaultCamera;
        }
    }

    /// <summary>
    /// Starts a timed blend from the current rig to camera, or to the mode's default rig when
    /// camera is null. If the rig is already current, nothing happens and no callback is sent.
    /// duration is in seconds, since _timer accumulates Time.deltaTime.
    /// </summary>
    public void SetFeatureCamera(FeatureCamera camera, float duration, GameObject target, string CALLBACK)
    {
        if (_currentCamera == camera) return;

        _oldCamera = _currentCamera;

        if (camera == null)
        {
            SetDefaultCamera(false);
        }
        else
        {
            _currentCamera = camera;
        }

        _duration = duration;
        _timer = 0f;
        _callbackTarget = target;
        _callbackname = CALLBACK;
    }

    public void PreviewSkillCamera(int index)
    {
        // This entry point previews a skill camera, and SkillCameraEditorScene calls it.
        // PreviewUpdate below advances the pose by a step the caller supplies.
        SetCameraAnimation(index);
    }

    public void PreviewUpdate(float deltaTime)
    {
        UpdateInternal(deltaTime);
    }

    /// <summary>
    /// All four standard rigs follow the same target, so switching modes never leaves the camera
    /// without one.
    /// </summary>
    public void SetTarget(Transform target)
    {
        DefaultCamera.Target = target;
        DefaultCamera_Arena.Target = target;
        The3rdRoleCamera.Target = target;
        PVPCamera.Target = target;
    }

    public void ChangeToThe3rdRoleView(int interval)
    {
        // The flags are set before the blend starts, so UpdateInternal and SetCameraAnimation see
        // the new mode during the transition. This object is the callback target, so
        // OnThe3rdRoleViewChanged runs when the blend ends.
        Is3rdRoleCameraEnabled = true;
        IsCameraTransforming = true;
        CameraController.Inst().SetFeatureCamera(CameraController.Inst().The3rdRoleCamera, interval, gameObject, "OnThe3rdRoleViewChanged");
    }

    public void ChangeToDefaultView(int interval)
    {
        Is3rdRoleCameraEnabled = false;
        CameraController.Inst().SetFeatureCamera(CameraController.Inst().DefaultCamera, interval, gameObject, "OnDefaultViewChanged");
    }
    public void ChangeToDefaultArenaView(int interval)
    {
        Is3rdRoleCameraEnabled = false;
        CameraController.Inst().SetFeatureCamera(CameraController.Inst().DefaultCamera_Arena, interval, gameObject, "OnDefaultViewArenaChanged");
    }

    public void ChangeToDefaultPVPView(int interval)
    {
        Is3rdRoleCameraEnabled = false;
        // The PVP flag takes priority over the others, both in SetDefaultCamera and in choosing
        // the skill list.
        IsPVPCameraEnabled = true;
        CameraController.Inst().SetFeatureCamera(CameraController.Inst().PVPCamera, interval, gameObject, "OnDefaultViewPVPChanged");
    }

    /// <summary>
    /// Player input is turned back on only when the transition into third-role view completes. Each
    /// of these callbacks sets the neutral skill camera's field of view to that of the rig now in
    /// use.
    /// </summary>
    void OnThe3rdRoleViewChanged()
    {
        CombatController.Instance.PlayerAcceptInput = true;
        _defaultSkillCamera._fieldOfView = _currentCamera.FieldOfView;
    }

    void OnDefaultViewChanged()
    {
        _defaultSkillCamera._fieldOfView = _currentCamera.FieldOfView;
    }
    void OnDefaultViewArenaChanged()
    {
        _defaultSkillCamera._fieldOfView = _currentCamera.FieldOfView;
    }

    void OnDefaultViewPVPChanged()
    {
        _defaultSkillCamera._fieldOfView = _currentCamera.FieldOfView;
    }
}
