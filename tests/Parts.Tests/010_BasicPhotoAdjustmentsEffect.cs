/*
 * Renders 010_BasicPhotoAdjustmentsEffect on flat-coloured surfaces under different Amount
 * settings and checks one pixel of each result.
 */
using System.Drawing;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class BasicPhotoAdjustmentsEffectTests
    {
        [Fact]
        public void ZeroSaturationGivesGreysAndReviewGivesTheSource()
        {
            using (Surface src = Host.Filled(8, 8, ColorBgra.FromBgr(40, 120, 200)))
            {
                using (Surface dst = Host.Render("010_BasicPhotoAdjustmentsEffect", src, "Amount9=0"))
                {
                    ColorBgra c = dst[4, 4];
                    // R, G and B within 1 of each other count as grey, which leaves room for
                    // rounding.
                    Assert.InRange(c.R - c.G, -1, 1);
                    Assert.InRange(c.G - c.B, -1, 1);
                }
                // The same setting plus Amount11=true must give back the source pixel unchanged.
                using (Surface dst = Host.Render("010_BasicPhotoAdjustmentsEffect", src, "Amount9=0", "Amount11=true"))
                {
                    Assert.Equal(src[4, 4], dst[4, 4]);
                }
            }
        }

        [Fact]
        public void BrightnessWithANegativeBlackLevelAndContrastKeepsBrightPixelsBright()
        {
            using (Surface src = Host.Filled(4, 4, ColorBgra.FromBgr(250, 250, 250)))
            using (Surface dst = Host.Render("010_BasicPhotoAdjustmentsEffect", src, "Amount5=50", "Amount6=-50", "Amount8=30"))
            {
                // Grey 250 must land on full white and not be pulled down by the other settings.
                Assert.Equal(ColorBgra.White, dst[1, 1]);
            }
        }
    }
}
