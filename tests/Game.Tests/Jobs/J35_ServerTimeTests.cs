/*
 * Starts the local game server, has GameManager ask it for the current time and pumps HTTP until
 * GameManager reports a valid server time. It then checks that value against the machine's UTC
 * clock and checks that it stays UTC. After more engine frames it checks that GameManager has
 * moved the value forward with the clock.
 */
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J35: the server's "now", asked over HttpManager's queued, encoded channel, kept and advanced by GameManager.</summary>
    public class J35_ServerTimeTests : GameTest
    {
        [Fact]
        public void TheServerTimeComesBackAndRunsOnWithTheClock()
        {
            GameManager game = Boot.BehindSignatureCheck();
            GameServer.Start(GameServer.DefaultPort);
            try
            {
                Assert.False(game.IsServerTimeValid());
                game.requestServerTime();
                Http.RunUntil(() => game.IsServerTimeValid());

                long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                int server = game.GetRealServerTimeSecondes();
                // Five seconds either way allows for request time and clock skew between the
                // server and the test machine.
                Assert.InRange(server, now - 5, now + 5);
                Assert.Equal(DateTimeKind.Utc, game.GetRealServerTime().Kind);

                EngineHost.Run(90);
                // Two to three seconds of gain allows for where the second boundaries fall across
                // the 90 frames.
                Assert.InRange(game.GetRealServerTimeSecondes(), server + 2, server + 3);
            }
            finally
            {
                // Stopping the server in finally frees the port even when an assertion fails.
                GameServer.Stop();
            }
        }
    }
}
