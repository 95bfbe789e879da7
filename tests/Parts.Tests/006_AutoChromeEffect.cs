/*
 * Renders 006_AutoChromeEffect on a white 100 by 100 surface with a 50 by 50 selection at (40,
 * 40), then scans every pixel. Any change outside the selection fails at once, and changes in the
 * selection's lower-right corner are counted.
 */
using System.Drawing;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class AutoChromeEffectTests
    {
        [Fact]
        public void PaintsGrainsOverTheWholeSelectionAndNowhereElse()
        {
            // The selection starts at (40, 40); grains must reach its far corner, which lies
            // outside a box of its size at the origin.
            Rectangle selection = new Rectangle(40, 40, 50, 50);
            using (Surface src = Host.Filled(100, 100, ColorBgra.White))
            using (Surface dst = Host.Render("006_AutoChromeEffect", null, src, new StartOptions { Selection = selection },
                "Quantity=200", "RadiusMax=8", "Reseed=7"))
            {
                // The corner x, y ≥ 70 is the selection's last 20 by 20 pixels, 400 in all.
                int inFarCorner = 0;
                for (int y = 0; y < 100; y++)
                {
                    for (int x = 0; x < 100; x++)
                    {
                        bool changed = dst[x, y] != ColorBgra.White;
                        if (!selection.Contains(x, y)) Assert.False(changed, "changed outside the selection at " + x + "," + y);
                        else if (changed && x >= 70 && y >= 70) inFarCorner++;
                    }
                }
                // More than 50 of those 400 pixels must have changed.
                Assert.True(inFarCorner > 50, "grains in the selection's far corner: " + inFarCorner);
            }
        }
    }
}
