using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class MoireEffectTests
    {
        [Fact]
        public void RingsStartAtLightAroundTheSelectionCentreOrTheOffsetCentre()
        {
            // Each channel is light + fog * sin(r^2 / 100^(zoom/10)) with r twice the pixel
            // distance: at the centre the light (red 50, others 128), one pixel off
            // 128 + 127 * sin(4 / 251.19) = 130 (red 52). Offset -1,-1 moves the centre to (0,0).
            using (Surface src = Host.Filled(20, 20, ColorBgra.White))
            using (Surface dst = Host.Render("078_MoireEffect", src, "RLight=50"))
            using (Surface moved = Host.Render("078_MoireEffect", src, "Offset=-1,-1"))
            {
                Assert.Equal(ColorBgra.FromBgra(128, 128, 50, 255), dst[10, 10]);
                Assert.Equal(ColorBgra.FromBgra(130, 130, 52, 255), dst[11, 10]);
                Assert.Equal(ColorBgra.FromBgra(128, 128, 128, 255), moved[0, 0]);
            }
        }
    }
}
