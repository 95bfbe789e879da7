using System.Drawing;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class TweakTransparency2Tests
    {
        [Fact]
        public void ConstantOpacityModeGivesHalfAlphaInsideAndClearsWhereTheOriginalWasClear()
        {
            // Left half clear, right half opaque, blur radius 1: far from the seam the blurred
            // alpha equals the original. Mode 6 sets 128 inside Min..Max (boost 0); "keep
            // original outline" clears pixels that were clear.
            using (Surface src = Host.Filled(40, 1, ColorBgra.TransparentBlack))
            {
                src.Clear(new Rectangle(20, 0, 20, 1), ColorBgra.Red);
                using (Surface dst = Host.Render("150_Tweaktrans2Effect", src, "Amount1=1", "Amount4=Amount4Option6"))
                {
                    Assert.Equal(128, dst[35, 0].A);
                    Assert.Equal(0, dst[5, 0].A);
                }
            }
        }

        [Fact]
        public void MetallicModeWithBlurRadiusZeroGivesTheMiddleColour()
        {
            // No blur leaves no glow, so every pixel takes the middle colour (orange by default).
            using (Surface src = Host.Filled(4, 2, ColorBgra.Red))
            using (Surface dst = Host.Render("150_Tweaktrans2Effect", src, "Amount1=0", "Amount12=Amount12Option3"))
            {
                Assert.Equal(ColorBgra.FromBgr(100, 200, 255), dst[1, 1]);
            }
        }
    }
}
