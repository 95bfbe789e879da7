using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class Trail3dTests
    {
        [Fact]
        public void FillsTransparentPixelsTowardTheCentreByDistanceToTheShapeBehind()
        {
            // 21x3, centre (10, 1), an opaque pixel at (20, 1). x 15 (r 5, shape 5 steps out) mixes
            // white and black half and half; x 12 (r 2, 8 steps) is 2/10 black. Left of the
            // centre nothing lies outward, so x 5 stays transparent.
            using (Surface src = Host.Filled(21, 3, ColorBgra.TransparentBlack))
            {
                src[20, 1] = ColorBgra.Green;
                using (Surface dst = Host.Render("136_trail3dEffect", src, "Amount1=#FFFFFF", "Amount2=#000000"))
                {
                    Assert.Equal(ColorBgra.FromBgr(128, 128, 128), dst[15, 1]);
                    Assert.Equal(ColorBgra.FromBgr(204, 204, 204), dst[12, 1]);
                    Assert.Equal(0, dst[5, 1].A);
                }
            }
        }
    }
}
