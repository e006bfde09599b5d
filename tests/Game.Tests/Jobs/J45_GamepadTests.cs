using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J45_GamepadTests : GameTest
    {
        [Fact]
        public void WithAPadConnectedAStepDownMovesTheMenuHighlightToTheButtonBelow()
        {
            HomeScene.Enter();

            // A menu panel: two buttons, one above the other, linked for the pad.
            GameObject panel = new GameObject("menu");
            panel.SetActive(false);
            ButtonLink top = Button(panel, "top");
            ButtonLink bottom = Button(panel, "bottom");
            top._down = bottom;
            bottom._up = top;
            HandControl hand = panel.AddComponent<HandControl>();
            hand._defaultBtn = top;
            hand._listBtns = new ButtonLink[0];
            panel.SetActive(true);

            GamePadManager.Instance.GamePadEnabled = true;
            IGMPadCtrlManager.Instance.CurPadCtrl = hand;
            EngineHost.RunFrame();
            Assert.True(IGMPadCtrlManager.Instance.PadCtrlEnabled);
            Assert.Same(top, hand.SelectedBtn);

            // The stick held down: the pad manager applies the step at the end of the frame.
            IGMPadCtrlManager.Instance.moveDown = true;
            EngineHost.RunFrame();

            Assert.Same(bottom, hand.SelectedBtn);
            Assert.False(IGMPadCtrlManager.Instance.moveDown);
        }

        static ButtonLink Button(GameObject panel, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = panel.transform;
            go.AddComponent<UIButton>();
            return go.AddComponent<ButtonLink>();
        }
    }
}
