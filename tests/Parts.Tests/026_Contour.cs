using System.Linq;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class ContourTests
    {
        [Fact]
        public void BlursThenPaintsGapAndContourBandsByTone()
        {
            // One contour between tones 255 and 1020 at ratio 0.5: the gap band ends at 637, so
            // grey 100 (tone 555) takes the gap colour and grey 128 (tone 639) the contour colour.
            // Blurred with radius 5, the first grey-128 column falls to about 116, into the gap.
            using (Surface src = Host.Filled(20, 4, ColorBgra.FromBgr(100, 100, 100)))
            {
                for (int y = 0; y < 4; y++) for (int x = 10; x < 20; x++) src[x, y] = ColorBgra.FromBgr(128, 128, 128);
                string[] bands = { "Amount2=1", "Amount6=#FF0000", "Amount7=Amount7Option3", "Amount8=#0000FF", "Amount9=Amount9Option4" };
                using (Surface dst = Host.Render("026_Contour", src, bands.Concat(new[] { "Amount1=0" }).ToArray()))
                {
                    Assert.Equal(ColorBgra.Red, dst[2, 1]);
                    Assert.Equal(ColorBgra.Blue, dst[10, 1]);
                    Assert.Equal(ColorBgra.Blue, dst[17, 1]);
                }
                using (Surface dst = Host.Render("026_Contour", src, bands.Concat(new[] { "Amount1=5" }).ToArray()))
                {
                    Assert.Equal(ColorBgra.Red, dst[10, 1]);
                    Assert.Equal(ColorBgra.Blue, dst[17, 1]);
                }
            }
        }

        [Fact]
        public void InvertedBlurStylesInvertPixelsThatMatchOnEveryPassOnce()
        {
            // With the dark threshold at 600, grey 50 (tone 405) is in the gap on both passes and
            // grey 115 (tone 600) in the gap and the contour on both.
            using (Surface src = Host.Filled(8, 4, ColorBgra.FromBgr(50, 50, 50)))
            {
                src.Clear(new System.Drawing.Rectangle(4, 0, 4, 4), ColorBgra.FromBgr(115, 115, 115));
                using (Surface dst = Host.Render("026_Contour", src, "Amount1=0", "Amount2=1", "Amount5=600", "Amount7=Amount7Option10", "Amount9=Amount9Option11"))
                {
                    Assert.Equal(ColorBgra.FromBgr(205, 205, 205), dst[1, 1]);
                    Assert.Equal(ColorBgra.FromBgr(140, 140, 140), dst[6, 1]);
                }
            }
        }
    }
}
