using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class SinWavesEffectTests
    {
        [Fact]
        public void ShiftsEachColumnByTheAmplitudeTimesTheSineOfItsPlace()
        {
            // One vertical period over width 20: column 5 is a quarter period in, so it reads 5
            // rows lower; column 0 is not moved; column 15 reads 5 rows higher, where (int)(0.5 - 2)
            // truncates to -1 and wraps to row 19.
            using (Surface src = new Surface(20, 20))
            {
                for (int y = 0; y < 20; y++)
                {
                    for (int x = 0; x < 20; x++) src[x, y] = ColorBgra.FromBgra((byte)(10 * y), 0, 0, 255);
                }
                using (Surface dst = Host.Render("123_SinWavesEffect", src, "Radius=5", "XCoef=1", "YCoef=0", "AntiA=false"))
                {
                    Assert.Equal(src[5, 8], dst[5, 3]);
                    Assert.Equal(src[0, 3], dst[0, 3]);
                    Assert.Equal(src[15, 19], dst[15, 3]);
                }
            }
        }
    }
}
