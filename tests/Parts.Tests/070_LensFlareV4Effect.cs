using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class LensFlareV4EffectTests
    {
        [Fact]
        public void AddsTheShadedCircleAroundTheSunOntoTheSource()
        {
            // Sun at (0,0), the centre of the image, intensity 0.1 on a 100 wide image: the widest
            // central circle has radius 11 and shades from (168,140,126) at the centre to black at
            // the rim, added to black.
            using (Surface src = Host.Filled(100, 100, ColorBgra.Black))
            using (Surface dst = Host.Render("070_LensFlareV4Effect", src, "Amount1=0,0", "Amount2=0", "Amount3=0.1"))
            {
                Assert.Equal(ColorBgra.FromBgra(34, 38, 45, 255), dst[58, 50]);
                Assert.Equal(ColorBgra.Black, dst[0, 0]);
            }
        }
    }
}
