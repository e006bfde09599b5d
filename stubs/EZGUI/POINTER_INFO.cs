// Stand-in for EZ GUI's POINTER_INFO (EZ GUI is not on this machine): one pointer event as a control hands it to its
// input delegate: what happened and to which control.
public struct POINTER_INFO
{
    public enum INPUT_EVENT
    {
        NO_CHANGE,
        TAP
    }

    public INPUT_EVENT evt;
    public IUIObject targetObj;
}
