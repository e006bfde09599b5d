// Stand-in for EZ GUI's UIPanel (EZ GUI is not on this machine): the common panel; all it does is UIPanelBase's.
public class UIPanel : UIPanelBase
{
}
