/*
 * Checks two analytics paths. IntentionManager reports each match-funnel step once, ignores
 * callbacks for other steps and reports a disconnect according to the state it happened in. A
 * play-time milestone is tracked once, records its step in the profile and is not repeated.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AnalyticsTests : GameTest
    {
        [Fact]
        public void TheMatchFunnelReportsEachStepOnceAndADropByTheStateItHappenedIn()
        {
            GameManager game = Boot.BehindSignatureCheck();
            EngineHost.RunFrame();
            IntentionManager funnel = IntentionManager.Instance;

            // Starting in joiningRoom makes onJoinRoom the step that counts and makes onCreateRoom
            // a mismatch.
            funnel.NetState = IntentionManager.NetworkState.joiningRoom;
            funnel.onCreateRoom(); // a callback of another step is ignored
            funnel.onJoinRoom();
            // The second onJoinRoom must not add a second Lobby_Join_Succeed.
            funnel.onJoinRoom();
            funnel.onEnterCombat();
            funnel.onDisconnect();
            funnel.onDisconnect(); // the state was reset: nothing more to report

            const string sent = "Kontagent.LogEvent(wifi, ";
            // Each wifi event is cut down to the text between the prefix and its last comma,
            // dropping the final argument. For example, "Kontagent.LogEvent(wifi, In_Game_Fail,
            // In_Game_Drop, Disconnected_From_Photon, x)" becomes "In_Game_Fail, In_Game_Drop,
            // Disconnected_From_Photon".
            Assert.Equal(new[]
            {
                "Lobby_Succeed, Match_Succeed, Lobby_Join_Succeed",
                "Lobby_Succeed, Match_Succeed, Match_Start",
                "In_Game_Fail, In_Game_Drop, Disconnected_From_Photon",
            }, PluginCalls.Sent.FindAll(c => c.StartsWith(sent)).ConvertAll(c => c.Substring(sent.Length, c.LastIndexOf(',') - sent.Length)));
        }

        [Fact]
        public void PlayTimeMilestonesAreTrackedOncePerProfile()
        {
            GameManager game = Boot.BehindSignatureCheck();
            // 0.05 seconds short of 900 seconds (15 minutes), so the next few frames cross the
            // milestone and event_15 is tracked.
            game.PlayerProfile.PlayTime = 900f - 0.05f;

            EngineHost.Run(5);

            Assert.Contains("AStats.MobileAppTracking.TrackAction(event_15)", PluginCalls.Sent);
            Assert.Equal(1, game.PlayerProfile.PlayTimeStep);
            // Five more frames must not track the milestone again, because PlayTimeStep has
            // already moved past it.
            EngineHost.Run(5);
            Assert.Single(PluginCalls.Sent, c => c.StartsWith("AStats.MobileAppTracking.TrackAction"));
        }
    }
}
