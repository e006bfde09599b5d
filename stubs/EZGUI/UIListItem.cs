// Stand-in for EZ GUI's UIListItem (EZ GUI is not on this machine): a button that is an item of a scroll list.
public class UIListItem : UIButton, IUIListObject
{
}
