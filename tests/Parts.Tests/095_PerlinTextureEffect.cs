using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class PerlinTextureTests
    {
        [Fact]
        public void GreyNoiseIsMixedWithTheSource()
        {
            // One harmonic at whole pixel coordinates gives noise 0: grey (128 + 255 + 128) / 3 =
            // 170, mixed half and half with black.
            using (Surface src = Host.Filled(8, 8, ColorBgra.Black))
            using (Surface dst = Host.Render("095_PerlinTextureEffect", src, "Amount5=1", "Amount3=1", "Amount10=50"))
            {
                Assert.Equal(ColorBgra.FromBgr(85, 85, 85), dst[3, 6]);
                // The first pixel rendered, while the noise tables are built.
                Assert.Equal(ColorBgra.FromBgr(85, 85, 85), dst[0, 0]);
            }
        }

        [Fact]
        public void TheFourLatticeCornersTakeTheirOwnGradients()
        {
            // The second harmonic samples (0.5, 0) at pixel (5, 0), where the noise is a quarter of
            // the x difference of the gradients at corners (0,0) and (1,0), and (0, 0.5) at pixel
            // (0, 5), a quarter of the y difference at (0,0) and (0,1). A single gradient for all
            // corners gives noise 0 at both: rainbow 128, 255, 128 (give or take rounding).
            using (Surface src = Host.Filled(8, 8, ColorBgra.Black))
            using (Surface dst = Host.Render("095_PerlinTextureEffect", src, "Amount3=2", "Amount2=1000", "Amount1=10"))
            {
                Assert.Equal(ColorBgra.FromBgr(128, 255, 128), dst[0, 0]);
                Assert.InRange(System.Math.Abs(dst[5, 0].R - 128) + System.Math.Abs(dst[5, 0].B - 128), 16, 512);
                Assert.InRange(System.Math.Abs(dst[0, 5].R - 128) + System.Math.Abs(dst[0, 5].B - 128), 16, 512);
            }
        }

        [Fact]
        public void EachLatticeCellTakesItsOwnGradients()
        {
            // The second harmonic samples (0.5, 0.2) at pixel (5, 2) and (1.5, 0.2) at pixel (15, 2):
            // the same place in two cells, whose corners take other gradients.
            using (Surface src = Host.Filled(20, 20, ColorBgra.Black))
            using (Surface dst = Host.Render("095_PerlinTextureEffect", src, "Amount3=2", "Amount2=1000", "Amount1=10"))
            {
                Assert.NotEqual(dst[5, 2], dst[15, 2]);
                Assert.NotEqual(dst[2, 5], dst[2, 15]);
            }
        }

        [Fact]
        public void NoiseRunsOnAcrossTheCellEdges()
        {
            // Beta 0.01 puts the second harmonic's cell edges at pixels 100 and, with Range 64 (the
            // tables read back down from cell 128), 12900; Alpha 0.1 and Scale 10 weigh it 1. A step
            // across an edge moves the noise by a hundredth of a cell, as inside one: no jump.
            using (Surface src = Host.Filled(101, 101, ColorBgra.Black))
            using (Surface dst = Host.Render("095_PerlinTextureEffect", src, "Amount3=2", "Amount2=100", "Amount1=1000", "Amount9=10"))
            {
                Assert.InRange(dst[99, 50].R - dst[100, 50].R, -4, 4);
                Assert.InRange(dst[50, 99].R - dst[50, 100].R, -4, 4);
            }
            using (Surface src = Host.Filled(12901, 51, ColorBgra.Black))
            using (Surface dst = Host.Render("095_PerlinTextureEffect", null, src, new StartOptions { Selection = new System.Drawing.Rectangle(12899, 50, 2, 1) },
                "Amount3=2", "Amount2=100", "Amount1=1000", "Amount9=10", "Amount6=64"))
            {
                Assert.InRange(dst[12899, 50].R - dst[12900, 50].R, -4, 4);
            }
        }
    }
}
