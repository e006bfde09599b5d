// Stand-in for EZ GUI's IUIObject (EZ GUI is not on this machine): any EZ GUI control, as a pointer event and a list
// hand it out: its GameObject and the data the game attached to it.
using UnityEngine;

public interface IUIObject : IEZDragDrop
{
    GameObject gameObject { get; }
}
