using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class SeamlessMoveEffectTests
    {
        [Fact]
        public void ShiftsByTheFractionOfHalfTheSizePlusTheFineTuneAndWrapsAround()
        {
            // Width 20: position x 0.5 gives tx = -5, fine tune x 2 makes it -7; column 0 reads 13.
            // Height 10: position y -0.4 gives ty = 2; row 9 reads row 1.
            using (Surface src = new Surface(20, 10))
            {
                for (int y = 0; y < 10; y++)
                {
                    for (int x = 0; x < 20; x++) src[x, y] = ColorBgra.FromBgra((byte)x, (byte)y, 0, 255);
                }
                using (Surface dst = Host.Render("114_SeamlessMoveEffect", src, "Amount1=0.5,-0.4", "Amount2=2"))
                {
                    Assert.Equal(src[13, 1], dst[0, 9]);
                    Assert.Equal(src[0, 5], dst[7, 3]);
                }
            }
        }
    }
}
