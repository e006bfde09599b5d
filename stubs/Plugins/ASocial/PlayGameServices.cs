// Stand-in for the vendor's ASocial PlayGameServices plugin (Google Play Games sign-in, cloud save, real-time
// rooms, achievements, leaderboards): Play services are not on this machine, so it answers "not signed in": a
// sign-in request fails (onConnectionToVALMELORFailed on a later frame), nothing is saved to or loaded from the
// cloud, and no room is ever made or joined. The local participant, alone, holds its own (absent) room.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.Plugins.ASocial
{
    public static class PlayGameServices
    {
        public class Participant
        {
            public string ParticipantID;
            public string DisplayName;
            public int ParticipantIndex;
            public bool IsRoomCreator;
            public Texture2D ProfilePictureThumbnail;
        }

        private static int _roomVariant;

        public static event EventHandler onConnectedToVALMELORHandler;
        public static event EventHandler onConnectionToVALMELORFailed;
        public static event EventHandler onDisconnectedFromVALMELORHandler;
        public static event EventHandler onRoomCreatedHandler;
        public static event EventHandler onRoomConnectedHandler;
        public static event EventHandler onConnectedToRoomHandler;
        public static event EventHandler onDisconnectedFromRoomHandler;
        public static event EventHandler onJoinedRoomHandler;
        public static event EventHandler onLeftRoomHandler;
        public static event EventHandler onPeerLeftHandler;
        public static event EventHandler onPeersConnectedHandler;
        public static event EventHandler onPeersDisconnectedHandler;
        public static event EventHandler onPoorConnectivityDiconnectFromMatchHandler;
        public static event EventHandler onUserCancelledInvitingFriendsHandler;
        public static event EventHandler onUserCancelledAccpetingInviteHandler;
        public static event EventHandler onCloudConflictHandler;
        public static event EventHandler onCloudLoadSuccessHandler;
        public static event EventHandler onCloudLoadNoDataHandler;
        public static event EventHandler onCloudLoadNetworkErrorHandler;
        public static event EventHandler onCloudLoadNetworkErrorNoDataHandler;

        public static bool IsSignedIn
        {
            get { return false; }
        }

        /// <summary>Not signed in: no player id.</summary>
        public static string ParticipantID
        {
            get { return null; }
        }

        /// <summary>No room: no one else.</summary>
        public static readonly List<Participant> Participants = new List<Participant>();

        public static bool IsPlayServicesSupportedOnDevice()
        {
            return false;
        }

        public static void Init(bool enableCloudSave, bool enableMultiplayer, int cloudSlot)
        {
            PluginCalls.Record("PlayGameServices.Init");
        }

        public static void SignIn()
        {
            PluginCalls.Record("PlayGameServices.SignIn");
            PluginDispatcher.Later(delegate
            {
                if (onConnectionToVALMELORFailed != null)
                    onConnectionToVALMELORFailed(null, EventArgs.Empty);
            });
        }

        public static void SignOut()
        {
        }

        public static void DisplaySignInPrompt()
        {
        }

        public static string GetDisplayName()
        {
            return null;
        }

        public static string GetPlayerID()
        {
            return null;
        }

        public static Participant GetLocalParticipant()
        {
            Participant local = new Participant();
            local.IsRoomCreator = true;
            return local;
        }

        public static string GetRoomCreatorID()
        {
            return null;
        }

        public static void SetRoomVariant(int variant)
        {
            _roomVariant = variant;
        }

        public static int GetRoomVariant()
        {
            return _roomVariant;
        }

        public static void AutoMatch(int minPlayers, int maxPlayers)
        {
        }

        public static void SendInvites(int minPlayers, int maxPlayers)
        {
        }

        public static void ViewInvites()
        {
        }

        public static void LeaveMatch()
        {
        }

        public static void SaveToCloud(byte[] data)
        {
        }

        public static void LoadFromCloud()
        {
        }

        public static byte[] GetcloudSave()
        {
            return null;
        }

        public static byte[] GetCloudSaveServerData()
        {
            return null;
        }

        public static void ResolveConflict(bool useServerData)
        {
        }

        public static void UpdateProgress(string achievementId, float percent)
        {
        }

        public static void ShowAchievements()
        {
        }

        public static void ShowLeaderboards()
        {
        }
    }
}
