using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class BumpCheckerEffectTests
    {
        [Fact]
        public void MarksRedThePixelsWhoseBlueJumpsByMoreThan127AgainstTheRightOrLowerNeighbour()
        {
            // Blue 250 at (2, 2) among blue 100: it and its left and upper neighbours turn red
            // (blue and alpha kept); pixels elsewhere stay as they were.
            ColorBgra plain = ColorBgra.FromBgr(100, 100, 100);
            using (Surface src = Host.Filled(6, 6, plain))
            {
                src[2, 2] = ColorBgra.FromBgr(250, 100, 100);
                using (Surface dst = Host.Render("016_BumpCheckerEffect", src))
                {
                    Assert.Equal(ColorBgra.FromBgr(250, 0, 255), dst[2, 2]);
                    Assert.Equal(ColorBgra.FromBgr(100, 0, 255), dst[1, 2]);
                    Assert.Equal(ColorBgra.FromBgr(100, 0, 255), dst[2, 1]);
                    Assert.Equal(plain, dst[3, 2]);
                    Assert.Equal(plain, dst[0, 0]);
                }
            }
        }
    }
}
