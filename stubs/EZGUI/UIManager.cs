// Stand-in for EZ GUI's UIManager (EZ GUI is not on this machine): the scene's UI input manager: its UI cameras,
// the camera rays are cast from, and whether input is blocked. mainCamera is the first UI camera (the scene's main
// camera while there is none).
using UnityEngine;

public class UIManager : MonoBehaviour
{
    public static UIManager instance;
    public static bool _padCtrlEnabled;

    public EZCameraSettings[] uiCameras = new EZCameraSettings[] { new EZCameraSettings() };
    public Camera rayCamera;
    public bool blockInput;

    public static Camera mainCamera
    {
        get
        {
            if (instance != null && instance.uiCameras != null && instance.uiCameras.Length > 0
                && instance.uiCameras[0] != null && instance.uiCameras[0].camera != null)
            {
                return instance.uiCameras[0].camera;
            }
            return Camera.main;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public void ReplaceCamera(int index, Camera cam)
    {
        uiCameras[index].camera = cam;
    }
}
