using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class MakeTransparentTests
    {
        [Fact]
        public void RemovesTheBackgroundColourAndKeepsWhatIsNeededToRebuildTheRest()
        {
            // On white (the primary colour by default), grey 128 becomes black at alpha 127 and
            // white itself fully transparent.
            StartOptions options = new StartOptions { PrimaryColor = ColorBgra.White };
            using (Surface src = Host.Filled(4, 4, ColorBgra.FromBgr(128, 128, 128)))
            {
                src[0, 0] = ColorBgra.White;
                using (Surface dst = Host.Render("084_MakeTransparent", null, src, options))
                {
                    Assert.Equal(ColorBgra.FromBgra(0, 0, 0, 127), dst[2, 2]);
                    Assert.Equal(ColorBgra.FromBgra(255, 255, 255, 0), dst[0, 0]);
                }
            }
        }
    }
}
