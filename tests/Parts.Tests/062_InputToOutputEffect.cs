using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class InputToOutputEffectTests
    {
        private const string Part = "062_InputToOutputEffect";

        [Fact]
        public void GreyOutputShowsTheChosenInputOpaque()
        {
            // Red input to grey output: the red byte comes back through the sRGB curve as grey, opaque.
            using (Surface src = Host.Filled(4, 4, ColorBgra.FromBgra(50, 10, 200, 128)))
            using (Surface dst = Host.Render(Part, src, "Amount1=0", "Amount2=0"))
            {
                Assert.Equal(ColorBgra.FromBgra(200, 200, 200, 255), dst[1, 1]);
            }
        }

        [Fact]
        public void OriginalOutputKeepsAlphaWithSrgbOn()
        {
            // Alpha goes through the sRGB curve and back; 128 came back as 26.
            ColorBgra half = ColorBgra.FromBgra(50, 10, 200, 128);
            using (Surface src = Host.Filled(4, 4, half))
            using (Surface dst = Host.Render(Part, src, "Amount1=3", "Amount2=2", "Amount6=true"))
            {
                Assert.Equal(half, dst[1, 1]);
            }
        }
    }
}
