using System.Drawing;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class ContourFillerTests
    {
        [Fact]
        public void PeelsRingsFromBorderToCentreColour()
        {
            // A 5x5 opaque square; Mix 2 peels two rings: the outer at 0 (border colour), the
            // next at 0.5; the middle pixel keeps the centre colour. No smoothing.
            using (Surface src = Host.Filled(11, 11, ColorBgra.TransparentBlack))
            {
                src.Clear(new Rectangle(3, 3, 5, 5), ColorBgra.Red);
                using (Surface dst = Host.Render("139_SyvaTix", src, "Amount1=2", "Amount2=#FFFFFF", "Amount3=#000000", "Amount5=0"))
                {
                    Assert.Equal(ColorBgra.Black, dst[3, 3]);
                    Assert.Equal(ColorBgra.FromBgr(127, 127, 127), dst[4, 4]);
                    Assert.Equal(ColorBgra.White, dst[5, 5]);
                    Assert.Equal(0, dst[1, 1].A);
                }
            }
        }

        [Fact]
        public void LateSlicesStayWithinTheCentreColour()
        {
            // Mix 31 peels 31 rings of a 61x61 square; with 28 slices the last ring (the middle
            // pixel, fill 30/31) is slice 27 of 28, so its grey is 245, not past white.
            using (Surface src = Host.Filled(63, 63, ColorBgra.TransparentBlack))
            {
                src.Clear(new Rectangle(1, 1, 61, 61), ColorBgra.Red);
                using (Surface dst = Host.Render("139_SyvaTix", src, "Amount1=31", "Amount2=#FFFFFF", "Amount3=#000000", "Amount4=28", "Amount5=0"))
                {
                    Assert.Equal(ColorBgra.FromBgr(245, 245, 245), dst[31, 31]);
                }
            }
        }
    }
}
