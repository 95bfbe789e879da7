using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class RadialPrismTests
    {
        [Fact]
        public void HueFollowsTheDistanceFromTheCentreAndAlphaStays()
        {
            // A 200x1 row: the centre lands at x = 99; with no hue offset the hue is the distance.
            using (Surface src = Host.Filled(200, 1, ColorBgra.Blue.NewAlpha(100)))
            using (Surface dst = Host.Render("101_rainballEffect", src, "Amount1=1", "Amount3=-180"))
            {
                Assert.Equal(ColorBgra.Red.NewAlpha(100), dst[99, 0]);
                Assert.Equal(ColorBgra.Yellow.NewAlpha(100), dst[159, 0]);
            }
        }
    }
}
