using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class DistortingMirrorEffectTests
    {
        [Fact]
        public void ShiftsPixelsByTheWaveAndFoldsPositionsPastTheEdgeBack()
        {
            // Red is 8 per column. Wave X 10 at angle 90, X only, no supersampling: column 5 reads
            // about 5 + 10 cos 5° = 15; column 25 reads about 34, folded back by the width to 4.
            using (Surface src = new Surface(30, 2))
            {
                for (int y = 0; y < 2; y++) for (int x = 0; x < 30; x++) src[x, y] = ColorBgra.FromBgr(0, 0, (byte)(x * 8));
                using (Surface dst = Host.Render("028_DistortingMirrorEffect", src, "Amount1=10", "Amount2=0", "Amount7=90", "Amount8=Amount8Option2", "Amount11=0"))
                {
                    Assert.Equal(15 * 8, dst[5, 0].R);
                    Assert.Equal(4 * 8, dst[25, 0].R);
                }
            }
        }

        [Fact]
        public void FoldsPositionsLeftOfTheSelectionBackFromTheRight()
        {
            // Wave X -10: column 5 reads about 5 - 10 cos 5° = -4, folded back by the width to 26.
            using (Surface src = new Surface(30, 2))
            {
                for (int y = 0; y < 2; y++) for (int x = 0; x < 30; x++) src[x, y] = ColorBgra.FromBgr(0, 0, (byte)(x * 8));
                using (Surface dst = Host.Render("028_DistortingMirrorEffect", src, "Amount1=-10", "Amount2=0", "Amount7=90", "Amount8=Amount8Option2", "Amount11=0"))
                {
                    Assert.Equal(26 * 8, dst[5, 0].R);
                }
            }
        }
    }
}
