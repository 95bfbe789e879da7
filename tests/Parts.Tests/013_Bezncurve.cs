using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class BezncurveTests
    {
        [Fact]
        public void DrawsStraightLinesThroughThePointsInThePrimaryColour()
        {
            // Offsets -0.6 and 0.6 of a 100-pixel box put the first two points at (20, 20) and
            // (80, 20): the first segment runs along row 20; the rest of the copy stays white.
            using (Surface src = Host.Filled(100, 100, ColorBgra.White))
            using (Surface dst = Host.Render("013_Bezncurve", null, src, new StartOptions { PrimaryColor = ColorBgra.Red },
                "CurveType=StraightLines", "LineWidth=3", "ShowControlPoints=false", "AntiAlias=false",
                "Orange=-0.6,-0.6", "Red=0.6,-0.6"))
            {
                Assert.Equal(ColorBgra.Red, dst[50, 20]);
                Assert.Equal(ColorBgra.White, dst[50, 50]);
                Assert.Equal(ColorBgra.White, dst[10, 90]);
            }
        }
    }
}
