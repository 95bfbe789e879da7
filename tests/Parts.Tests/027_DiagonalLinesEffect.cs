using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class DiagonalLinesEffectTests
    {
        [Fact]
        public void DrawsStripesOfTheBrushWidthEveryInterval()
        {
            // Angle 0, interval 10, width 2, no anti-alias: columns 0, 1, 10, 11 take the
            // primary colour. With its own colour at alpha 128, blue over white is half blended.
            using (Surface src = Host.Filled(20, 2, ColorBgra.White))
            {
                using (Surface dst = Host.Render("027_DiagonalLinesEffect", null, src, new StartOptions { PrimaryColor = ColorBgra.Red },
                    "Amount1=10", "Amount2=2", "Amount3=0", "Amount4=0"))
                {
                    Assert.Equal(ColorBgra.Red, dst[1, 0]);
                    Assert.Equal(ColorBgra.Red, dst[10, 1]);
                    Assert.Equal(ColorBgra.White, dst[2, 0]);
                    Assert.Equal(ColorBgra.White, dst[9, 0]);
                }
                using (Surface dst = Host.Render("027_DiagonalLinesEffect", src, "Amount1=10", "Amount2=2", "Amount3=0", "Amount4=0",
                    "Amount5=false", "Amount6=#0000FF", "Amount7=128"))
                {
                    Assert.Equal(ColorBgra.FromBgra(255, 127, 127, 255), dst[11, 0]);
                }
            }
        }

        [Fact]
        public void At135DegreesTheFringeBlendsWithoutWrapping()
        {
            // Red on white with anti-alias 3: the fringe pixel just before the stripe at (4, 5)
            // takes the red rather than a wrapped blend.
            using (Surface src = Host.Filled(30, 30, ColorBgra.White))
            using (Surface dst = Host.Render("027_DiagonalLinesEffect", null, src, new StartOptions { PrimaryColor = ColorBgra.Red },
                "Amount1=10", "Amount2=2", "Amount3=3", "Amount4=135"))
            {
                Assert.Equal(ColorBgra.Red, dst[3, 5]);
            }
        }
    }
}
