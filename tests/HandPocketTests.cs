/*
 * Checks that HandPocket shows its canvas and hit blocker together with hysteresis as the camera
 * turns about the vertical axis: the panel appears only once the cosine of the turn passes 0.7,
 * and disappears only once it falls under 0.6.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class HandPocketTests : SceneTest
    {
        [Fact]
        public void PanelShowsAbove0_7AndHidesOnlyBelow0_6()
        {
            var pocket = Add<HandPocket>();
            var cam = Add<Camera>();
            var canvas = Add<Canvas>();
            var hitBlocker = new GameObject("Blocker");
            canvas.enabled = false;
            Set(pocket, ("cam", cam), ("canvas", canvas), ("hitBlocker", hitBlocker));

            // The dot of the forwards is the cosine of the angle between them.
            bool ShownAt(float degrees)
            {
                cam.transform.rotation = Quaternion.Euler(0, degrees, 0);
                Host.Step(Frame);
                Assert.Equal(canvas.enabled, hitBlocker.activeSelf);
                return canvas.enabled;
            }

            // cos 50° ≈ 0.64 lies between the two thresholds, so it keeps the prior state: hidden
            // at first, shown after 40° (≈ 0.77), and hidden again after 55° (≈ 0.57).
            Assert.False(ShownAt(50));
            Assert.True(ShownAt(40));
            Assert.True(ShownAt(50));
            Assert.False(ShownAt(55));
            Assert.False(ShownAt(50));
        }
    }
}
