using System.Drawing;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class PolarTests
    {
        /// <summary>20x20 in four column bands: red, green, blue, yellow.</summary>
        private static Surface Bands()
        {
            Surface src = Host.Filled(20, 20, ColorBgra.Red);
            src.Clear(new Rectangle(5, 0, 5, 20), ColorBgra.Green);
            src.Clear(new Rectangle(10, 0, 5, 20), ColorBgra.Blue);
            src.Clear(new Rectangle(15, 0, 5, 20), ColorBgra.Yellow);
            return src;
        }

        [Fact]
        public void PolarToRectangularReadsRowsAsRadiiAndColumnsAsAngles()
        {
            // Row 16 is radius 8 around (10,10); column 0 is angle 0 (right), column 10 a half turn.
            using (Surface src = Bands())
            using (Surface dst = Host.Render("098_PaintDotNetEffects", src, "Quality=1"))
            {
                Assert.Equal(ColorBgra.Blue, dst[7, 0]);
                Assert.Equal(ColorBgra.Yellow, dst[0, 16]);
                Assert.Equal(ColorBgra.Red, dst[10, 16]);
            }
        }

        [Fact]
        public void RectangularToPolarReadsTheAngleAsColumnAndTheRadiusAsRow()
        {
            // Above the centre is column 0, left of it column 5, below it column 10, right of it 15.
            using (Surface src = Bands())
            using (Surface dst = Host.Render("098_PaintDotNetEffects", src, "Quality=1", "Choice=R2P"))
            {
                Assert.Equal(ColorBgra.Red, dst[10, 5]);
                Assert.Equal(ColorBgra.Green, dst[5, 10]);
                Assert.Equal(ColorBgra.Blue, dst[10, 15]);
                Assert.Equal(ColorBgra.Yellow, dst[15, 10]);
            }
        }

        [Fact]
        public void RectangularToPolarWrapsTheTurnedAngleAndClampsColumnsPastTheEdge()
        {
            // Turned a half turn, below the centre reads column 0 (red); a centre moved right reads
            // the last column (yellow) past the edge, not the pixel before's sample.
            using (Surface src = Bands())
            using (Surface turned = Host.Render("098_PaintDotNetEffects", src, "Quality=1", "Choice=R2P", "Angle=180"))
            using (Surface moved = Host.Render("098_PaintDotNetEffects", src, "Quality=1", "Choice=R2P", "Offset=0.5,0"))
            {
                Assert.Equal(ColorBgra.Red, turned[15, 15]);
                Assert.Equal(ColorBgra.Yellow, moved[19, 0]);
            }
        }
    }
}
