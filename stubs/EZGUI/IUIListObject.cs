// Stand-in for EZ GUI's IUIListObject (EZ GUI is not on this machine): an item a scroll list holds.
public interface IUIListObject : IUIObject
{
}
