/*
 * One test accepts the dialog through a main form and checks that the image is left as it was. The
 * other test builds the dialog on an STA thread and sets its public field fp to an output path.
 * Once the dialog is shown, it calls the private methods North, South and Pano in that order, then
 * closes the dialog. Afterwards it opens the six TIFF faces written beside that path and checks
 * their colours.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using PaintDotNet;
using PaintDotNet.Effects;
using Xunit;

namespace Parts.Tests
{
    public class IxveDorTests
    {
        private const string Part = "144_IxveDor";

        [Fact]
        public void DialogOpensAndOkLeavesTheImage()
        {
            using (Surface src = Host.Filled(8, 4, ColorBgra.Red))
            using (Surface dst = Start.RunWithMainForm(() => Host.Render(Part, null, src, new StartOptions { Dialog = true, Accept = true }), accept: true))
            {
                Assert.Equal(ColorBgra.Red, dst[3, 2]);
            }
        }

        [Fact]
        public void ConvertsAPanoramaIntoSixCubeFaces()
        {
            // Top quarter red, middle half green, bottom quarter blue: the up face is red at its
            // middle, the down face blue near it, the side faces green at theirs.
            string folder = Path.Combine(Path.GetTempPath(), "ixvedor-test");
            // CreateDirectory does not fail if the folder already exists, so runs can reuse it.
            Directory.CreateDirectory(folder);
            // fp has no extension; each face is written as fp + "_" + face letter + ".tif".
            string fp = Path.Combine(folder, "pano");
            using (Surface src = Host.Filled(64, 32, ColorBgra.Green))
            using (Effect effect = Start.CreateEffect(Part))
            {
                // Rows 0..7 are red, 24..31 blue and 8..23 stay green: a quarter, a half and a
                // quarter of the 32 rows.
                src.Clear(new Rectangle(0, 0, 64, 8), ColorBgra.Red);
                src.Clear(new Rectangle(0, 24, 64, 8), ColorBgra.Blue);
                Start.RunOnStaThread(() =>
                {
                    using (EffectConfigDialog dialog = effect.CreateConfigDialog())
                    {
                        dialog.EffectSourceSurface = src;
                        dialog.GetType().GetField("fp").SetValue(dialog, fp);
                        // Shown fires once the modal dialog is visible, so the steps run inside
                        // its message loop, and Close ends ShowDialog.
                        dialog.Shown += delegate
                        {
                            foreach (string step in new[] { "North", "South", "Pano" })
                                dialog.GetType().GetMethod(step, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, null);
                            dialog.Close();
                        };
                        return dialog.ShowDialog();
                    }
                });
            }
            // All six faces must exist; the face letter serves as the failure message.
            foreach (string face in new[] { "u", "d", "l", "f", "r", "b" }) Assert.True(File.Exists(fp + "_" + face + ".tif"), face);
            using (Bitmap up = new Bitmap(fp + "_u.tif"))
            using (Bitmap down = new Bitmap(fp + "_d.tif"))
            using (Bitmap front = new Bitmap(fp + "_f.tif"))
            {
                Assert.Equal(Color.Red.ToArgb(), up.GetPixel(16, 16).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), down.GetPixel(16, 20).ToArgb());
                // Green is checked at the horizontal middle of the front face, on row 16.
                Assert.Equal(Color.Green.ToArgb(), front.GetPixel(front.Width / 2, 16).ToArgb());
            }
        }
    }
}
