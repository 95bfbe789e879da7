using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class ColourDistort2EffectTests
    {
        [Fact]
        public void SubtractsEachChannelsPositionPatternWrappingModulo256()
        {
            // At (3, 5) on grey 50: red Times takes x*y = 15 off (35), blue Plus (x+y)/2 = 4 (46),
            // green Minus x-y = -2, a byte 254, which wraps 50 round to 52.
            using (Surface src = Host.Filled(6, 6, ColorBgra.FromBgr(50, 50, 50)))
            using (Surface dst = Host.Render("025_ColourDistort2Effect", src, "Amount1=Amount1Option3", "Amount4=2", "Amount5=Amount5Option2"))
            {
                Assert.Equal(ColorBgra.FromBgr(46, 52, 35), dst[3, 5]);
            }
        }
    }
}
