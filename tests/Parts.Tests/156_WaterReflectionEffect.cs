using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class WaterReflectionTests
    {
        [Fact]
        public void MirrorsTheRowsBelowTheShore()
        {
            // Red = 5y on 20x40; shore at 50% (row 20). Distort -100 and start angle 0 flatten
            // the waves, so row 30 shows row 2 * 20 - 30 = 10; rows above the shore stay.
            using (Surface src = new Surface(20, 40))
            {
                for (int y = 0; y < 40; y++)
                    for (int x = 0; x < 20; x++) src[x, y] = ColorBgra.FromBgr(0, 0, (byte)(5 * y));
                using (Surface dst = Host.Render("156_WaterReflectionEffect", src, "DistortX=-2"))
                {
                    Assert.Equal(50, dst[10, 30].R);
                    Assert.Equal(25, dst[10, 5].R);
                }
            }
        }

        [Fact]
        public void ADistanceOfZeroMirrorsTheWholeImage()
        {
            // Red = 5y on 20x40, shore at row 0: row 30 shows row -30, wrapped to 40 - 30 = 10.
            using (Surface src = new Surface(20, 40))
            {
                for (int y = 0; y < 40; y++)
                    for (int x = 0; x < 20; x++) src[x, y] = ColorBgra.FromBgr(0, 0, (byte)(5 * y));
                using (Surface dst = Host.Render("156_WaterReflectionEffect", src, "Distance=0", "DistortX=-2"))
                {
                    Assert.Equal(ColorBgra.FromBgr(0, 0, 50), dst[10, 30]);
                }
            }
        }

        [Fact]
        public void RippleFlipsOnlyPastTheRightEdgeAndAlphaIsAveraged()
        {
            // Red = x on 200x40, shore row 20, period 1: at (57, 30) the wave is
            // 2 * sin((57 + 100) / 20), about +2, so the sample is x 59, inside the width (the
            // height is no limit). A uniform alpha of 100 blurred over 3x3 samples stays 100.
            using (Surface src = new Surface(200, 40))
            {
                for (int y = 0; y < 40; y++)
                    for (int x = 0; x < 200; x++) src[x, y] = ColorBgra.FromBgr(0, 0, (byte)x);
                using (Surface dst = Host.Render("156_WaterReflectionEffect", src, "Scale=1"))
                {
                    Assert.InRange(dst[57, 30].R, 58, 59);
                }
            }
            using (Surface src = Host.Filled(20, 40, ColorBgra.FromBgra(0, 0, 255, 100)))
            using (Surface dst = Host.Render("156_WaterReflectionEffect", src, "Blur=1"))
            {
                Assert.InRange(dst[10, 30].A, 99, 100);
            }
        }
    }
}
