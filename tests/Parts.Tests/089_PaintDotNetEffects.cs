/*
 * Checks that the orb generator draws a red-to-blue orb within a selection one row shorter than
 * the image.
 */
using System.Drawing;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class OrbGeneratorTests
    {
        [Fact]
        public void DrawsAGradientOrbInsideTheSelectionOnly()
        {
            // A 40x40 orb spans 2..38; at (4,24) only the red-to-blue vertical gradient lies.
            using (Surface src = Host.Filled(40, 40, ColorBgra.White))
            using (Surface dst = Host.Render("089_PaintDotNetEffects", null, src, new StartOptions
            {
                PrimaryColor = ColorBgra.Red, SecondaryColor = ColorBgra.Blue, Selection = new Rectangle(0, 0, 40, 39),
            }))
            {
                // The corner lies inside the selection but outside the orb, and it comes out
                // transparent.
                Assert.Equal(0, dst[0, 0].A);
                ColorBgra side = dst[4, 24];
                Assert.Equal(255, side.A);
                Assert.InRange(side.R, 60, 140);
                Assert.InRange(side.B, 115, 195);
                // Row 39 lies outside the 39-row selection, so the source white stays.
                Assert.Equal(ColorBgra.White, dst[0, 39]);
            }
        }
    }
}
