/*
 * Runs the engine for one frame, then fills the MAX channel past the on-screen limit and checks
 * that only its newest lines render. It then switches the shown channel and checks that only that
 * channel's line renders.
 */
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The debug console: a ring buffer per channel, the shown channel's newest lines on screen.</summary>
    public class ConsoleTests : GameTest
    {
        [Fact]
        public void TheConsoleShowsTheNewestLinesOfTheActiveChannel()
        {
            Boot.BehindSignatureCheck();
            EngineHost.Run(1);
            ConsoleManager console = ConsoleManager.Instance;
            int shownLines = GameManager.Instance.LateGameConst.ConsoleMaxShowLine;

            console.OutputToConsole("before opening", EW_OUTPUT_TYPE.MAX);
            console.OpenConsole();
            for (int i = 1; i <= shownLines + 5; i++)
                console.OutputToConsole("line " + i, EW_OUTPUT_TYPE.MAX);
            console.OutputToConsole("elsewhere", EW_OUTPUT_TYPE.NETWORK);

            // RemoveEmptyEntries drops the empty piece left after the trailing newline.
            string[] shown = console._output.text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(shownLines, shown.Length);
            Assert.Equal("(FLURRY)line 6", shown[0]);
            Assert.Equal("(FLURRY)line " + (shownLines + 5), shown[shownLines - 1]);

            console.ActiveOutput = EW_OUTPUT_TYPE.NETWORK;
            Assert.Equal("(NETWORK)elsewhere\n", console._output.text);
        }
    }
}
