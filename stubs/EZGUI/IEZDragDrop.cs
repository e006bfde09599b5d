// Stand-in for EZ GUI's IEZDragDrop (EZ GUI is not on this machine): what an input handler reads off the object a
// pointer event targets: the data the game attached to it.
public interface IEZDragDrop
{
    object Data { get; set; }
}
