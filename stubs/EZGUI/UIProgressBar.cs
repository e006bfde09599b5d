// Stand-in for EZ GUI's UIProgressBar (EZ GUI is not on this machine): a bar that keeps its progress value.
public class UIProgressBar : AutoSpriteControlBase
{
    public float Value;
}
