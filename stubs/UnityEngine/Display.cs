// Stand-in for the engine's Display (the engine is not on this machine): the device's one screen, no external
// display is ever connected. Kept outside the UnityEngine namespace, where src's caller finds it.
using UnityEngine;

public class Display
{
    public static Display main = new Display();
    public static Display[] displays = new Display[] { main };

    public RenderBuffer colorBuffer;
    public RenderBuffer depthBuffer;

    public int systemWidth { get { return Screen.width; } }
    public int systemHeight { get { return Screen.height; } }

    public void SetRenderingResolution(int width, int height)
    {
    }
}
