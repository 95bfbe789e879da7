using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class WhitepointTests
    {
        [Fact]
        public void PullsTheReferenceColourTowardWhiteKeepingItsLuminance()
        {
            // Reference yellow: in linear light red and green scale to 0.5 and blue rises to
            // 0.25, then the luminance 0.886 is restored: (0.94, 0.94, 0.47), 247/247/180 after
            // gamma. Black (no luminance) stays black. Each pixel keeps its own alpha.
            StartOptions options = new StartOptions { PrimaryColor = ColorBgra.Yellow };
            using (Surface src = Host.Filled(4, 1, ColorBgra.Yellow))
            {
                src[1, 0] = ColorBgra.Black;
                src[2, 0] = ColorBgra.TransparentBlack;
                src[3, 0] = ColorBgra.FromBgra(0, 255, 255, 128);
                using (Surface dst = Host.Render("160_WhitepointEffect", null, src, options))
                {
                    Assert.Equal(ColorBgra.FromBgr(180, 247, 247), dst[0, 0]);
                    Assert.Equal(ColorBgra.Black, dst[1, 0]);
                    Assert.Equal(ColorBgra.TransparentBlack, dst[2, 0]);
                    Assert.Equal(ColorBgra.FromBgra(180, 247, 247, 128), dst[3, 0]);
                }
            }
        }
    }
}
