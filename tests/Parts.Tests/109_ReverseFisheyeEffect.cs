/*
 * Checks the Reverse Fisheye effect: pixels off the middle row are pulled towards the centre, and
 * the amount depends on the Circular or Linear mode. The source's red channel encodes its column,
 * so the red read back shows which source x was sampled. A second test checks that the scale comes
 * from the selection's half height when the selection does not start at row 0.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class ReverseFisheyeTests
    {
        [Fact]
        public void PullsPixelsOffTheMiddleRowTowardsTheCentre()
        {
            // Red is 10 per column; centre (10,10). The middle row stays. At (20,4) Circular reads
            // x = 10 + 0.8 * 10 = 18; Linear, whose last half step is x = 20.5, reads
            // x = 10 + 10.5 * 10 / sqrt(136) = 19.
            using (Surface src = new Surface(21, 21))
            {
                // Red is 10 × x, so a red of 180 means column 18 was read.
                for (int y = 0; y < 21; y++) for (int x = 0; x < 21; x++) src[x, y] = ColorBgra.FromBgr(0, 0, (byte)(10 * x));
                // Amount1=1 picks Circular; with no setting the render uses Linear.
                using (Surface circular = Host.Render("109_ReverseFisheyeEffect", src, "Amount1=1"))
                using (Surface linear = Host.Render("109_ReverseFisheyeEffect", src))
                {
                    // On the middle row there is no vertical offset, so the edge pixel still reads
                    // column 20.
                    Assert.Equal(200, circular[20, 10].R);
                    // Circular reads x = 18, so red is about 180.
                    Assert.InRange(circular[20, 4].R, 179, 181);
                    Assert.Equal(200, linear[20, 10].R);
                    // Linear reads x = 19, so red is about 190.
                    Assert.InRange(linear[20, 4].R, 189, 191);
                }
            }
        }

        [Fact]
        public void ScalesByTheSelectionsHalfHeightWhenItStartsLower()
        {
            // Selection rows 10-30, centre (10,20): (20,14) reads x = 10 + 0.8 * 10 = 18, as above.
            using (Surface src = new Surface(21, 31))
            {
                for (int y = 0; y < 31; y++) for (int x = 0; x < 21; x++) src[x, y] = ColorBgra.FromBgr(0, 0, (byte)(10 * x));
                // Rows 10 to 30 are selected, so the centre is at row 20 and the half height is
                // still 10.
                using (Surface dst = Host.Render("109_ReverseFisheyeEffect", null, src, new StartOptions { Selection = new System.Drawing.Rectangle(0, 10, 21, 21) }, "Amount1=1"))
                {
                    // (20,14) sits 6 rows above centre, like (20,4) above, so it too reads about
                    // column 18.
                    Assert.InRange(dst[20, 14].R, 179, 181);
                }
            }
        }
    }
}
