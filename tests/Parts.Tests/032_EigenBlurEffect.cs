using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class EigenBlurEffectTests
    {
        [Fact]
        public void BlursWithANormalisedGaussianMirroredOrWrappedAtTheEdges()
        {
            // Sigma 1 (7 taps): the centre weight is 0.399 per axis, so a white pixel keeps
            // 255 * 0.399^2 = 41 and its neighbour gets 255 * 0.399 * 0.242 = 25. A white pixel on
            // the left edge reaches the right edge only when tileable.
            using (Surface src = Host.Filled(21, 21, ColorBgra.Black))
            {
                src[10, 10] = ColorBgra.White;
                src[0, 4] = ColorBgra.White;
                using (Surface dst = Host.Render("032_EigenBlurEffect", src, "Amount1=1", "Amount2=true"))
                {
                    Assert.Equal(ColorBgra.FromBgr(41, 41, 41), dst[10, 10]);
                    Assert.Equal(25, dst[11, 10].G);
                    Assert.Equal(0, dst[20, 4].R);
                }
                using (Surface dst = Host.Render("032_EigenBlurEffect", src, "Amount1=1", "Amount2=true", "Amount3=true"))
                {
                    Assert.Equal(25, dst[20, 4].R);
                }
            }
        }

        [Fact]
        public void SigmaZeroLeavesTheImageUnchanged()
        {
            using (Surface src = Host.Filled(5, 5, ColorBgra.FromBgra(10, 20, 30, 200)))
            using (Surface dst = Host.Render("032_EigenBlurEffect", src, "Amount1=0", "Amount2=true"))
            {
                Assert.Equal(src[2, 2], dst[2, 2]);
            }
        }
    }
}
