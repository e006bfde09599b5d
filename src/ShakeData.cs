/// <summary>
/// Camera shake settings of the camera controller.
/// </summary>
[System.Serializable]
public class ShakeData
{
}
