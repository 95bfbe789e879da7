using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class RainbowSplitterTests
    {
        [Fact]
        public void ShiftsAChannelThenGivesEachGroupItsHueAndKeepsAlpha()
        {
            // Shift 0 copies G into R. Green becomes yellow, whose shifted R beats its B: the
            // secondary hue 60. Blue stays blue, whose B beats the shifted R: the dominant hue 120.
            using (Surface src = Host.Filled(2, 1, ColorBgra.FromBgra(0, 255, 0, 80)))
            {
                src[1, 0] = ColorBgra.Blue.NewAlpha(30);
                using (Surface dst = Host.Render("102_RainbowSplitterEffect", src, "Amount4=120", "Amount8=60"))
                {
                    Assert.Equal(ColorBgra.Yellow.NewAlpha(80), dst[0, 0]);
                    Assert.Equal(ColorBgra.FromBgr(0, 255, 0).NewAlpha(30), dst[1, 0]);
                }
            }
        }
    }
}
