using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class MeldaTorTests
    {
        private static void ClickPreview(Form dialog, int x, int y)
        {
            Panel panel = OwnDialog.Field<Panel>(dialog, "PreviewPanel");
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
            OwnDialog.Call(dialog, "PreviewPanel_MouseDown", panel, e);
            OwnDialog.Call(dialog, "PreviewPanel_MouseUp", panel, e);
        }

        [Fact]
        public void FlamesDrawnInTheDialogRiseFromTheBaseLineIntoTheImage()
        {
            // A base line across the bottom and an axis 50 up: the flames, red to yellow, rise
            // above the middle of the line; the corner far from them stays black. OK hands the
            // picture over through the temp file that the effect reads.
            File.Delete(Path.Combine(Path.GetTempPath(), "TRFUEGO.bmp"));
            using (Surface src = Host.Filled(100, 80, ColorBgra.Black))
            using (Surface dst = OwnDialog.Render("141_MeldaTor", src, null, d =>
            {
                OwnDialog.Field<HScrollBar>(d, "DensityVal").Value = 100;
                ClickPreview(d, 20, 70);
                ClickPreview(d, 80, 70);
                ClickPreview(d, 50, 20);
                OwnDialog.Click(d, "Render");
                OwnDialog.Click(d, "buttonOK");
            }))
            {
                Assert.True(dst[50, 60].R > 100 && dst[50, 60].B < 20, dst[50, 60].ToString());
                Assert.Equal(ColorBgra.Black, dst[2, 2]);
            }
        }
    }
}
