using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class BizarroNegationEffectTests
    {
        private static Surface Render(ColorBgra topLeft, ColorBgra topRight, ColorBgra bottomLeft, ColorBgra bottomRight)
        {
            using (Surface src = new Surface(2, 2))
            {
                src[0, 0] = topLeft;
                src[1, 0] = topRight;
                src[0, 1] = bottomLeft;
                src[1, 1] = bottomRight;
                return Host.Render("015_BizarroNegationEffect", src);
            }
        }

        [Fact]
        public void AddsEachPixelToItsMirroredPixelFoldingBackAbove255()
        {
            // (0,0) mirrors (1,1): red + green = yellow; (1,0) mirrors (0,1): red + red = 510,
            // which folds back to 0.
            using (Surface dst = Render(ColorBgra.Red, ColorBgra.Red, ColorBgra.Red, ColorBgra.FromBgr(0, 255, 0)))
            {
                Assert.Equal(ColorBgra.FromBgr(0, 255, 255), dst[0, 0]);
                Assert.Equal(ColorBgra.Black, dst[1, 0]);
            }
        }

        [Fact]
        public void KeepsEachPixelsOwnAlpha()
        {
            // Half-transparent red plus opaque blue gives magenta at the red pixel's alpha; the
            // opaque pixel stays opaque whatever its mirror's alpha.
            ColorBgra halfRed = ColorBgra.FromBgra(0, 0, 255, 128);
            using (Surface dst = Render(halfRed, ColorBgra.Blue, halfRed, ColorBgra.Blue))
            {
                Assert.Equal(ColorBgra.FromBgra(255, 0, 255, 128), dst[0, 0]);
                Assert.Equal(ColorBgra.FromBgra(255, 0, 255, 255), dst[1, 0]);
            }
        }
    }
}
