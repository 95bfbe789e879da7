using System.Drawing;
using System.Windows.Forms;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class ChannelSwapEffectTests
    {
        [Fact]
        public void RebuildsColourAndAlphaFromTheChosenSources()
        {
            // Inverted colour, and alpha from the mean of the colour: (30, 60, 90) gives
            // (225, 195, 165) at alpha 60.
            using (Surface src = Host.Filled(3, 3, ColorBgra.FromBgra(90, 60, 30, 200)))
            using (Surface dst = Host.Render("019_ChannelSwapEffect", src, "Amount1=Amount1Option2", "Amount3=Amount3Option3"))
            {
                Assert.Equal(ColorBgra.FromBgra(165, 195, 225, 60), dst[1, 1]);
            }
        }

        [Fact]
        public void TilesTheClipboardImageAndReadsNoneAsTransparent()
        {
            // A 2 x 1 image on the clipboard is tiled over the colour; the alpha stays the
            // source's. With the clipboard empty its alpha, used as the colour, is 0.
            using (Surface src = Host.Filled(4, 2, ColorBgra.FromBgra(0, 0, 0, 200)))
            using (Bitmap bitmap = new Bitmap(2, 1))
            {
                bitmap.SetPixel(0, 0, Color.FromArgb(255, 10, 20, 30));
                bitmap.SetPixel(1, 0, Color.FromArgb(255, 200, 100, 50));
                Start.RunOnStaThread(() => { Clipboard.SetDataObject(new DataObject(bitmap), true); return 0; });
                using (Surface dst = Host.Render("019_ChannelSwapEffect", src, "Amount2=true"))
                {
                    Assert.Equal(ColorBgra.FromBgra(30, 20, 10, 200), dst[2, 1]);
                    Assert.Equal(ColorBgra.FromBgra(50, 100, 200, 200), dst[3, 0]);
                }

                Start.RunOnStaThread(() => { Clipboard.Clear(); return 0; });
                using (Surface dst = Host.Render("019_ChannelSwapEffect", src, "Amount1=Amount1Option3", "Amount2=true"))
                {
                    Assert.Equal(ColorBgra.FromBgra(0, 0, 0, 200), dst[2, 1]);
                }
            }
        }
    }
}
