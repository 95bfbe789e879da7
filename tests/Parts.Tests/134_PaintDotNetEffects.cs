using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class TilesReflectionTests
    {
        [Fact]
        public void WarpsAlongTheTangentAroundTheImageCentre()
        {
            // Red = x. Unrotated, curvature 10 (intensity 10), tile size 100: a pixel 25 to the
            // right of the centre (100, 50) samples x1 + 10 * tan(25 * PI / 100) = 35 to the right.
            using (Surface src = new Surface(200, 100))
            {
                for (int y = 0; y < 100; y++)
                    for (int x = 0; x < 200; x++) src[x, y] = ColorBgra.FromBgr(0, 0, (byte)x);
                using (Surface dst = Host.Render("134_PaintDotNetEffects", src, "RotationX=0", "CurvatureX=10", "Quality=1"))
                {
                    Assert.Equal(100, dst[100, 50].R);
                    Assert.InRange(dst[125, 50].R, 134, 135);
                }
            }
        }
    }
}
