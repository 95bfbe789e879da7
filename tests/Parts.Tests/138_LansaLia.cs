/*
 * Renders the part on a 64x64 red image with a 48x48 selection, then checks that one pixel inside
 * the selection is an opaque neutral grey and one outside is still red.
 */
using System.Drawing;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class CloudControlTests
    {
        [Fact]
        public void FillsTheSelectionBlackAndDrawsWhitePuffsOverIt()
        {
            StartOptions options = new StartOptions { Selection = new Rectangle(8, 8, 48, 48) };
            using (Surface src = Host.Filled(64, 64, ColorBgra.Red))
            using (Surface dst = Host.Render("138_LansaLia", null, src, options, "Amount3=1000", "Amount4=0", "Amount5=false"))
            {
                ColorBgra inside = dst[32, 32];
                Assert.Equal(inside.R, inside.G);
                Assert.Equal(inside.R, inside.B);
                // The range 1..254 rules out pure black and pure white, so the pixel is a blend
                // and not plain fill or solid puff.
                Assert.InRange(inside.R, 1, 254);
                Assert.Equal(255, inside.A);
                Assert.Equal(ColorBgra.Red, dst[4, 4]);
            }
        }
    }
}
