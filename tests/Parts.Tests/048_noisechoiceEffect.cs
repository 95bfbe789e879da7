/*
 * Checks that Amount2Option4 noise at Amount1 255 paints opaque pixels in the primary colour. A
 * fully transparent pixel keeps alpha 0, and a half-transparent one takes the colour but keeps
 * alpha 128.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class NoiseChoiceTests
    {
        [Fact]
        public void PrimaryNoiseOnEveryPixelKeepsTransparentAndTranslucentAlpha()
        {
            using (Surface src = Host.Filled(10, 10, ColorBgra.White))
            {
                // A fully transparent pixel must stay at alpha 0.
                src[1, 1] = ColorBgra.TransparentBlack;
                // A translucent pixel shows that the source alpha is kept and not forced to 255.
                src[2, 2] = ColorBgra.White.NewAlpha(128);
                StartOptions options = new StartOptions { PrimaryColor = ColorBgra.Red };
                using (Surface dst = Host.Render("048_noisechoiceEffect", null, src, options, "Amount1=255", "Amount2=Amount2Option4"))
                {
                    Assert.Equal(ColorBgra.Red, dst[5, 5]);
                    Assert.Equal(0, dst[1, 1].A);
                    Assert.Equal(ColorBgra.Red.NewAlpha(128), dst[2, 2]);
                }
            }
        }
    }
}
