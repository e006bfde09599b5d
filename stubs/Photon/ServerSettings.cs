// Stand-in for Photon PUN's ServerSettings (PUN is not on this machine): the server address and application id a
// client connects with.
using UnityEngine;

public class ServerSettings : ScriptableObject
{
    public string ServerAddress = "";
    public string AppID = "";
}
