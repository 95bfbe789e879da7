using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class TubeObliqueTests
    {
        [Fact]
        public void ShiftsRowsByTheCosineOfTheirHeightAroundTheCentreRow()
        {
            // Red = 2x on 100x100. Offset X 1, step 50: the shift is (cos(asin(2(y-50)/100)) - 1)
            // * -25, so the centre row stays and the top row samples 25 to the right.
            using (Surface src = new Surface(100, 100))
            {
                for (int y = 0; y < 100; y++)
                    for (int x = 0; x < 100; x++) src[x, y] = ColorBgra.FromBgr(0, 0, (byte)(2 * x));
                using (Surface dst = Host.Render("148_TubeOblique", src, "Offset=1,0", "AALevel=1"))
                {
                    Assert.Equal(20, dst[10, 50].R);
                    Assert.InRange(dst[10, 0].R, 69, 70);
                }
            }
        }

        [Fact]
        public void ASelectionAwayFromTheOriginKeepsItsOwnPixels()
        {
            // Offset 0 shifts nothing, so the selection in the middle is left as it was.
            using (Surface src = new Surface(60, 60))
            {
                for (int y = 0; y < 60; y++)
                    for (int x = 0; x < 60; x++) src[x, y] = ColorBgra.FromBgr((byte)(4 * y), 0, (byte)(4 * x));
                using (Surface dst = Host.Render("148_TubeOblique", null, src, new StartOptions { Selection = new System.Drawing.Rectangle(20, 20, 20, 20) }, "AALevel=1"))
                {
                    Assert.Equal(src[25, 35], dst[25, 35]);
                    Assert.Equal(src[38, 22], dst[38, 22]);
                }
            }
        }
    }
}
