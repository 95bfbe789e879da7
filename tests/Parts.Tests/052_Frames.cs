using System.Drawing;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class FramesTests
    {
        [Fact]
        public void SingleBorderPaintsTheBandInsideTheSelectionMargin()
        {
            // Selection (10, 10, 40, 30), margin 2, band 3: the band covers x 12..14 on the left
            // and x 45..47 on the right; the secondary colour with Invert on.
            StartOptions options = new StartOptions { Selection = new Rectangle(10, 10, 40, 30), SecondaryColor = ColorBgra.Red };
            using (Surface src = Host.Filled(60, 50, ColorBgra.Gray))
            using (Surface dst = Host.Render("052_Frames", null, src, options, "Choice=PC", "Distance=2", "WidthExt=3", "Invert=true"))
            {
                Assert.Equal(ColorBgra.Red, dst[12, 20]);
                Assert.Equal(ColorBgra.Red, dst[47, 20]);
                Assert.Equal(ColorBgra.Red, dst[30, 14]);
                Assert.Equal(ColorBgra.Gray, dst[11, 20]);
                Assert.Equal(ColorBgra.Gray, dst[15, 20]);
                Assert.Equal(ColorBgra.Gray, dst[5, 5]);
            }
        }

        [Fact]
        public void TheCornerSplitsRunAlongTheSelectionsOwnDiagonals()
        {
            // FR1 on (30, 10, 40, 40): the left band is secondary below the diagonal from the
            // selection's corner, not the image's; the top band is primary away from its corners.
            StartOptions options = new StartOptions { Selection = new Rectangle(30, 10, 40, 40) };
            using (Surface src = Host.Filled(80, 60, ColorBgra.Gray))
            using (Surface dst = Host.Render("052_Frames", null, src, options, "Choice=FR1"))
            {
                Assert.Equal(ColorBgra.White, dst[31, 20]);
                Assert.Equal(ColorBgra.Black, dst[45, 12]);
            }
        }
    }
}
