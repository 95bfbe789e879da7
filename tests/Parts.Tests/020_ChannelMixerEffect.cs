/*
 * Checks that the channel mixer builds each output channel from percentages of the input channels,
 * and that the monochrome switch puts one weighted sum into all three colour channels while alpha
 * stays at 128.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class ChannelMixerEffectTests
    {
        [Fact]
        public void MixesEachOutputChannelFromPercentagesOfTheInputChannels()
        {
            // Red and blue swapped, green at 50% of red + 50% of blue: (R 200, G 10, B 50) gives
            // (50, 125, 200), alpha kept. Monochrome with 30/59/11 gives (60 + 5.9 + 5.5) = 71.
            ColorBgra pixel = ColorBgra.FromBgra(50, 10, 200, 128);
            using (Surface src = Host.Filled(2, 2, pixel))
            {
                using (Surface dst = Host.Render("020_ChannelMixerEffect", src,
                    "Amount1=0", "Amount3=100", "Amount4=50", "Amount5=0", "Amount6=50", "Amount7=100", "Amount9=0"))
                {
                    Assert.Equal(ColorBgra.FromBgra(200, 125, 50, 128), dst[1, 1]);
                }
                using (Surface dst = Host.Render("020_ChannelMixerEffect", src, "Amount1=30", "Amount2=59", "Amount3=11", "Amount10=true"))
                {
                    // The sum 71.4 comes out as 71 in blue, green and red alike, and the source
                    // alpha of 128 passes through unchanged.
                    Assert.Equal(ColorBgra.FromBgra(71, 71, 71, 128), dst[1, 1]);
                }
            }
        }
    }
}
