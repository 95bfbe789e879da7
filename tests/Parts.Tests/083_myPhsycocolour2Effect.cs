using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class myPhsycocolour2EffectTests
    {
        [Fact]
        public void ShiftsEachChannelAlongASineByItsPhase()
        {
            // Separate colours: channel c becomes 128 + 128 sin(2 pi (c / 255 + k * shift)), k = 1, 2, 4
            // for blue, green, red. Blue 64 at shift 0 and black at shift 0.25 both give blue at
            // the crest and green and red at 128. In luminosity mode black stays mid-grey.
            using (Surface blue = Host.Filled(4, 4, ColorBgra.FromBgr(64, 0, 0)))
            using (Surface black = Host.Filled(4, 4, ColorBgra.Black))
            using (Surface a = Host.Render("083_myPhsycocolour2Effect", blue))
            using (Surface b = Host.Render("083_myPhsycocolour2Effect", black, "Amount2=0.25"))
            using (Surface c = Host.Render("083_myPhsycocolour2Effect", black, "Amount1=Amount1Option2", "Amount2=0.25"))
            {
                Assert.Equal(ColorBgra.FromBgr(255, 128, 128), a[1, 1]);
                Assert.Equal(ColorBgra.FromBgr(255, 128, 128), b[1, 1]);
                Assert.Equal(ColorBgra.FromBgr(128, 128, 128), c[1, 1]);
            }
        }
    }
}
