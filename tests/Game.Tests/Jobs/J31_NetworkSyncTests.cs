using System.Reflection;
using UnityEngine;
using Xunit;
using Zenmetor.Plugins.ASocial;

namespace Game.Tests
{
    // In-match synchronisation over the VALMELOR room (the live transport). No room can be joined on this machine
    // (not signed in), so a packet that one player's code sends (recorded in PluginCalls.Sent) is handed to the
    // receiving side's plugin callback, VALMELORNetworkManager.onReveivedPacket, as the other player's plugin does.
    public class J31_NetworkSyncTests : GameTest
    {
        const string Stage = "tower_01_level_01_normal";

        static void Receive(Packet packet)
        {
            typeof(VALMELORNetworkManager).GetMethod("onReveivedPacket", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(VALMELORNetworkManager.Instance, new object[] { null, new ReceivedPacketEventArgs(packet) });
        }

        // The host's start (NetworkManager.StartLevel's packet: stage and bullet seed) reaches the partner at HOME:
        // the partner joins the match and loads the host's level.
        [Fact]
        public void TheHostsStartBringsThePartnerIntoTheLevel()
        {
            GameManager game = CombatScene.Home(null);
            Assert.False(VALMELORNetworkManager.Instance.IsMultiplayerMode);

            Receive(Packet.BuildPacketToWrite(null, VALMELORNetworkManager.gameObjectName, typeof(NetworkManager).FullName,
                "OnNetworkLoadedLevel", Stage, 42f));

            Assert.Equal(VALMELORNetworkManager.Lobby_Status.IN_A_MATCH, VALMELORNetworkManager.Instance.MP_Lobby_Status);
            Assert.Equal(Stage, game.SelectedStageId);
            CombatScene.RunUntil(() => Application.loadedLevelName == "tower_01_scene_01");
            Assert.Equal(GameManager.State.COMBAT, game.CurrentState);
        }

        // Both receivers of the host's start keep its bullet seed (the partner's own differs), so both
        // players' bullet pools (CombatController.Begin) draw the same rolls.
        [Fact]
        public void BothReceiversKeepTheHostsBulletSeed()
        {
            CombatScene.Home(null);
            CombatController.BULLET_RANDOM_SEED = 1f;
            NetworkManager.Instance.PhotonView.RPC("OnRPCNetworkLoadedLevel", PhotonTargets.AllBuffered, Stage, 777f);
            Assert.Equal(777f, CombatController.BULLET_RANDOM_SEED);

            CombatController.BULLET_RANDOM_SEED = 1f;
            Receive(Packet.BuildPacketToWrite(null, VALMELORNetworkManager.gameObjectName, typeof(NetworkManager).FullName,
                "OnNetworkLoadedLevel", Stage, 888f));
            Assert.Equal(888f, CombatController.BULLET_RANDOM_SEED);
        }

        // The co-op summary's lobby button tells the partner: the quit goes to CombatController, whose
        // OnRPCRemoteQuit answers it.
        [Fact]
        public void LeavingForTheLobbyTellsThePartnersCombatController()
        {
            CombatController combat = CombatScene.Enter(Stage);
            CombatScene.InMatch();
            PluginCalls.Sent.Clear();

            HomeScene.Tap(MultiSummaryController.Instance._leftButton);

            Assert.Contains("Packet.SendPacket(CombatController, CombatController, OnRPCRemoteQuit)", PluginCalls.Sent);
            PluginCalls.Sent.Clear();
            Receive(Packet.BuildPacketToWrite(null, "CombatController", "CombatController", "OnRPCRemoteQuit"));
            Assert.Contains("Packet.SendPacket(CombatController, CombatController, OnRPCReceivedRemoteQuitResponse)", PluginCalls.Sent);
        }

        // The host's random buff point (rolled by its RndBuffMgr) activates on the partner's side too.
        [Fact]
        public void TheHostsRandomBuffReachesThePartner()
        {
            BuffData attackUp = new BuffData { type = EW_BUFFER_TYPE.ATTACK, data = 0.5f, duration = 10f, weight = 1 };
            CombatScene.Enter(Stage);
            CombatScene.InMatch();
            CombatScene.BuffArea(0, 1, attackUp);
            const string sent = "Packet.SendPacket(rndBuff_0, RndBuffMgr, OnRPCActiveRndBuff, 0, 0, 0)";
            CombatScene.RunUntil(() => PluginCalls.Sent.Contains(sent));
            Assert.Contains(sent, PluginCalls.Sent);

            // The partner's side: the same level, its own countdown far off.
            EngineHost.Reset();
            CombatController partner = CombatScene.Enter(Stage);
            RndBuffMgr area = CombatScene.BuffArea(0, 1, attackUp);
            area.reactiveIntervalMin = area.reactiveIntervalMax = 100f;
            EngineHost.RunFrame();
            BoxCollider point = area.GetComponentInChildren<BoxCollider>();
            Receive(Packet.BuildPacketToWrite(null, "rndBuff_0", "RndBuffMgr", "OnRPCActiveRndBuff", 0, 0, 0));
            CombatScene.RunUntil(() => point.enabled);
            Assert.True(point.enabled);
        }
    }
}
