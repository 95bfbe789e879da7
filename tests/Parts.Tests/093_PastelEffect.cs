using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class PastelTests
    {
        [Fact]
        public void OilPaintsThenSnapsTheHueAndBrightens()
        {
            // The oil paint turns a lone blue pixel into the 200,100,0 around it; then hue 30, S 1,
            // V 0.78/3+0.8 -> 1.
            using (Surface src = Host.Filled(6, 6, ColorBgra.FromBgr(0, 100, 200)))
            {
                src[3, 3] = ColorBgra.Blue;
                using (Surface dst = Host.Render("093_PastelEffect", src))
                {
                    Assert.Equal(ColorBgra.FromBgr(0, 127, 255), dst[3, 3]);
                }
            }
        }
    }
}
