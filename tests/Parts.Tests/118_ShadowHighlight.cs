using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class ShadowHighlightTests
    {
        // Grey 60 under a blur of the same grey, default settings: Sb3 = 0.8, Sb2 = 50 / 70 - 0.24,
        // below the deep-shadow cap of 2, so each channel is multiplied by 1 + Sb2 = 1.474: 88.
        private static readonly ColorBgra Grey = ColorBgra.FromBgra(60, 60, 60, 255);
        private static readonly ColorBgra Recovered = ColorBgra.FromBgra(88, 88, 88, 255);

        [Fact]
        public void LiftsShadowsByTheBoostOfTheBlurredBrightnessAndTheSwitchTurnsItOff()
        {
            using (Surface src = Host.Filled(16, 16, Grey))
            using (Surface dst = Host.Render("118_ShadowHighlight", src))
            using (Surface off = Host.Render("118_ShadowHighlight", src, "checkBox2=false"))
            {
                Assert.Equal(Recovered, dst[8, 8]);
                Assert.Equal(Grey, off[8, 8]);
            }
        }

        [Fact]
        public void DialogOkGivesTheDefaultTokenThatRenders()
        {
            using (Surface src = Host.Filled(16, 16, Grey))
            using (Surface dst = Host.Render("118_ShadowHighlight", null, src, new StartOptions { Dialog = true, Accept = true }))
            {
                Assert.Equal(Recovered, dst[8, 8]);
            }
        }
    }
}
