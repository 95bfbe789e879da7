/*
 * Puts a solid red 20x20 bitmap on the clipboard, opens the dialog, presses the clipboard button
 * and then OK. It then checks that red bands frame either the image or the selection, while the
 * middle keeps its blue.
 */
using System.Drawing;
using System.Windows.Forms;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class WelroVikTests
    {
        private const string Part = "142_WelroVik";

        private static void PutOnClipboard(Color color)
        {
            Bitmap tile = new Bitmap(20, 20);
            using (Graphics g = Graphics.FromImage(tile)) g.Clear(color);
            // The clipboard must be reached from an STA thread; passing true to SetDataObject
            // keeps the data after the call returns.
            Start.RunOnStaThread(() => { Clipboard.SetDataObject(new DataObject(tile), true); return 0; });
        }

        [Fact]
        public void PastesTheClipboardImageAsAFrameAroundTheImage()
        {
            // Border 20 on 80x60: four bands 20 wide of the red tile; the middle is left as it was.
            PutOnClipboard(Color.Red);
            using (Surface src = Host.Filled(80, 60, ColorBgra.Blue))
            using (Surface dst = OwnDialog.Render(Part, src, null, d => { OwnDialog.Click(d, "ClipB"); OwnDialog.Click(d, "buttonOK"); }))
            {
                // One pixel in each band: top, left, right (74 is 6 from the right edge at 80) and
                // bottom, each within 20 of its edge.
                Assert.Equal(ColorBgra.Red, dst[40, 5]);
                Assert.Equal(ColorBgra.Red, dst[5, 30]);
                Assert.Equal(ColorBgra.Red, dst[74, 30]);
                Assert.Equal(ColorBgra.Red, dst[40, 55]);
                // (40, 30) is more than 20 from every edge, so it lies outside all four bands.
                Assert.Equal(ColorBgra.Blue, dst[40, 30]);
            }
        }

        [Fact]
        public void AlongTheSelectionTheTilesStayInsideIt()
        {
            PutOnClipboard(Color.Red);
            using (Surface src = Host.Filled(80, 60, ColorBgra.Blue))
            using (Surface dst = OwnDialog.Render(Part, src, new Rectangle(20, 10, 40, 40), d =>
            {
                // Switches the frame to follow the selection, which spans x 20..59 and y 10..49.
                OwnDialog.Field<RadioButton>(d, "rbSelection").Checked = true;
                OwnDialog.Click(d, "ClipB");
                OwnDialog.Click(d, "buttonOK");
            }))
            {
                // (21, 11) lies just inside the selection's top-left corner; (19, 11) and (21, 9)
                // lie one pixel to the left and one pixel above it, and must stay blue.
                Assert.Equal(ColorBgra.Red, dst[21, 11]);
                Assert.Equal(ColorBgra.Blue, dst[19, 11]);
                Assert.Equal(ColorBgra.Blue, dst[21, 9]);
            }
        }
    }
}
