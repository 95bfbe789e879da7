/*
 * Renders 009_AverageSelectionColorEffect over a red-left, blue-right image with a selection
 * starting at x = 5, and checks pixels inside and outside it.
 */
using System.Drawing;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class AverageSelectionColorEffectTests
    {
        [Fact]
        public void FillsWithTheMeanColourOfTheSelectionKeepingEachAlpha()
        {
            using (Surface src = Host.Filled(20, 10, ColorBgra.Red))
            {
                src.Clear(new Rectangle(10, 0, 10, 10), ColorBgra.Blue);
                // This blue pixel has alpha 100; it must keep that alpha while taking the averaged
                // colour.
                src[15, 5] = ColorBgra.FromBgra(255, 0, 0, 100);
                using (Surface dst = Host.Render("009_AverageSelectionColorEffect", null, src, new StartOptions { Selection = new Rectangle(5, 0, 15, 10) }))
                {
                    // 50 red and 100 blue pixels selected: (0, 0, 85) in RGB, blue 170.
                    Assert.Equal(ColorBgra.FromBgra(170, 0, 85, 255), dst[6, 1]);
                    Assert.Equal(ColorBgra.FromBgra(170, 0, 85, 100), dst[15, 5]);
                    // (2, 2) lies left of the selection, so it stays red.
                    Assert.Equal(ColorBgra.Red, dst[2, 2]);
                }
            }
        }
    }
}
