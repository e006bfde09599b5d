/*
 * Queues two notices and steps frames to check that the first stays on screen through its time and
 * gap before the second replaces it. The queue is empty at the end.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>In-game notices: NotificationConfig's queue shown one at a time by NotificationControl.</summary>
    public class NotificationTests : GameTest
    {
        [Fact]
        public void NoticesShowInTurnEachForItsTimeThenAGap()
        {
            // Empties the static queue so notices left by other tests don't show first.
            while (NotificationConfig.next() != null) { }
            NotificationControl control = HomeScene.Add<NotificationControl>();

            NotificationConfig.createNotification("first", 1f);
            NotificationConfig.createNotification("second", 1f);

            EngineHost.Run(2);
            Assert.Equal("first", control._messageText.Text);
            EngineHost.Run(40);                 // 1 s shown, then the 0.5 s gap
            Assert.Equal("first", control._messageText.Text);
            EngineHost.Run(15);
            Assert.Equal("second", control._messageText.Text);
            Assert.Null(NotificationConfig.next());
        }
    }
}
