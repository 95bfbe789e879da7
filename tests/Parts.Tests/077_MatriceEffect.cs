using System.Drawing;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class MatriceEffectTests
    {
        [Fact]
        public void EmbossesAnEdgeAroundTheShiftedMidGreyAndTurnsWithTheAngle()
        {
            // Black left of x = 10, white from there. The default kernel weighs its right column
            // 0, 1, 2 and its left column -2, -1, 0, so both sides of the edge get +3 * 255 and
            // flat areas stay at 128 + shift. Angle 4 (180 degrees) negates the kernel.
            using (Surface src = Host.Filled(20, 10, ColorBgra.Black))
            {
                src.Clear(new Rectangle(10, 0, 10, 10), ColorBgra.White);
                using (Surface dst = Host.Render("077_MatriceEffect", src, "Amount5=-28"))
                using (Surface turned = Host.Render("077_MatriceEffect", src, "Amount1=4"))
                {
                    Assert.Equal(ColorBgra.FromBgr(100, 100, 100), dst[5, 5]);
                    Assert.Equal(ColorBgra.FromBgr(100, 100, 100), dst[11, 5]);
                    Assert.Equal(ColorBgra.White, dst[9, 5]);
                    Assert.Equal(ColorBgra.White, dst[10, 5]);
                    Assert.Equal(ColorBgra.Black, turned[10, 5]);
                    Assert.Equal(ColorBgra.FromBgr(128, 128, 128), turned[15, 5]);
                }
            }
        }
    }
}
