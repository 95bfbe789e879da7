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
            // gamma. Black (no luminance), even transparent, is written as opaque black.
            StartOptions options = new StartOptions { PrimaryColor = ColorBgra.Yellow };
            using (Surface src = Host.Filled(3, 1, ColorBgra.Yellow))
            {
                src[1, 0] = ColorBgra.Black;
                src[2, 0] = ColorBgra.TransparentBlack;
                using (Surface dst = Host.Render("160_WhitepointEffect", null, src, options))
                {
                    Assert.Equal(ColorBgra.FromBgr(180, 247, 247), dst[0, 0]);
                    Assert.Equal(ColorBgra.Black, dst[1, 0]);
                    Assert.Equal(ColorBgra.Black, dst[2, 0]);
                }
            }
        }
    }
}
