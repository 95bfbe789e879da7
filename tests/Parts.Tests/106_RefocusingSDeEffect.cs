using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class RefocusingSDeTests
    {
        /// <summary>Grey 90 with one pixel of 100.</summary>
        private static Surface Spot(int width, int height, int x, int y)
        {
            Surface src = Host.Filled(width, height, ColorBgra.FromBgr(90, 90, 90).NewAlpha(200));
            src[x, y] = ColorBgra.FromBgr(100, 100, 100).NewAlpha(200);
            return src;
        }

        [Fact]
        public void PushesAPixelAwayFromSimilarNeighbours()
        {
            using (Surface src = Spot(5, 5, 2, 2))
            using (Surface dst = Host.Render("106_RefocusingSDeEffect", src, "Amount1=2"))
            {
                Assert.InRange(dst[2, 2].R, 101, 255);
                Assert.InRange(dst[1, 2].R, 0, 89);
                Assert.Equal(200, dst[2, 2].A);
            }
        }

        [Fact]
        public void NeighboursAboveAndBelowCount()
        {
            // A one-pixel-wide column, rendered a row at a time: its only neighbours lie above and
            // below, in the other rows.
            using (Surface src = Spot(1, 5, 0, 2))
            using (Surface dst = Host.Render("106_RefocusingSDeEffect", src, "Amount1=2"))
            {
                Assert.InRange(dst[0, 2].R, 101, 255);
                Assert.InRange(dst[0, 1].R, 0, 89);
            }
        }
    }
}
