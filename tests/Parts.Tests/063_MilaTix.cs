/*
 * Renders the 063 effect on a uniform 4x4 surface and checks the centre pixel, first with the
 * dialog's accepted starting token and then with each arithmetic mode set by name.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class MilaTixTests
    {
        private const string Part = "063_MilaTix";

        // Intensity (0.114 B + 0.587 G + 0.299 R) / 255 = 0.378, 96.45 on the byte scale.
        private static readonly ColorBgra Pixel = ColorBgra.FromBgra(200, 100, 50, 255);

        [Fact]
        public void DialogsStartTokenMultipliesTheColourChannelsByTheIntensity()
        {
            using (Surface src = Host.Filled(4, 4, Pixel))
            using (Surface dst = Host.Render(Part, null, src, new StartOptions { Dialog = true, Accept = true }))
            {
                // Each channel is multiplied by the intensity 0.378 and truncated: 200 gives 75.6,
                // so 75; 100 gives 37; 50 gives 18.
                Assert.Equal(ColorBgra.FromBgra(75, 37, 18, 255), dst[2, 2]);
            }
        }

        /// <summary>
        /// Addition gives 296, 196 and 146, clamped to 255, 196, 146. Subtraction gives 103, 3 and
        /// -46, clamped to 103, 3, 0. Division by 0.378 gives 528, 264 and 132, clamped to 255,
        /// 255, 132.
        /// </summary>
        [Theory]
        [InlineData("Addition", 255, 196, 146)]
        [InlineData("Subtraction", 103, 3, 0)]
        [InlineData("Division", 255, 255, 132)]
        public void ArithmeticClampsChannelsInsteadOfWrapping(string mode, int b, int g, int r)
        {
            using (Surface src = Host.Filled(4, 4, Pixel))
            using (Surface dst = Host.Render(Part, src, "mode=" + mode))
            {
                Assert.Equal(ColorBgra.FromBgra((byte)b, (byte)g, (byte)r, 255), dst[2, 2]);
            }
        }
    }
}
