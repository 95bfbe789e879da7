/*
 * Renders the 065 effect with fixed settings on a white 64x64 surface, either through the dialog's
 * accepted token or without the dialog. The first test checks that the drawing is mirrored left to
 * right; the second counts distinct colours with and without antialiasing.
 */
using System.Collections.Generic;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class KaleidoGenTests
    {
        private const string Part = "065_KaleidoGen";

        private static Surface Render(bool dialog, string antia)
        {
            // Five opaque triangles from a fixed seed on white, without borders.
            using (Surface src = Host.Filled(64, 64, ColorBgra.White))
            {
                // The using block disposes only the source. The rendered surface is returned for
                // the caller to dispose.
                return Host.Render(Part, null, src, new StartOptions { Dialog = dialog, Accept = dialog },
                    "amount1=5", "amount3=11", "amount6=255", "antia=" + antia);
            }
        }

        private static int CountColours(Surface s)
        {
            // ColorBgra equality makes the set hold each distinct colour once, white included.
            HashSet<ColorBgra> colours = new HashSet<ColorBgra>();
            for (int y = 0; y < s.Height; y++)
                for (int x = 0; x < s.Width; x++) colours.Add(s[x, y]);
            return colours.Count;
        }

        [Fact]
        public void DialogsTokenDrawsShapesMirroredAboutTheCentre()
        {
            using (Surface dst = Render(true, "false"))
            {
                int changed = 0, unmirrored = 0;
                for (int y = 0; y < 64; y++)
                {
                    for (int x = 0; x < 64; x++)
                    {
                        if (dst[x, y] != ColorBgra.White) changed++;
                        // 63 - x is the mirror column for an image 64 wide, so x 0 pairs with 63
                        // and x 31 with 32. Each unequal pair is counted once from each side.
                        if (dst[x, y] != dst[63 - x, y]) unmirrored++;
                    }
                }
                // At least 401 of the 4096 pixels must differ from white, and fewer than 80 may
                // differ from their mirror, which leaves room for edge pixels.
                Assert.True(changed > 400, "pixels drawn: " + changed);
                Assert.True(unmirrored < 80, "pixels unlike their mirror: " + unmirrored);
            }
        }

        [Fact]
        public void AntialiasSwitchDecidesWhetherEdgesBlend()
        {
            // Without antialiasing each pixel is white or one of the five fill colours.
            using (Surface hard = Render(false, "false"))
            using (Surface smooth = Render(false, "true"))
            {
                // The range 2 to 6 allows white plus up to five fill colours.
                Assert.InRange(CountColours(hard), 2, 6);
                Assert.True(CountColours(smooth) > 6);
            }
        }
    }
}
