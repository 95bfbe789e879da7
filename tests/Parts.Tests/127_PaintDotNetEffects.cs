using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class SplashesTests
    {
        [Fact]
        public void DrawsTheSplashOutlineThroughItsTipsAroundTheSelectionsCentre()
        {
            // With no rotation the first tip lies at the external radius right of the centre
            // (50, 50); the valleys at the internal radius keep the centre clear.
            using (Surface src = Host.Filled(100, 100, ColorBgra.White))
            {
                StartOptions options = new StartOptions { PrimaryColor = ColorBgra.Blue };
                using (Surface dst = Host.Render("127_PaintDotNetEffects", null, src, options, "ExtRadius=30", "IntRadius=15"))
                {
                    Assert.Equal(ColorBgra.Blue, dst[80, 50]);
                    Assert.Equal(ColorBgra.White, dst[50, 50]);
                }
            }
        }
    }
}
