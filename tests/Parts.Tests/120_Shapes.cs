/*
 * Draws squares on a white 100 x 60 image with black as the primary colour and red as the
 * secondary, and checks the outline against the fill. It also checks how a second step moves,
 * shrinks and recolours the square. Render fixes the image and the colours, so each test varies
 * only the part's settings.
 */
using System.Linq;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class ShapesTests
    {
        // On 100 x 60 the fitted first box is the square (20, 0) - (80, 60).
        private static Surface Render(params string[] settings)
        {
            using (Surface src = Host.Filled(100, 60, ColorBgra.White))
            {
                StartOptions options = new StartOptions { PrimaryColor = ColorBgra.Black, SecondaryColor = ColorBgra.Red };
                return Host.Render("120_Shapes", null, src, options, settings);
            }
        }

        [Fact]
        public void DrawsTheSquareFittedInTheSelectionInThePrimaryColour()
        {
            using (Surface dst = Render("tShapes=Square", "tSteps=1"))
            using (Surface filled = Render("tShapes=Square", "tSteps=1", "tFill=true"))
            {
                // (50, 0) lies on the top edge of the square at (20, 0) - (80, 60). (50, 30) is
                // its centre and stays white unless tFill is set. (10, 30) lies left of x 20,
                // outside the box.
                Assert.Equal(ColorBgra.Black, dst[50, 0]);
                Assert.Equal(ColorBgra.White, dst[50, 30]);
                Assert.Equal(ColorBgra.White, dst[10, 30]);
                Assert.Equal(ColorBgra.Black, filled[50, 30]);
            }
        }

        [Fact]
        public void EachStepMovesAndResizesByPerMilleOfTheBoxAndTakesTheGradientsNextColour()
        {
            // Two steps, move 250 and size -500 per mille of 60: the second square is (35, 15) -
            // (65, 45), in the secondary colour at the gradient's end; switching starts in it.
            string[] steps = { "tShapes=Square", "tSteps=2", "tMoveX=250", "tMoveY=250", "tSizeX=-500", "tSizeY=-500" };
            using (Surface dst = Render(steps))
            using (Surface switched = Render(steps.Concat(new[] { "tSwitch=true" }).ToArray()))
            {
                // Row 0 still carries the first square's black top edge. Row 15 is the second
                // square's top edge, moved 250 / 1000 * 60 = 15 down, and its side shrinks by 500
                // / 1000 * 60 = 30 to 30.
                Assert.Equal(ColorBgra.Black, dst[50, 0]);
                Assert.Equal(ColorBgra.Red, dst[50, 15]);
                // tSwitch swaps the ends of the gradient, so the first square takes red and the
                // second takes black.
                Assert.Equal(ColorBgra.Red, switched[50, 0]);
                Assert.Equal(ColorBgra.Black, switched[50, 15]);
            }
        }
    }
}
