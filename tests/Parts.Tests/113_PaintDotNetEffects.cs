using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class ScreenPixelTests
    {
        private static readonly ColorBgra Source = ColorBgra.FromBgra(30, 60, 90, 255);

        [Fact]
        public void SplitsEachBlockIntoRedGreenAndBlueStripesOfTheAmountsWidth()
        {
            // Amount 2: blocks of 6, red in columns 0-1, green in 2-3, blue in 4-5.
            using (Surface src = Host.Filled(12, 6, Source))
            using (Surface dst = Host.Render("113_PaintDotNetEffects", src, "Amount=2"))
            {
                Assert.Equal(ColorBgra.FromBgra(0, 0, 90, 255), dst[1, 3]);
                Assert.Equal(ColorBgra.FromBgra(0, 60, 0, 255), dst[2, 3]);
                Assert.Equal(ColorBgra.FromBgra(30, 0, 0, 255), dst[11, 3]);
            }
        }

        [Fact]
        public void DialogOkGivesTheSlidersTokenThatRenders()
        {
            // The slider starts at 1: stripes one pixel wide.
            using (Surface src = Host.Filled(6, 3, Source))
            using (Surface dst = Host.Render("113_PaintDotNetEffects", null, src, new StartOptions { Dialog = true, Accept = true }))
            {
                Assert.Equal(ColorBgra.FromBgra(0, 60, 0, 255), dst[4, 0]);
            }
        }

        [Fact]
        public void StripesKeepTheImagesGridInASelectionOffTheGrid()
        {
            // Blocks of 6 from the image's left edge: column 2 is green even where the selection starts.
            using (Surface src = Host.Filled(12, 6, Source))
            using (Surface dst = Host.Render("113_PaintDotNetEffects", null, src, new StartOptions { Selection = new System.Drawing.Rectangle(2, 0, 10, 6) }, "Amount=2"))
            {
                Assert.Equal(ColorBgra.FromBgra(0, 60, 0, 255), dst[2, 3]);
            }
        }
    }
}
