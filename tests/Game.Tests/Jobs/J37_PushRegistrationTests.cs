/*
 * Starts the local push server before booting, then pumps HTTP until a registration arrives. It
 * checks that exactly one registration was recorded, with the device token, the MAC id, an app id
 * prefixed "production:" and a single tag holding the system language.
 */
using System.Collections;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J37: at start ZenmetorPushManager registers the device's push token with the push server.</summary>
    public class J37_PushRegistrationTests : GameTest
    {
        [Fact]
        public void TheDeviceIsRegisteredWithItsTokenOnThePushServer()
        {
            // The server must already be listening when boot runs, or the registration sent at
            // startup has nowhere to go.
            GameServer.Start(GameServer.DefaultPort);
            try
            {
                Boot.BehindSignatureCheck();
                Http.RunUntil(() => GameServer.PushRegistrations.Length > 0);

                Hashtable registration = Assert.Single(GameServer.PushRegistrations);
                Assert.Equal(PushNotifications.GetInstance().GetDeviceToken(), registration["token"]);
                Assert.Equal(GetUserInfo.GetMacaddress(), registration["mac_id"]);
                Assert.Equal("production:" + EW_CONST.PRODUCT_ID, registration["app_id"]);
                // Tags must hold exactly one entry, and that entry must equal the current system
                // language.
                Assert.Equal(LanguageTextManager.CurSystemLang, Assert.Single((ArrayList)registration["tags"]));
            }
            finally
            {
                GameServer.Stop();
            }
        }
    }
}
