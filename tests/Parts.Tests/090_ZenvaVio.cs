/*
 * Checks colour replacement with a target, a tolerance and the keep-distance option, on three
 * pixels.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class ColorReplacerTests
    {
        [Fact]
        public void ReplacesColoursInsideTheToleranceBandAndKeepsTheDistance()
        {
            // Target 200,200,200 at 10%: the band is 180..205 per channel. With "keep distance"
            // a pixel at 190 becomes primary - 10.
            using (Surface src = Host.Filled(3, 1, ColorBgra.FromBgr(190, 190, 190)))
            {
                // Blue 170 lies below the band, so this pixel is left as it is.
                src[1, 0] = ColorBgra.FromBgr(170, 190, 190);
                // This colour is inside the band with alpha 100: it is replaced by the primary,
                // and its alpha is kept.
                src[2, 0] = ColorBgra.FromBgr(200, 200, 200).NewAlpha(100);
                // 0xC8C8C8 is 200 in each channel and is passed as a decimal integer string.
                using (Surface dst = Host.Render("090_ZenvaVio", null, src, new StartOptions { PrimaryColor = ColorBgra.FromBgr(50, 60, 70) },
                    "Amount1=" + 0xC8C8C8, "Amount2=10", "Amount3=1", "Amount5=true"))
                {
                    Assert.Equal(ColorBgra.FromBgr(40, 50, 60), dst[0, 0]);
                    Assert.Equal(src[1, 0], dst[1, 0]);
                    Assert.Equal(ColorBgra.FromBgr(50, 60, 70).NewAlpha(100), dst[2, 0]);
                }
            }
        }
    }
}
