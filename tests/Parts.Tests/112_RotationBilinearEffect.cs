/*
 * Checks Rotation Bilinear: each output pixel samples the source rotated about a chosen centre.
 * Samples that fall outside the selection, or outside the image, take the secondary colour.
 */
using System.Drawing;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class RotationBilinearTests
    {
        [Fact]
        public void RotatesAboutTheCentreAndFillsTheUncoveredWithTheSecondaryColour()
        {
            // Half a turn about (5,5): (7,5) reads (3,5) in the blue half, (0,0) reads (10,10).
            using (Surface src = Host.Filled(10, 10, ColorBgra.White))
            {
                // The left half (columns 0–4) is blue, so after a half turn the blue moves to the
                // right half.
                src.Clear(new Rectangle(0, 0, 5, 10), ColorBgra.Blue);
                using (Surface dst = Host.Render("112_RotationBilinearEffect", null, src, new StartOptions { SecondaryColor = ColorBgra.Red }, "Amount2=180"))
                {
                    // (7,5) rotated about (5,5) reads (3,5), which is blue.
                    Assert.Equal(ColorBgra.Blue, dst[7, 5]);
                    // (2,5) reads (8,5), which is in the white half.
                    Assert.Equal(ColorBgra.White, dst[2, 5]);
                    // (0,0) reads (10,10), which is past the 10 × 10 image, so it takes the
                    // secondary red.
                    Assert.Equal(ColorBgra.Red, dst[0, 0]);
                }
            }
        }

        [Fact]
        public void SamplesLeftOfAndAboveTheSelectionAreUncovered()
        {
            // Half a turn about the selection's corner (2,2): (3,3) reads (1,1), outside it.
            using (Surface src = Host.Filled(10, 10, ColorBgra.Blue))
            using (Surface dst = Host.Render("112_RotationBilinearEffect", null, src,
                new StartOptions { SecondaryColor = ColorBgra.Red, Selection = new Rectangle(2, 2, 6, 6) }, "Amount2=180", "Amount1=-1,-1"))
            {
                // The whole source is blue, so red here can only mean that (1,1), left of and
                // above the selection, counts as uncovered.
                Assert.Equal(ColorBgra.Red, dst[3, 3]);
            }
        }
    }
}
