using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class CalliColorEffectTests
    {
        [Fact]
        public void DrawsTheLinesThroughTheControlPointsInThePrimaryColour()
        {
            // Four control points on row 50 of a 100-pixel box and no spread: one straight
            // Bezier from (20, 50) to (80, 50) in the primary colour over a copy of the source.
            using (Surface src = Host.Filled(100, 100, ColorBgra.White))
            using (Surface dst = Host.Render("017_CalliColorEffect", null, src, new StartOptions { PrimaryColor = ColorBgra.Red },
                "Amount1=1", "Amount2=-0.6,0", "Amount3=-0.2,0", "Amount4=0.2,0", "Amount5=0.6,0",
                "Amount7=0", "Amount8=3", "Amount9=Amount9Option4"))
            {
                Assert.Equal(ColorBgra.Red, dst[50, 50]);
                Assert.Equal(ColorBgra.White, dst[50, 40]);
                Assert.Equal(ColorBgra.White, dst[10, 50]);
            }
        }
    }
}
