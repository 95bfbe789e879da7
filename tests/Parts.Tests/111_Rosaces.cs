/*
 * Checks that the Rosaces effect fits its curve to the selection; K = 0 gives a circle drawn in
 * the primary colour.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class RosacesTests
    {
        [Fact]
        public void DrawsTheCurveFittedToTheSelection()
        {
            // K = 0 makes the rose a circle; fitted with the 3-pixel pen, centre 19.5, radius 18.5.
            using (Surface src = Host.Filled(41, 41, ColorBgra.White))
            using (Surface dst = Host.Render("111_Rosaces", null, src, new StartOptions { PrimaryColor = ColorBgra.Red },
                "Q=2", "K=0", "BWidth=3", "AntiA=false"))
            {
                // The rightmost point is at 19.5 + 18.5 = 38 on row 19.
                Assert.Equal(ColorBgra.Red, dst[38, 19]);
                // The top point is at 19.5 − 18.5 = 1 on column 19.
                Assert.Equal(ColorBgra.Red, dst[19, 1]);
                // The centre lies inside the circle, so it stays white.
                Assert.Equal(ColorBgra.White, dst[20, 20]);
                // (3,3) is about 23 from the centre, well outside the radius.
                Assert.Equal(ColorBgra.White, dst[3, 3]);
            }
        }
    }
}
