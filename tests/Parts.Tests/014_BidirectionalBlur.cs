using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class BidirectionalBlurTests
    {
        [Fact]
        public void BlursWithATentOfTheHorizontalRadiusAndLeavesColumnsAloneAtVerticalZero()
        {
            // A white pixel on black, radius 1 across: weights 1, 2, 1 over 4, rounded, so 64,
            // 128, 64 along the row; with vertical radius 0 the rows above stay black.
            using (Surface src = Host.Filled(11, 11, ColorBgra.Black))
            {
                src[5, 5] = ColorBgra.White;
                using (Surface dst = Host.Render("014_BidirectionalBlur", src, "RadiusH=1", "RadiusV=0"))
                {
                    Assert.Equal(64, dst[4, 5].R);
                    Assert.Equal(128, dst[5, 5].R);
                    Assert.Equal(64, dst[6, 5].G);
                    Assert.Equal(0, dst[3, 5].R);
                    Assert.Equal(0, dst[5, 4].R);
                    Assert.Equal(255, dst[4, 5].A);
                }
            }
        }
    }
}
