/*
 * Renders a black pixel and a grey pixel with default settings and checks the unblended colour and
 * alpha of each.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class UnblendTests
    {
        [Fact]
        public void FindsTheLeastAlphaColourThatOverThePrimaryGivesThePixel()
        {
            // Over black: grey 128 is white at alpha ceil(255 * 128 / 255) = 128; black itself
            // becomes transparent.
            using (Surface src = Host.Filled(2, 1, ColorBgra.Black))
            {
                src[1, 0] = ColorBgra.FromBgr(128, 128, 128);
                using (Surface dst = Host.Render("153_Unblendv10Effect", src))
                {
                    Assert.Equal(ColorBgra.TransparentBlack, dst[0, 0]);
                    // White at alpha 128 over black gives 255 * 128 / 255 = 128 per channel, which
                    // is the source grey again.
                    Assert.Equal(ColorBgra.FromBgra(255, 255, 255, 128), dst[1, 0]);
                }
            }
        }
    }
}
