using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class FillGapsTests
    {
        [Fact]
        public void FillsATransparentPixelWithTheColourAroundIt()
        {
            using (Surface src = Host.Filled(3, 3, ColorBgra.Red))
            {
                src[1, 1] = ColorBgra.TransparentBlack;
                using (Surface dst = Host.Render("096_fendeDor", src, "Amount2=1"))
                {
                    Assert.Equal(ColorBgra.Red, dst[1, 1]);
                }
            }
        }

        [Fact]
        public void TheNearerPixelGetsTheLargerWeight()
        {
            // The only opaque pixel, (3,3), is first met by the 45 degree ray at distance 3: the
            // sample at 2.62 weighs it 0.62 on both axes, and a lone hit counts twice: 100 -> 124.
            using (Surface src = Host.Filled(6, 6, ColorBgra.TransparentBlack))
            {
                src[3, 3] = ColorBgra.FromBgr(100, 100, 100);
                using (Surface dst = Host.Render("096_fendeDor", src, "Amount1=4", "Amount2=1"))
                {
                    Assert.Equal(ColorBgra.FromBgr(124, 124, 124), dst[0, 0]);
                }
            }
        }
    }
}
