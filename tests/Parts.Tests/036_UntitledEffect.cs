/*
 * Checks that the effect fills the area above the image diagonal with a gradient from the
 * secondary colour at the top to the primary colour at the diagonal, and makes the pixels below it
 * transparent.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class UntitledEffectTests
    {
        [Fact]
        public void BlendsSecondaryToPrimaryAboveTheDiagonalAndClearsBelowIt()
        {
            // 100x50: at x = 40 the diagonal is at t = 20; row 10 mixes the colours half and half.
            using (Surface src = Host.Filled(100, 50, ColorBgra.White))
            {
                StartOptions options = new StartOptions { PrimaryColor = ColorBgra.Red, SecondaryColor = ColorBgra.Blue };
                using (Surface dst = Host.Render("036_UntitledEffect", null, src, options))
                {
                    Assert.Equal(ColorBgra.Blue, dst[40, 0]);
                    // Row 10 is halfway down to the diagonal at 20, so red and blue each get 127.
                    Assert.Equal(ColorBgra.FromBgra(127, 0, 127, 255), dst[40, 10]);
                    // Row 21 lies just past the diagonal, so its alpha is 0.
                    Assert.Equal(0, dst[40, 21].A);
                }
            }
        }
    }
}
