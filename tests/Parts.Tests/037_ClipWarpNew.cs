/*
 * Checks that the clipboard image is warped by the slope of the source: a flat source leaves every
 * pixel in place and keeps the source alpha. With the clipboard empty the source comes back
 * unchanged.
 */
using System.Drawing;
using System.Windows.Forms;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class ClipWarpNewTests
    {
        [Fact]
        public void WarpsTheClipboardImageByTheSourceReliefOrCopiesTheSourceWithoutOne()
        {
            // A flat grey source has no slope, so each pixel takes the clipboard pixel at its
            // own place, with the source's alpha.
            using (Surface src = Host.Filled(40, 30, ColorBgra.Gray.NewAlpha(200)))
            using (Bitmap clip = new Bitmap(40, 30))
            {
                using (Graphics g = Graphics.FromImage(clip)) g.Clear(Color.Red);
                clip.SetPixel(7, 5, Color.Blue);
                // The clipboard calls run on an STA thread, and the true flag keeps the image on
                // the clipboard after the call returns.
                Start.RunOnStaThread(() => { Clipboard.SetDataObject(new DataObject(clip), true); return 0; });
                using (Surface dst = Host.Render("037_ClipWarpNew", src))
                {
                    Assert.Equal(ColorBgra.Red.NewAlpha(200), dst[20, 20]);
                    // The single blue pixel comes out at its own place, so a flat source shifts
                    // nothing.
                    Assert.Equal(ColorBgra.Blue.NewAlpha(200), dst[7, 5]);
                }
                Start.RunOnStaThread(() => { Clipboard.Clear(); return 0; });
                using (Surface dst = Host.Render("037_ClipWarpNew", src))
                {
                    Assert.Equal(src[20, 20], dst[20, 20]);
                }
            }
        }
    }
}
