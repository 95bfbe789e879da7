using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class ManualColorCorrectionEffectTests
    {
        [Fact]
        public void MapsTheFromColourOntoTheToColourChannelByChannel()
        {
            // From grey 64 to (0, 128, 255): each channel's curve passes through (64, To), and 0
            // stays 0.
            using (Surface src = Host.Filled(4, 4, ColorBgra.FromBgr(64, 64, 64)))
            {
                src[0, 0] = ColorBgra.Black;
                using (Surface dst = Host.Render("076_ManualColorCorrectionEffect", src, "Amount1=false", "Amount2=#404040", "Amount3=#0080FF"))
                {
                    Assert.Equal(ColorBgra.FromBgr(255, 128, 0), dst[2, 2]);
                    Assert.Equal(ColorBgra.Black, dst[0, 0]);
                }
            }
        }

        [Fact]
        public void ForegroundToBackgroundWrapsTheKeptHuePast360()
        {
            // Primary hue 340, secondary hue 20: Keep Hue 50 blends the short way to 360, which is
            // red (hue 0); the primary colour's blue channel then maps to 0, not 255.
            StartOptions options = new StartOptions { PrimaryColor = ColorBgra.FromBgr(85, 0, 255), SecondaryColor = ColorBgra.FromBgr(0, 85, 255) };
            using (Surface src = Host.Filled(4, 4, ColorBgra.FromBgr(85, 0, 255)))
            using (Surface dst = Host.Render("076_ManualColorCorrectionEffect", null, src, options, "Amount4=50"))
            {
                Assert.Equal(ColorBgra.FromBgr(0, 0, 255), dst[1, 1]);
            }
        }
    }
}
