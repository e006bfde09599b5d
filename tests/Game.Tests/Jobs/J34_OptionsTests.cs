/*
 * Builds an options screen in the home scene, supplying the child objects its tab setup looks up
 * by name, and lets it start over two frames. It then taps the notification switch twice. Each tap
 * must flip the button state, store "true" or "false" under the AndroidNotifications preference
 * and send a matching SetEnabled call to the notification plugin.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J34: the options screen's notification switch turns local notifications on and off and keeps the choice.</summary>
    public class J34_OptionsTests : GameTest
    {
        [Fact]
        public void TheNotificationSwitchSetsThePluginAndKeepsTheChoice()
        {
            Boot.BehindSignatureCheck();
            // The callback adds the objects the controller expects before EngineHost.Run lets the
            // controller start.
            OptionsController options = HomeScene.Add<OptionsController>(o =>
            {
                // The tab layout SetupTabs finds by path.
                GameObject tabs = Child(o.gameObject, "TabsOptions");
                Child(tabs, "TabICloud");
                Child(tabs, "TabAbout");
                GameObject panel4 = Child(tabs, "Panel4");
                Child(panel4, "iCloudText1").AddComponent<SpriteText>();
                Child(panel4, "iCloudText2").AddComponent<SpriteText>();
                // The save and load buttons each get a SpriteText child named "text" and a
                // reference to it.
                o._saveGame.spriteText = Child(o._saveGame.gameObject, "text").AddComponent<SpriteText>();
                o._loadGame.spriteText = Child(o._loadGame.gameObject, "text").AddComponent<SpriteText>();
            });
            EngineHost.Run(2);
            Assert.Equal(1, options._notificationButton.StateNum);          // nothing chosen yet: off

            // Clearing the recorded plugin calls means a SetEnabled call found later came from a
            // tap, not from startup.
            PluginCalls.Sent.Clear();
            HomeScene.Tap(options._notificationButton);
            Assert.Equal(0, options._notificationButton.StateNum);
            Assert.Equal("true", PlayerPrefs.GetString("AndroidNotifications"));
            Assert.Contains("ANotificationManager.SetEnabled(True)", PluginCalls.Sent);

            HomeScene.Tap(options._notificationButton);
            Assert.Equal(1, options._notificationButton.StateNum);
            Assert.Equal("false", PlayerPrefs.GetString("AndroidNotifications"));
            Assert.Contains("ANotificationManager.SetEnabled(False)", PluginCalls.Sent);
        }

        /// <summary>
        /// Makes an empty object with the given name under a parent, so lookups by path through the
        /// hierarchy can find it.
        /// </summary>
        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go;
        }
    }
}
