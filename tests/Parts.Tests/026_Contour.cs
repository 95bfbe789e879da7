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
    }
}
