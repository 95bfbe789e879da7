using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class ColorAberationEffectTests
    {
        [Fact]
        public void ShiftsAChannelByItsOffsetAndFillsFromThePrimaryColourBeyondTheEdge()
        {
            // Red rises 20 a column; a red offset of 0.02 in pixel mode samples red 2 pixels to the
            // left, and columns 0 and 1, whose sample falls outside, take the primary colour's red.
            using (Surface src = new Surface(10, 1))
            {
                for (int x = 0; x < 10; x++) src[x, 0] = ColorBgra.FromBgr(7, 9, (byte)(x * 20));
                using (Surface dst = Host.Render("023_coloraberationEffect", null, src, new StartOptions { PrimaryColor = ColorBgra.FromBgr(0, 0, 127) },
                    "Amount1=0.02,0", "Amount4=Amount4Option5", "Amount5=Amount5Option2"))
                {
                    Assert.Equal(ColorBgra.FromBgr(7, 9, 100), dst[7, 0]);
                    Assert.Equal(ColorBgra.FromBgr(7, 9, 127), dst[1, 0]);
                }
            }
        }
    }
}
