/*
 * Checks that Render Color Wheel paints a hue wheel into the circle fitted to the selection. Each
 * painted pixel keeps its source alpha, and pixels outside the circle are left as they were.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class RenderColorWheelTests
    {
        [Fact]
        public void DrawsTheWheelInTheSelectionAndKeepsAlphaAndTheOutside()
        {
            // Centre (10,10), radius 10: white in the middle, red at the right edge at hue 0.
            ColorBgra grey = ColorBgra.FromBgr(100, 100, 100).NewAlpha(120);
            using (Surface src = Host.Filled(21, 21, grey))
            using (Surface dst = Host.Render("107_RenderColorWheelEffect", src))
            {
                // At distance 0 the saturation is 0, so the centre is white, with alpha 120 kept.
                Assert.Equal(ColorBgra.White.NewAlpha(120), dst[10, 10]);
                Assert.Equal(ColorBgra.Red.NewAlpha(120), dst[20, 10]);
                // The corner is about 14.1 from the centre, outside radius 10, so it is copied
                // unchanged.
                Assert.Equal(grey, dst[0, 0]);
            }
        }
    }
}
