using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class StarGlowEffectTests
    {
        [Fact]
        public void BrightensByTheTaperedWeightOfBrightPixelsAlongTheRays()
        {
            // One white pixel on black, radius 40, the four rays on and no diagonals: its
            // neighbour one step right gains 40 - 1, the diagonal neighbour nothing; "Black" darkens.
            using (Surface src = Host.Filled(20, 20, ColorBgra.Black))
            {
                src[10, 10] = ColorBgra.White;
                using (Surface dst = Host.Render("129_StarGlowEffect", src))
                using (Surface black = Host.Render("129_StarGlowEffect", src, "Amount15=true"))
                {
                    Assert.Equal(ColorBgra.FromBgr(39, 39, 39), dst[11, 10]);
                    Assert.Equal(ColorBgra.FromBgr(37, 37, 37), dst[10, 13]);
                    Assert.Equal(ColorBgra.Black, dst[11, 11]);
                    Assert.Equal(ColorBgra.FromBgr(215, 215, 215), black[10, 10]);
                }
            }
        }

        [Fact]
        public void KeepsTheSourceAlpha()
        {
            using (Surface src = Host.Filled(4, 4, ColorBgra.FromBgra(10, 20, 30, 100)))
            using (Surface dst = Host.Render("129_StarGlowEffect", src))
            {
                Assert.Equal(ColorBgra.FromBgra(10, 20, 30, 100), dst[1, 1]);
            }
        }
    }
}
