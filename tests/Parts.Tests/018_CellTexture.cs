using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class CellTextureTests
    {
        [Fact]
        public void ShadesEachPixelByItsDistanceToTheNearestCellPoint()
        {
            // A 20 x 20 image in cells of 5 holds 16 points, one per cell; only the pixel on a
            // point (distance 0) takes the pure foreground, the others blend towards the
            // background. The source is not read.
            using (Surface src = Host.Filled(20, 20, ColorBgra.White))
            using (Surface dst = Host.Render("018_CellTexture", src, "Foreground=#FF0000", "Background=#0000FF", "Spacing=5"))
            {
                int onPoints = 0;
                for (int y = 0; y < 20; y++)
                {
                    for (int x = 0; x < 20; x++)
                    {
                        ColorBgra c = dst[x, y];
                        if (c == ColorBgra.Red) onPoints++;
                        Assert.Equal(0, c.G);
                        Assert.Equal(255, c.A);
                        Assert.InRange(c.R + c.B, 254, 255);
                    }
                }
                Assert.Equal(16, onPoints);
            }
        }
    }
}
