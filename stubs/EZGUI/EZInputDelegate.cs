// Stand-in for EZ GUI's EZInputDelegate (EZ GUI is not on this machine): the handler a control calls with each
// pointer event it receives.
public delegate void EZInputDelegate(ref POINTER_INFO ptr);
