using System.Drawing;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class OffsetShadowEffectTests
    {
        [Fact]
        public void CopiesEachPixelFromDepthAwayAlongTheAngleAndClearsWhatFallsOutside()
        {
            // Depth 5 at angle 0: each pixel takes the one 5 to its left; samples closer than one
            // pixel to the selection's edge give transparent white.
            using (Surface src = Host.Filled(20, 10, ColorBgra.White))
            {
                src.Clear(new Rectangle(3, 0, 1, 10), ColorBgra.Red);
                using (Surface dst = Host.Render("087_OffsetShadowEffect", src, "Amount1=5", "Amount2=0"))
                {
                    Assert.Equal(ColorBgra.Red, dst[8, 5]);
                    Assert.Equal(ColorBgra.White, dst[9, 5]);
                    Assert.Equal(ColorBgra.FromBgra(255, 255, 255, 0), dst[3, 5]);
                }
            }
        }
    }
}
