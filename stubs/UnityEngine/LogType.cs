// Stand-in for UnityEngine's LogType (the engine is not on this machine): the kind of a log line passed to a
// registered log callback.
namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }
}
