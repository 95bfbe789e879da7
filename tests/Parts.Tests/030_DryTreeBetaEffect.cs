using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class DryTreeBetaEffectTests
    {
        [Fact]
        public void DrawsTheTreeFromTheBottomCentreOverAClearedSelection()
        {
            // The trunk (10 wide) rises from the middle of the bottom edge in the fill colour
            // (secondary); the rest of the selection is cleared to transparent.
            using (Surface src = Host.Filled(100, 100, ColorBgra.Gray))
            using (Surface dst = Host.Render("030_DryTreeBetaEffect", null, src, new StartOptions { SecondaryColor = ColorBgra.Red }))
            {
                Assert.Equal(ColorBgra.Red, dst[50, 95]);
                Assert.Equal(0, dst[2, 98].A);
            }
        }

        [Fact]
        public void ALengthChangeRatioOfMinus100DrawsNoStrayShape()
        {
            // Each limb is the one before times 0, so only a dot at the trunk's base is drawn.
            using (Surface src = Host.Filled(100, 100, ColorBgra.Gray))
            using (Surface dst = Host.Render("030_DryTreeBetaEffect", src, "LenCratio=-100"))
            {
                Assert.Equal(0, dst[25, 50].A);
            }
        }
    }
}
