using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class VibratoTests
    {
        [Fact]
        public void AddsThePolynomialOffsetToEachChannel()
        {
            // 200x200, centre (100, 100). At (150, 100): kx 0.5, ky 0, zooms 1: the weight is
            // 0.5 * (0.5 - 1)(0.5 + 1) * (0 - 1)(0 + 1) = 0.375, times Z 200 = 75 added. On the
            // diagonal kx == ky the weight is 0.
            using (Surface src = Host.Filled(200, 200, ColorBgra.FromBgr(10, 20, 30)))
            using (Surface dst = Host.Render("154_VibratoEffect", src))
            {
                Assert.Equal(ColorBgra.FromBgr(85, 95, 105), dst[150, 100]);
                Assert.Equal(ColorBgra.FromBgr(10, 20, 30), dst[150, 150]);
            }
        }

        [Fact]
        public void ASelectionAwayFromTheOriginIsScaledByItsOwnHalfWidth()
        {
            // The right half selected: centre (150, 50), half-width 50, so (175, 50) gets the
            // same 75 as (150, 100) above.
            using (Surface src = Host.Filled(200, 100, ColorBgra.FromBgr(10, 20, 30)))
            using (Surface dst = Host.Render("154_VibratoEffect", null, src, new StartOptions { Selection = new System.Drawing.Rectangle(100, 0, 100, 100) }))
            {
                Assert.Equal(ColorBgra.FromBgr(85, 95, 105), dst[175, 50]);
            }
        }
    }
}
