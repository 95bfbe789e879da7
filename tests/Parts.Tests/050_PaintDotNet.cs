using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class TreeGenTests
    {
        private const string Part = "050_PaintDotNet";

        // An upright trunk (no lean, spread or randomness) rising 40 from the bottom centre of a
        // 60 x 200 image, depth 4, always branching, branches at half scale.
        private static readonly string[] Upright =
        {
            "amount1=50", "amount2=100", "amount3=40", "amount4=0", "amount5=0", "amount6=4", "amount7=0", "amount8=5"
        };

        [Fact]
        public void DialogOkDrawsTheTreeOfItsTokenInTheSwappedColour()
        {
            StartOptions options = new StartOptions { Dialog = true, Accept = true, SecondaryColor = ColorBgra.Red };
            using (Surface src = Host.Filled(60, 200, ColorBgra.White))
            using (Surface dst = Host.Render(Part, null, src, options, "amount1=50", "amount2=100", "amount3=40", "amount6=4", "amount7=0", "checbox2=true"))
            {
                Assert.Equal(ColorBgra.Red, dst[30, 130]);
                Assert.Equal(ColorBgra.White, dst[5, 5]);
            }
        }

        [Fact]
        public void AnUprightStepBranches()
        {
            // The first step goes straight up to (30, 160); that node branches, so its children
            // step half as far and nothing reaches y = 90. A node that never branched would carry
            // the trunk on up to y = 80.
            using (Surface src = Host.Filled(60, 200, ColorBgra.White))
            using (Surface dst = Host.Render(Part, src, Upright))
            {
                Assert.Equal(ColorBgra.Black, dst[30, 130]);
                Assert.Equal(ColorBgra.White, dst[30, 90]);
            }
        }
    }
}
