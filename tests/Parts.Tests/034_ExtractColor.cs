/*
 * Checks that colour extraction keeps pixels whose chosen channel falls within its range and turns
 * the others grey at their own alpha. It also checks that accepting the dialog passes the slider
 * range on as the render's token. Both tests start from the same two pixels.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class ExtractColorTests
    {
        /// <summary>
        /// The caller owns the new surface and disposes of it in its using block.
        /// </summary>
        private static Surface TwoPixels()
        {
            // (0,0) red 250, (1,0) red 100; green 30, blue 50 and alpha 180 in both.
            Surface src = new Surface(2, 1);
            src[0, 0] = ColorBgra.FromBgra(50, 30, 250, 180);
            src[1, 0] = ColorBgra.FromBgra(50, 30, 100, 180);
            return src;
        }

        [Fact]
        public void KeepsPixelsInTheChannelsRangeAndGreysTheRestKeepingAlpha()
        {
            using (Surface src = TwoPixels())
            using (Surface dst = Host.Render("034_ExtractColor", src, "Source=Red", "RedStart=200"))
            {
                Assert.Equal(src[0, 0], dst[0, 0]);
                // Red 100 is below the start of 200, so the pixel turns grey at the mean of its
                // channels: (50 + 30 + 100) / 3 = 60.
                Assert.Equal(ColorBgra.FromBgra(60, 60, 60, 180), dst[1, 0]);
            }
        }

        [Fact]
        public void DialogOkGivesTheSlidersRangesAsItsToken()
        {
            // The dialog shows To red 150 on its sliders and OK reads it back: only 100 passes.
            using (Surface src = TwoPixels())
            {
                // Dialog with Accept renders through the effect's dialog and presses OK, so the To
                // red 150 reaches the render only through the token the dialog builds.
                StartOptions options = new StartOptions { Dialog = true, Accept = true };
                using (Surface dst = Host.Render("034_ExtractColor", null, src, options, "Source=Red", "RedEnd=150"))
                {
                    // Red 250 is above 150 and turns grey: (50 + 30 + 250) / 3 = 110.
                    Assert.Equal(ColorBgra.FromBgra(110, 110, 110, 180), dst[0, 0]);
                    Assert.Equal(src[1, 0], dst[1, 0]);
                }
            }
        }
    }
}
