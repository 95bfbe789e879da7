/*
 * Renders a 40x1 strip, left half alpha 50 and right half alpha 200, and checks the remapped alpha
 * and colour on each side.
 */
using System.Drawing;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class TweakTransparencyTests
    {
        [Fact]
        public void RemapsBlurredAlphaFromMinMaxOntoFullRangeAndRecolours()
        {
            // Alpha 50 left, 200 right, blur radius 1. Min 100: 50 falls below and clears; 200
            // maps to (200 - 100) / 155 * 255 = 164. Colour option 7 is black.
            using (Surface src = Host.Filled(40, 1, ColorBgra.FromBgra(255, 255, 255, 50)))
            {
                src.Clear(new Rectangle(20, 0, 20, 1), ColorBgra.FromBgra(255, 255, 255, 200));
                using (Surface dst = Host.Render("151_Tweaktrans4Effect", src, "Amount1=1", "Amount2=100", "Amount7=Amount7Option7"))
                {
                    // (35, 0) is 15 pixels from the seam at 20, far beyond blur radius 1, so its
                    // blurred alpha is still 200.
                    Assert.Equal(ColorBgra.FromBgra(0, 0, 0, 164), dst[35, 0]);
                    // (5, 0) is likewise far from the seam and keeps alpha 50, which lies below
                    // Min.
                    Assert.Equal(0, dst[5, 0].A);
                }
            }
        }
    }
}
