using System.Drawing;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class myEarths1EffectTests
    {
        [Fact]
        public void PaintsEachGreyBandInItsEarthColourAfterTheBlur()
        {
            // Grey 150 lies in [130, 160) (yellow ochre), 250 above 220 (flake white); the blur
            // (radius 5) brings the first grey-250 pixel of the edge into [190, 220), Naples yellow.
            using (Surface src = Host.Filled(30, 10, ColorBgra.FromBgr(150, 150, 150)))
            {
                src.Clear(new Rectangle(15, 0, 15, 10), ColorBgra.FromBgr(250, 250, 250));
                using (Surface sharp = Host.Render("082_myEarths1Effect", src, "Amount1=0"))
                using (Surface blurred = Host.Render("082_myEarths1Effect", src))
                {
                    Assert.Equal(ColorBgra.FromBgr(30, 125, 190), sharp[5, 5]);
                    Assert.Equal(ColorBgra.FromBgr(210, 250, 250), sharp[25, 5]);
                    Assert.Equal(ColorBgra.FromBgr(30, 125, 190), blurred[2, 5]);
                    Assert.Equal(ColorBgra.FromBgr(130, 220, 240), blurred[15, 5]);
                }
            }
        }
    }
}
