using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class SlinkyEffectTests
    {
        [Fact]
        public void DrawsTheEllipseAtTheStartPositionInTheSecondaryColour()
        {
            // One ellipse of size 40 centred at the start (-0.5, -0.5), a quarter in: (50, 50) on
            // 200 x 200, so its top passes through (50, 30); its middle is left alone.
            using (Surface src = Host.Filled(200, 200, ColorBgra.White))
            {
                StartOptions options = new StartOptions { SecondaryColor = ColorBgra.Red };
                using (Surface dst = Host.Render("124_slinkyEffect", null, src, options, "Amount1=1", "Amount3=40", "Amount11=Amount11Option5"))
                {
                    Assert.InRange(dst[50, 30].G, 0, 60);
                    Assert.Equal(255, dst[50, 30].R);
                    Assert.Equal(ColorBgra.White, dst[50, 50]);
                    Assert.Equal(ColorBgra.White, dst[150, 150]);
                }
            }
        }
    }
}
