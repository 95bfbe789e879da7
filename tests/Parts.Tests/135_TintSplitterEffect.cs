using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class TintSplitterTests
    {
        [Fact]
        public void CopiesRedFromGreenThenShiftsHueByWhichChannelLeads()
        {
            // R <- G. Grey-cyan (10,100,100) becomes grey: the third channel equals the copy, no
            // shift. Blue keeps B > R: the dominant offset 120 turns hue 240 to 360, red. Green
            // becomes yellow with B < R: the secondary offset 120 turns hue 60 to 180, cyan.
            using (Surface src = new Surface(3, 1))
            {
                src[0, 0] = ColorBgra.FromBgr(100, 100, 10);
                src[1, 0] = ColorBgra.Blue;
                src[2, 0] = ColorBgra.FromBgr(0, 255, 0);
                using (Surface dst = Host.Render("135_TintSplitterEffect", src, "Amount1=Amount1Option1", "Amount2=120", "Amount3=120"))
                {
                    Assert.Equal(ColorBgra.FromBgr(100, 100, 100), dst[0, 0]);
                    Assert.Equal(ColorBgra.Red, dst[1, 0]);
                    Assert.Equal(ColorBgra.FromBgr(255, 255, 0), dst[2, 0]);
                }
            }
        }
    }
}
