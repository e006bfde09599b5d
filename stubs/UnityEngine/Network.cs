// Stand-in for UnityEngine's legacy Network (the engine is not on this machine): local only. This process is the
// only player; no connection is ever made, so the connection list stays empty and the tests report a directly
// connectable address. View IDs are handed out in order.
namespace UnityEngine
{
    public static class Network
    {
        static int s_LastViewID;

        public static NetworkPlayer player
        {
            get { return new NetworkPlayer(); }
        }

        public static NetworkPlayer[] connections
        {
            get { return new NetworkPlayer[0]; }
        }

        public static double time
        {
            get { return Time.s_RealTime; }
        }

        public static int maxConnections { get; set; }

        public static bool isMessageQueueRunning { get; set; } = true;

        public static NetworkViewID AllocateViewID()
        {
            s_LastViewID++;
            return new NetworkViewID(s_LastViewID);
        }

        public static ConnectionTesterStatus TestConnection()
        {
            return ConnectionTesterStatus.PublicIPIsConnectable;
        }

        public static ConnectionTesterStatus TestConnectionNAT()
        {
            return ConnectionTesterStatus.PublicIPIsConnectable;
        }

        public static bool HavePublicAddress()
        {
            return true;
        }

        public static int GetLastPing(NetworkPlayer player)
        {
            return 0;
        }

        public static int GetAveragePing(NetworkPlayer player)
        {
            return 0;
        }

        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            return NetworkConnectionError.NoError;
        }

        public static NetworkConnectionError Connect(string GUID)
        {
            return NetworkConnectionError.NoError;
        }

        public static void SetSendingEnabled(int group, bool enabled)
        {
        }
    }
}
