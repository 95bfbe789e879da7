using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class NormRenderEffectTests
    {
        [Fact]
        public void ShadesTheNormalMapByItsAngleToTheLightAndKeepsAlpha()
        {
            // Light at height 0 shines along the untilted normal (R = G = 128): nearly full light,
            // 254 after truncation. R = 0 tilts the normal a quarter turn, past the spread of 90
            // degrees: black.
            using (Surface src = Host.Filled(4, 4, ColorBgra.FromBgra(0, 128, 128, 200)))
            {
                src[0, 0] = ColorBgra.FromBgra(0, 128, 0, 200);
                using (Surface dst = Host.Render("085_NormRenderEffect", src, "Amount2=0"))
                {
                    Assert.Equal(ColorBgra.FromBgra(254, 254, 254, 200), dst[2, 2]);
                    Assert.Equal(ColorBgra.FromBgra(0, 0, 0, 200), dst[0, 0]);
                }
            }
        }
    }
}
