/*
 * Renders the line settings twice, once directly and once through the part's dialog accepted with
 * OK, and checks that a pixel on row 5 turns black while one on row 9 stays white.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class EShapeTests
    {
        /// <summary>
        /// A non-antialiased horizontal line along row 5 from x 2 to x 17. Both tests pass this
        /// same array, so the dialog test passes only if the settings come back out of the dialog
        /// unchanged.
        /// </summary>
        private static readonly string[] Line = { "Combo=line", "X=2", "Y=5", "FX=17", "FY=5", "Antialiased=false" };

        [Fact]
        public void LineDrawsFromTheStartToTheEndPointInThePrimaryColour()
        {
            using (Surface src = Host.Filled(20, 12, ColorBgra.White))
            using (Surface dst = Host.Render("119_PaintNetTemplate1", src, Line))
            {
                Assert.Equal(ColorBgra.Black, dst[10, 5]);
                Assert.Equal(ColorBgra.White, dst[10, 9]);
            }
        }

        [Fact]
        public void DialogOkCarriesTheTokenThroughItsControlsAndRenders()
        {
            using (Surface src = Host.Filled(20, 12, ColorBgra.White))
            using (Surface dst = Host.Render("119_PaintNetTemplate1", null, src, new StartOptions { Dialog = true, Accept = true }, Line))
            {
                Assert.Equal(ColorBgra.Black, dst[10, 5]);
                Assert.Equal(ColorBgra.White, dst[10, 9]);
            }
        }
    }
}
