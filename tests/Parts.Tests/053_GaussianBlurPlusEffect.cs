/*
 * Tests a Gaussian blur with options that change how alpha is treated. RedSquare is a transparent
 * 30x30 surface with an opaque red square covering x and y 10..19. The tests check the blurred
 * edge just outside and just inside the square. One option keeps the square's interior fully
 * opaque, and another blurs alpha alone while keeping the source colour.
 */
using System.Drawing;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class GaussianBlurPlusEffectTests
    {
        private const string Part = "053_GaussianBlurPlusEffect";

        private static Surface RedSquare()
        {
            Surface src = Host.Filled(30, 30, ColorBgra.TransparentBlack);
            src.Clear(new Rectangle(10, 10, 10, 10), ColorBgra.Red);
            return src;
        }

        [Fact]
        public void BlurSpreadsTheSquareAndMostOpaqueAlphaKeepsItSolid()
        {
            using (Surface src = RedSquare())
            using (Surface blurred = Host.Render(Part, src, "Amount1=4"))
            using (Surface solid = Host.Render(Part, src, "Amount1=4", "Amount3=true"))
            {
                // Both the pixel just outside the square (x 9) and the one just inside (x 10)
                // become partly transparent.
                Assert.InRange(blurred[9, 15].A, 1, 254);
                Assert.InRange(blurred[10, 15].A, 1, 254);
                // With Amount3 the inside pixel keeps alpha 255, while the outside one matches the
                // plain blur exactly.
                Assert.Equal(255, solid[10, 15].A);
                Assert.Equal(blurred[9, 15], solid[9, 15]);
            }
        }

        [Fact]
        public void AlphaOnlyKeepsTheSourceColour()
        {
            using (Surface src = RedSquare())
            using (Surface dst = Host.Render(Part, src, "Amount1=4", "Amount2=Amount2Option2"))
            {
                Assert.InRange(dst[9, 15].A, 1, 254);
                // With Amount2Option2 only alpha spreads: the outside pixel stays black with its
                // new alpha, and the inside one stays red.
                Assert.Equal(ColorBgra.TransparentBlack.NewAlpha(dst[9, 15].A), dst[9, 15]);
                Assert.Equal(ColorBgra.Red.NewAlpha(dst[10, 15].A), dst[10, 15]);
            }
        }
    }
}
