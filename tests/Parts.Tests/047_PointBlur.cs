using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class PointBlurTests
    {
        [Fact]
        public void AveragesAlongTheLineAwayFromThePointWeightedOrPlain()
        {
            // Black left of x = 25, white from it; the point is the centre (20,20). Pixel (22,20)
            // samples x = 23..26 (length 5, quality 1): weights 4,3 on black and 2,1 on white in
            // the new method (3/10 white), a plain mean in the old one (2/4 white).
            using (Surface src = Host.Filled(40, 40, ColorBgra.Black))
            {
                src.Clear(new System.Drawing.Rectangle(25, 0, 15, 40), ColorBgra.White);
                using (Surface dst = Host.Render("047_PointBlur", src, "Length=5", "Quality=1"))
                {
                    Assert.Equal(ColorBgra.FromBgra(76, 76, 76, 255), dst[22, 20]);
                    Assert.Equal(ColorBgra.Black, dst[10, 20]);
                }
                using (Surface dst = Host.Render("047_PointBlur", src, "Length=5", "Quality=1", "Old=true"))
                {
                    Assert.Equal(ColorBgra.FromBgra(127, 127, 127, 255), dst[22, 20]);
                }
            }
        }
    }
}
