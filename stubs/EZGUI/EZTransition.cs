// Stand-in for EZ GUI's EZTransition (EZ GUI is not on this machine): the transition a panel reports to its
// transition delegates; panels here move in and out at once, so it carries nothing.
public class EZTransition
{
}
