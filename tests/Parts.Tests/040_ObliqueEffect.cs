using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class ObliqueTests
    {
        [Fact]
        public void ShiftsEachRowByItsDistanceFromTheCentreWrappingAround()
        {
            // 20x10, offset (0.5,0): row 9 lies 4 rows below the centre, so it reads 2 columns
            // to the right, wrapping past the right edge; the centre row stays.
            using (Surface src = new Surface(20, 10))
            {
                for (int y = 0; y < 10; y++)
                    for (int x = 0; x < 20; x++)
                        src[x, y] = ColorBgra.FromBgra((byte)x, (byte)y, 0, 255);
                using (Surface dst = Host.Render("040_ObliqueEffect", src, "Offset=0.5,0"))
                {
                    Assert.Equal(src[5, 9], dst[3, 9]);
                    Assert.Equal(src[1, 9], dst[19, 9]);
                    Assert.Equal(src[7, 5], dst[7, 5]);
                }
            }
        }
    }
}
