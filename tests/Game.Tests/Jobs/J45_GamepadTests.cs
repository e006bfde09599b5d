/*
 * Checks pad navigation at home and the pad's attack button in a fight. The first test builds a
 * menu panel with two linked buttons and a HandControl. With no pad connected, neither the stick
 * nor A has any effect. Once a pad connects, GamePadManager and IGMPadCtrlManager both switch on,
 * pushing the stick down moves the highlight to the lower button, and A clicks it. Disconnecting
 * the pad turns pad mode off again. The second test presses the same key in combat and runs until
 * the warrior enters its attack state.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J45_GamepadTests : GameTest
    {
        [Fact]
        public void AtHomeAConnectedPadsStickStepsTheMenuHighlightAndItsAPressesTheSelectedButton()
        {
            HomeScene.Enter();
            // The HOME screens that the pad's A asks about.
            HomeScene.Add<MBoxUIController>();
            // The HOME screens are added before the panel, so the pad's A can find them when it
            // checks them.
            HomeScene.Add<SkillUpgradeController>();

            // A menu panel: two buttons, one above the other, linked for the pad; the lower one opens something.
            GameObject panel = new GameObject("menu");
            // The panel stays inactive while its components are added and linked, so their
            // start-up code runs only at SetActive(true), with every link in place.
            panel.SetActive(false);
            ButtonLink top = Button(panel, "top");
            ButtonLink bottom = Button(panel, "bottom");
            // The links run both ways: down from the top button and up from the bottom one.
            top._down = bottom;
            bottom._up = top;
            Clicks opened = panel.AddComponent<Clicks>();
            UIButton open = bottom.GetComponent<UIButton>();
            // The click is routed by method name to the Clicks component, so its count records
            // each press.
            open.scriptWithMethodToInvoke = opened;
            open.methodToInvoke = "Clicked";
            HandControl hand = panel.AddComponent<HandControl>();
            hand._defaultBtn = top;
            // An empty list leaves the panel with only the default button and its links to
            // navigate.
            hand._listBtns = new ButtonLink[0];
            panel.SetActive(true);
            HomeScene.Show(hand);

            // No pad: the stick and A do nothing.
            Input.SetAxis("Vertical", -1f);
            // Stick and A are both set before a pad exists, so any movement or click here would
            // show pad input being handled without a pad.
            Input.PressKey(KeyCode.JoystickButton0);
            EngineHost.Run(2);
            Assert.False(GamePadManager.Instance.GamePadEnabled);
            Assert.False(IGMPadCtrlManager.Instance.PadCtrlEnabled);
            Assert.Same(top, hand.SelectedBtn);
            Assert.Equal(0, opened.count);

            // Connecting a named joystick is what turns on pad mode in both managers over the next
            // two frames.
            Input.ConnectJoystick("pad");
            EngineHost.Run(2);
            Assert.True(GamePadManager.Instance.GamePadEnabled);
            Assert.True(IGMPadCtrlManager.Instance.PadCtrlEnabled);

            // The stick pushed down: the highlight steps down.
            Input.SetAxis("Vertical", -1f);
            EngineHost.Run(3);
            Assert.Same(bottom, hand.SelectedBtn);

            // Centring the stick before pressing A keeps the highlight on the bottom button while
            // the press is handled.
            Input.SetAxis("Vertical", 0f);
            Input.PressKey(KeyCode.JoystickButton0);
            EngineHost.Run(2);
            Assert.Equal(1, opened.count);

            Input.ConnectJoystick(null);
            // One frame is enough for GamePadManager to notice the pad is gone.
            EngineHost.RunFrame();
            Assert.False(GamePadManager.Instance.GamePadEnabled);
        }

        [Fact]
        public void InAFightThePadButtonMappedToAttackPutsTheWarriorIntoItsAttack()
        {
            CombatController combat = CombatScene.Enter("tower_01_level_01_normal");
            PlayerWarrior player = combat.PlayerController;
            Input.ConnectJoystick("pad");
            EngineHost.Run(2);

            Input.PressKey(KeyCode.JoystickButton0);
            // RunUntil keeps running combat frames until the warrior's state becomes attack.
            CombatScene.RunUntil(() => player.CurrentState == (short)EW_STATE_LIST.STATE_ATTACK);

            Assert.Equal((short)EW_STATE_LIST.STATE_ATTACK, player.CurrentState);
        }

        /// <summary>
        /// Creates a child holding a UIButton and a ButtonLink and returns the link, which is what
        /// the navigation fields point at.
        /// </summary>
        static ButtonLink Button(GameObject panel, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = panel.transform;
            go.AddComponent<UIButton>();
            return go.AddComponent<ButtonLink>();
        }

        // What the button opens: it counts its clicks.
        class Clicks : MonoBehaviour
        {
            /// <summary>
            /// Counts the clicks delivered through methodToInvoke.
            /// </summary>
            public int count;
            void Clicked() { count++; }
        }
    }
}
