/*
 * Steps an FPSCounter at 1/60 s and checks that its text is left alone for the first 60 frames,
 * then reads "FPS: " plus the count of frames run, between 60 and 62, and does the same again for
 * the next window.
 */
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class FpsCounterTests : SceneTest
    {
        [Fact]
        public void ShowsTheFramesRunInEachSecond()
        {
            var counter = Add<FPSCounter>();
            var text = counter.gameObject.AddComponent<TMP_Text>();
            text.text = "-";
            Host.Set(counter, "counterText", text);

            Run(1, 1 / 60f);
            Assert.Equal("-", text.text);

            var frames = 60 + StepUntil(() => text.text != "-", 1 / 60f);
            Assert.InRange(frames, 60, 62);
            Assert.Equal("FPS: " + frames, text.text);

            text.text = "-";
            frames = StepUntil(() => text.text != "-", 1 / 60f);
            Assert.InRange(frames, 60, 62);
            Assert.Equal("FPS: " + frames, text.text);
        }
    }
}
