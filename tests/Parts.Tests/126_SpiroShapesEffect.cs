using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class SpiroShapesEffectTests
    {
        [Fact]
        public void DrawsTheRoseCurveThroughTheCentreInThePrimaryColour()
        {
            // The rose's radius is Size * sin(0) = 0 at angle 0, so the curve passes through the
            // selection's centre; the corners stay outside it.
            using (Surface src = Host.Filled(100, 100, ColorBgra.White))
            {
                StartOptions options = new StartOptions { PrimaryColor = ColorBgra.Blue };
                using (Surface dst = Host.Render("126_SpiroShapesEffect", null, src, options))
                {
                    Assert.Equal(ColorBgra.Blue, dst[50, 50]);
                    Assert.Equal(ColorBgra.White, dst[2, 2]);
                }
            }
        }
    }
}
