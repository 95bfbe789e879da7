using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class MosaicTests
    {
        private const string Part = "068_SelriRioEffectsMosaic";

        /// <summary>A 40x20 image whose pixel (x, y) has blue 5x and green 5y.</summary>
        private static Surface Ramp()
        {
            Surface src = new Surface(40, 20);
            for (int y = 0; y < 20; y++)
                for (int x = 0; x < 40; x++) src[x, y] = ColorBgra.FromBgra((byte)(5 * x), (byte)(5 * y), 0, 255);
            return src;
        }

        [Fact]
        public void CentreColourFillsEachTesseraAndAdhesiveFollowsTheGrid()
        {
            // Regular 10 px tesserae start half a tile before the image: the one over x 15..24,
            // y 5..14 takes the pixel at (20, 10); the 2 px adhesive runs along x = 5, 15, ...
            using (Surface src = Ramp())
            using (Surface dst = Host.Render(Part, null, src, new StartOptions { PrimaryColor = ColorBgra.Red },
                "TesseraeWidth=10", "TesseraeHeight=10", "Irregularity=0", "AdhesiveThickness=2"))
            {
                Assert.Equal(src[20, 10], dst[17, 7]);
                Assert.Equal(src[20, 10], dst[22, 12]);
                Assert.Equal(ColorBgra.Red, dst[15, 8]);
                Assert.Equal(ColorBgra.Red, dst[28, 5]);
            }
        }

        [Fact]
        public void AverageColourIsTheMeanOfTheTesseraesPixels()
        {
            // x 15..24 and y 5..14 average to blue 97.5 and green 47.5.
            using (Surface src = Ramp())
            using (Surface dst = Host.Render(Part, src, "TesseraeWidth=10", "TesseraeHeight=10", "Irregularity=0", "ColourAlgorithm=Average"))
            {
                Assert.Equal(ColorBgra.FromBgra(97, 47, 0, 255), dst[20, 10]);
            }
        }
    }
}
