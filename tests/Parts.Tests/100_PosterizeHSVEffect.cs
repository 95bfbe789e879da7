/*
 * Checks Posterize HSV: each pixel's value snaps to the nearest of a set number of levels, with
 * one count for grey pixels and one for coloured pixels.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class PosterizeHSVTests
    {
        [Fact]
        public void PosterizesTheValueOfGreyAndColouredPixels()
        {
            // Grey 77 (V 0.30) on 3 grey levels snaps to 0.5 -> 127; red 200 (V 0.78) on 2 levels to 1.
            using (Surface src = Host.Filled(2, 1, ColorBgra.FromBgr(77, 77, 77)))
            {
                // The partial alpha shows that the posterize leaves alpha as it is.
                src[1, 0] = ColorBgra.FromBgr(0, 0, 200).NewAlpha(90);
                using (Surface dst = Host.Render("100_PosterizeHSVEffect", src, "Amount17=true", "Amount19=3"))
                {
                    Assert.Equal(ColorBgra.FromBgr(127, 127, 127), dst[0, 0]);
                    // V 0.78 on two levels (0 or 1) rounds up to 1, which gives red 255, and alpha
                    // 90 stays.
                    Assert.Equal(ColorBgra.FromBgr(0, 0, 255).NewAlpha(90), dst[1, 0]);
                }
            }
        }
    }
}
