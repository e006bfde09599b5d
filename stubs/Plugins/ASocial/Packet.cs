// Stand-in for the vendor's ASocial Packet (a message between the players of a real-time room: target object,
// component, method and arguments): packets are built and read as the plugin's are; with no room (not signed in,
// see PlayGameServices) a sent packet reaches no one; like the other plugin calls it is recorded in PluginCalls.Sent.
using System;

namespace Zenmetor.Plugins.ASocial
{
    public class Packet
    {
        private readonly string _participantID;
        private readonly string _gameObjectName;
        private readonly string _componentName;
        private readonly string _methodName;
        private readonly string _ownerIdentifier;
        private readonly object[] _parameters;

        private Packet(string participantID, string gameObjectName, string componentName, string methodName,
                       string ownerIdentifier, object[] parameters)
        {
            _participantID = participantID;
            _gameObjectName = gameObjectName;
            _componentName = componentName;
            _methodName = methodName;
            _ownerIdentifier = ownerIdentifier;
            _parameters = parameters ?? new object[0];
        }

        public static Packet BuildPacketToWrite(string participantID, string gameObjectName, string componentName,
                                                string methodName, params object[] args)
        {
            return new Packet(participantID, gameObjectName, componentName, methodName, null, args);
        }

        /// <summary>A packet for a network-synced object, queued per owner (guid) on the receiving side.</summary>
        public static Packet BuildPacketToWriteForNetworkSyncObject(string participantID, string gameObjectName,
                                                                    string componentName, string methodName,
                                                                    string guid, params object[] args)
        {
            return new Packet(participantID, gameObjectName, componentName, methodName, guid, args);
        }

        public string GetParticipantsID()
        {
            return _participantID;
        }

        public string GetGameObjectName()
        {
            return _gameObjectName;
        }

        public string GetComponentName()
        {
            return _componentName;
        }

        public string GetMethodName()
        {
            return _methodName;
        }

        public object[] GetParameters()
        {
            return _parameters;
        }

        public string NetworkOwnerIdentifier()
        {
            return _ownerIdentifier;
        }

        /// <summary>No room is joined, so there is no peer to deliver to; the send is recorded.</summary>
        public void SendPacket(bool reliable = true)
        {
            object[] call = new object[3 + _parameters.Length];
            call[0] = _gameObjectName;
            call[1] = _componentName;
            call[2] = _methodName;
            Array.Copy(_parameters, 0, call, 3, _parameters.Length);
            PluginCalls.Record("Packet.SendPacket", call);
        }
    }

    public class ReceivedPacketEventArgs : EventArgs
    {
        private readonly Packet _packet;

        public ReceivedPacketEventArgs(Packet packet)
        {
            _packet = packet;
        }

        public Packet GetPacket()
        {
            return _packet;
        }
    }
}
