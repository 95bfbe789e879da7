/*
 * Renders on white with red as the primary colour and a 60x60 selection, then counts red pixels
 * inside the selection and changed pixels outside it.
 */
using System.Drawing;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class VolutesTests
    {
        [Fact]
        public void DrawsTheRibbonInThePrimaryColourInsideTheSelectionOnly()
        {
            StartOptions options = new StartOptions { PrimaryColor = ColorBgra.Red, Selection = new Rectangle(20, 20, 60, 60) };
            using (Surface src = Host.Filled(100, 100, ColorBgra.White))
            using (Surface dst = Host.Render("155_VolutesEffect", null, src, options, "tReseed=7"))
            {
                int inside = 0, outside = 0;
                for (int y = 0; y < 100; y++)
                {
                    for (int x = 0; x < 100; x++)
                    {
                        // Rectangle.Contains uses half-open bounds, so x and y 20..79 count as
                        // inside.
                        if (!options.Selection.Value.Contains(x, y)) { if (dst[x, y] != ColorBgra.White) outside++; }
                        else if (dst[x, y] == ColorBgra.Red) inside++;
                    }
                }
                // Only a minimum of red pixels is required, because the ribbon's exact shape is
                // not pinned down here; outside the selection, no pixel may change.
                Assert.True(inside > 50, inside + " primary pixels");
                Assert.Equal(0, outside);
            }
        }
    }
}
