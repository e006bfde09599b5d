// Stand-in for UnityEngine's AudioType (the engine is not on this machine): the encodings an audio file is read as.
namespace UnityEngine
{
    public enum AudioType
    {
        MPEG = 13
    }
}
