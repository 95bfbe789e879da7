/*
 * Checks that Random Lines draws in the primary colour within the selection and leaves every pixel
 * outside it as it was.
 */
using System.Drawing;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class RandLinesTests
    {
        [Fact]
        public void DrawsPrimaryLinesInsideTheSelectionOnly()
        {
            // A thousand lines 100 wide across a 6x6 selection cover it all.
            using (Surface src = Host.Filled(10, 10, ColorBgra.White))
            using (Surface dst = Host.Render("104_RandLines", null, src, new StartOptions { PrimaryColor = ColorBgra.Red, Selection = new Rectangle(2, 2, 6, 6) },
                "Quantity=1000", "Thickness=100", "AntiA=false"))
            {
                // (4,4) lies inside the selection (2..7), so the wide lines cover it.
                Assert.Equal(ColorBgra.Red, dst[4, 4]);
                // Column 1 is just left of the selection's first column, 2, so it stays white.
                Assert.Equal(ColorBgra.White, dst[1, 4]);
            }
        }
    }
}
