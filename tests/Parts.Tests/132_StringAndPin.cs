/*
 * Renders the part from its point, count and option settings on 101 x 101 images. It checks line
 * pixels by colour and background pixels by alpha or by colour.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class StringAndPinTests
    {
        [Fact]
        public void SourceColouringClearsTheBackgroundAndColoursEachLineFromItsStart()
        {
            // On 101x101 the points map to pixels as -1 -> 0, +1 -> 100. Two lines: (0,0)-(0,100)
            // starting on the red top half, then (0,100)-(100,100) starting on the blue bottom.
            using (Surface src = Host.Filled(101, 101, ColorBgra.Red))
            {
                // Rows 51 to 100 become blue and rows 0 to 50 stay red, so each line's colour
                // shows which half it starts on.
                src.Clear(new System.Drawing.Rectangle(0, 51, 101, 50), ColorBgra.Blue);
                using (Surface dst = Host.Render("132_StringAndPin", src, "Amount1=-1,-1", "Amount2=-1,1", "Amount3=1,1",
                    "Amount4=2", "Amount5=Amount5Option7", "Amount6=3"))
                {
                    Assert.Equal(ColorBgra.Red, dst[0, 50]);
                    Assert.Equal(ColorBgra.Blue, dst[50, 100]);
                    // Alpha 0 at (50, 50), away from both lines, shows that this colouring clears
                    // the background.
                    Assert.Equal(0, dst[50, 50].A);
                }
            }
        }

        [Fact]
        public void OneLineRunsFromEndOneToTheMiddle()
        {
            using (Surface src = Host.Filled(101, 101, ColorBgra.White))
            using (Surface dst = Host.Render("132_StringAndPin", src, "Amount1=-1,0", "Amount2=1,0", "Amount4=1", "Amount5=Amount5Option4", "Amount6=3"))
            {
                // The ends (-1, 0) and (1, 0) both map to row 50. (50, 50) is on the line in
                // black, while (50, 40), ten rows above it, stays white.
                Assert.Equal(ColorBgra.Black, dst[50, 50]);
                Assert.Equal(ColorBgra.White, dst[50, 40]);
            }
        }
    }
}
