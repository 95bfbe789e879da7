using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class JPEGEffectTests
    {
        [Fact]
        public void ExtentLowersTheJpegQualityOfTheWholeImage()
        {
            // A one-pixel black and white checkerboard: at Extent 0 (quality 100) it survives
            // the encoding; at Extent 100 (quality 0) the fine detail is quantised away to grey.
            using (Surface src = new Surface(16, 16))
            {
                for (int y = 0; y < 16; y++)
                    for (int x = 0; x < 16; x++) src[x, y] = (x + y) % 2 == 0 ? ColorBgra.Black : ColorBgra.White;
                using (Surface fine = Host.Render("064_JPEGEffect", src, "Extent=0"))
                using (Surface coarse = Host.Render("064_JPEGEffect", src, "Extent=100"))
                {
                    Assert.InRange(fine[4, 4].R, 0, 40);
                    Assert.InRange(fine[5, 4].R, 215, 255);
                    Assert.InRange(coarse[4, 4].R, 88, 168);
                    Assert.InRange(coarse[5, 4].R, 88, 168);
                }
            }
        }
    }
}
