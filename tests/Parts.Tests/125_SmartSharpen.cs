using System.Drawing;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class SmartSharpenTests
    {
        /// <summary>Grey 100 left of x = 8, grey 160 from there.</summary>
        private static Surface Edge()
        {
            Surface src = Host.Filled(16, 16, ColorBgra.FromBgra(100, 100, 100, 255));
            src.Clear(new Rectangle(8, 0, 8, 16), ColorBgra.FromBgra(160, 160, 160, 255));
            return src;
        }

        [Fact]
        public void PushesEachChannelAwayFromItsNeighboursAcrossAnEdge()
        {
            // Strength 0.5: three of the four directions cross the edge, each pushing by
            // (100 - 130) / (61 - 1 + 1) * 16 * 0.5 = -3.93, so 100 -> 88 and 160 -> 172 (both
            // within the clip range widened by 30 %). Flat areas and the image's edge stay.
            using (Surface src = Edge())
            using (Surface dst = Host.Render("125_SmartSharpen", src))
            {
                Assert.Equal(ColorBgra.FromBgra(88, 88, 88, 255), dst[7, 5]);
                Assert.Equal(ColorBgra.FromBgra(172, 172, 172, 255), dst[8, 5]);
                Assert.Equal(src[3, 5], dst[3, 5]);
                Assert.Equal(src[7, 0], dst[7, 0]);
            }
        }

        [Fact]
        public void RendersEachRectangleWithTheNeighboursAroundIt()
        {
            // Selection rows 4-11 render as one-row bands: each still sees the rows above and
            // below it, and the row above the selection is left as it was.
            using (Surface src = Edge())
            {
                StartOptions options = new StartOptions { Selection = new Rectangle(0, 4, 16, 8) };
                using (Surface dst = Host.Render("125_SmartSharpen", null, src, options))
                {
                    Assert.Equal(ColorBgra.FromBgra(88, 88, 88, 255), dst[7, 4]);
                    Assert.Equal(ColorBgra.FromBgra(88, 88, 88, 255), dst[7, 5]);
                    Assert.Equal(src[7, 3], dst[7, 3]);
                }
            }
        }

        [Fact]
        public void DialogOkGivesTheDefaultTokenThatRenders()
        {
            using (Surface src = Edge())
            using (Surface dst = Host.Render("125_SmartSharpen", null, src, new StartOptions { Dialog = true, Accept = true }))
            {
                Assert.Equal(ColorBgra.FromBgra(88, 88, 88, 255), dst[7, 5]);
            }
        }
    }
}
