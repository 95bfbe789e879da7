/*
 * Tests a part that reads a pattern image from a file. The pattern's luminance sets the alpha of
 * the selected pixels, tiled from the selection's left edge. With Masktype on, each pixel is
 * shifted instead. The last test accepts the part's dialog and renders with the token it returns.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class PhotoFloodFillTests
    {
        /// <summary>A pattern file of the given colours in a row.</summary>
        private static string Pattern(params Color[] colors)
        {
            // The file name depends only on the number of colours, so two patterns of the same
            // length are written to the same temporary path.
            string path = Path.Combine(Path.GetTempPath(), "photofloodfill-" + colors.Length + ".png");
            using (Bitmap bitmap = new Bitmap(colors.Length, 1, PixelFormat.Format32bppArgb))
            {
                for (int x = 0; x < colors.Length; x++) bitmap.SetPixel(x, 0, colors[x]);
                // Saved as PNG so the part can load it by path through PhotoFileName.
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }

        [Fact]
        public void AlphaMaskTakesThePatternsLuminanceTiledFromTheSelectionsLeft()
        {
            string pattern = Pattern(Color.Black, Color.White);
            using (Surface src = Host.Filled(10, 4, ColorBgra.Red))
            {
                // The selection starts at x = 3, so x = 3 takes pattern column 0 (black, alpha 0),
                // x = 4 takes column 1 (white, opaque), and x = 5 wraps back to black.
                StartOptions options = new StartOptions { Selection = new Rectangle(3, 0, 7, 4) };
                using (Surface dst = Host.Render("041_PaintDotNetEffects", null, src, options, "PhotoFileName=" + pattern))
                {
                    Assert.Equal(ColorBgra.Red.NewAlpha(0), dst[3, 1]);
                    Assert.Equal(ColorBgra.Red, dst[4, 1]);
                    Assert.Equal(ColorBgra.Red.NewAlpha(0), dst[5, 1]);
                }
            }
        }

        [Fact]
        public void MoveShiftsPixelsByNeutralLessLuminanceTimesThePercentage()
        {
            // A black pattern has luminance 0, so each pixel moves by neu = 2 along x.
            string pattern = Pattern(Color.Black);
            using (Surface src = new Surface(10, 2))
            {
                // Row 1 carries blue 20 * x, so each pixel's source column can be read back; row 0
                // keeps the new surface's contents.
                for (int x = 0; x < 10; x++) src[x, 1] = ColorBgra.FromBgra((byte)(20 * x), 0, 0, 255);
                // Xa is the percentage and neu the neutral value: (2 - 0) * 100% gives a shift of
                // 2 columns.
                using (Surface dst = Host.Render("041_PaintDotNetEffects", src, "PhotoFileName=" + pattern, "Masktype=true", "Xa=100", "neu=2"))
                {
                    // A shift of 2 along x means destination column 3 reads source column 5.
                    Assert.Equal(src[5, 1], dst[3, 1]);
                }
            }
        }

        [Fact]
        public void DialogOkGivesATokenThatRenders()
        {
            using (Surface src = Host.Filled(10, 4, ColorBgra.Red))
            {
                // The host opens the dialog and presses OK, so the render uses the token the
                // dialog builds from these settings.
                StartOptions options = new StartOptions { Dialog = true, Accept = true };
                using (Surface dst = Host.Render("041_PaintDotNetEffects", null, src, options, "Invert=true"))
                {
                    // With Invert on, the colour channels stay red and only the alpha changes.
                    Assert.Equal(ColorBgra.Red.NewAlpha(179), dst[4, 1]);
                }
            }
        }
    }
}
