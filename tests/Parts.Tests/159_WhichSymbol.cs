/*
 * Renders the symbol part with a red primary colour and a selection cornered at (40, 40), then
 * checks that the glyph lands only below and right of that corner.
 */
using System.Drawing;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class WhichSymbolTests
    {
        [Fact]
        public void DrawsTheGlyphFromTheSelectionCornerInThePrimaryColour()
        {
            // Glyph 42 at 60pt from the corner (40, 40) of the selection; nothing above or left.
            StartOptions options = new StartOptions { PrimaryColor = ColorBgra.Red, Selection = new Rectangle(40, 40, 120, 120) };
            using (Surface src = Host.Filled(160, 160, ColorBgra.White))
            using (Surface dst = Host.Render("159_WhichSymbol", null, src, options, "Amount4=false", "Amount2=60"))
            {
                int inside = 0, outside = 0;
                for (int y = 0; y < 160; y++)
                {
                    for (int x = 0; x < 160; x++)
                    {
                        if (dst[x, y] == ColorBgra.White) continue;
                        // Below and right of the corner only pure red counts, so blended edge
                        // pixels are ignored; any non-white pixel above or left fails.
                        if (x >= 40 && y >= 40) { if (dst[x, y] == ColorBgra.Red) inside++; } else outside++;
                    }
                }
                // More than 20 red pixels shows a glyph was drawn; the message reports the count.
                Assert.True(inside > 20, inside + " primary pixels");
                Assert.Equal(0, outside);
            }
        }
    }
}
