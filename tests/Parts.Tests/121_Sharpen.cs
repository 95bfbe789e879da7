/*
 * Sharpens a vertical step between grey 100 and grey 160. It checks that the pixels on either side
 * of the step are pushed apart and that flat areas keep their values. It also checks that
 * checkBox1 off leaves the image unchanged and that accepting the dialog gives the same
 * sharpening.
 */
using System.Drawing;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class SharpenPlusTests
    {
        private static readonly ColorBgra Dark = ColorBgra.FromBgra(100, 100, 100, 255);
        private static readonly ColorBgra Light = ColorBgra.FromBgra(160, 160, 160, 255);

        /// <summary>Grey 100 left of x = 8, grey 160 from there.</summary>
        private static Surface Edge()
        {
            Surface src = Host.Filled(16, 4, Dark);
            src.Clear(new Rectangle(8, 0, 8, 4), Light);
            return src;
        }

        [Fact]
        public void PushesPixelsAwayFromTheirBlurAtEdgesAndTheBoxTurnsItOff()
        {
            using (Surface src = Edge())
            using (Surface dst = Host.Render("121_Sharpen", src))
            using (Surface off = Host.Render("121_Sharpen", src, "checkBox1=false"))
            {
                // Column 7 is the last dark pixel and column 8 the first light one. Sharpening
                // must darken the first below 100 and lighten the second above 160.
                Assert.True(dst[7, 2].R < 100 && dst[8, 2].R > 160);
                Assert.Equal(Dark, dst[2, 2]);
                Assert.Equal(Light, dst[13, 2]);
                // With the box off, even the pixel beside the step keeps grey 100.
                Assert.Equal(Dark, off[7, 2]);
            }
        }

        [Fact]
        public void DialogOkGivesTheDefaultTokenThatRenders()
        {
            using (Surface src = Edge())
            using (Surface dst = Host.Render("121_Sharpen", null, src, new StartOptions { Dialog = true, Accept = true }))
            {
                Assert.True(dst[7, 2].R < 100 && dst[8, 2].R > 160);
            }
        }
    }
}
