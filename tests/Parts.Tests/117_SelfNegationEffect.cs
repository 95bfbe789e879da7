using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class SelfNegationEffectTests
    {
        [Fact]
        public void MultipliesEachChannelAndFoldsWhatPassesFullBrightness()
        {
            // Red negation 1 doubles red: 200 -> 400, folded as 510 - 400 = 110. Green negation 0
            // keeps 100. Blue negation 2 triples 90 -> 270, folded as 300 - 270 = 30.
            using (Surface src = Host.Filled(4, 4, ColorBgra.FromBgra(90, 100, 200, 128)))
            using (Surface dst = Host.Render("117_SelfNegationEffect", src, "Amount7=1", "Amount8=0", "Amount9=2", "Amount5=300"))
            {
                Assert.Equal(ColorBgra.FromBgra(30, 100, 110, 128), dst[2, 2]);
            }
        }
    }
}
