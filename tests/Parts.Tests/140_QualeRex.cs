/*
 * Drives the effect's own dialog through reflection: one test sets a scrollbar, simulates a click
 * on the canvas, presses OK and checks the render. The other test accepts the dialog with a preset
 * value and reads that value back from the token.
 */
using System.Drawing;
using System.Windows.Forms;
using PaintDotNet;
using PaintDotNet.Effects;
using Xunit;

namespace Parts.Tests
{
    public class QualeRexTests
    {
        private const string Part = "140_QualeRex";

        [Fact]
        public void StrokePaintedInTheDialogDodgesUnderTheBrush()
        {
            // Dodge on the midtones at exposure 100 adds 100/400 of full scale: grey 100 becomes
            // about 164 under the middle of the soft brush (radius 10); far from it the grey stays.
            using (Surface src = Host.Filled(40, 40, ColorBgra.FromBgr(100, 100, 100)))
            using (Surface dst = OwnDialog.Render(Part, src, null, d =>
            {
                // The assertion's expected value is worked out for this exposure of 100.
                OwnDialog.Field<HScrollBar>(d, "xposure").Value = 100;
                PictureBox canvas = OwnDialog.Field<PictureBox>(d, "pb");
                // Mouse down and up at the same point (20, 20) paint one dab, centred on the pixel
                // the assertion reads.
                MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, 20, 20, 0);
                OwnDialog.Call(d, "pb_MouseDown", canvas, e);
                OwnDialog.Call(d, "pb_MouseUp", canvas, e);
                OwnDialog.Click(d, "buttonOK");
            }))
            {
                // 100 + 255 * 100 / 400 = 163.75; the range 160..166 leaves room for rounding and
                // for the soft brush's falloff.
                Assert.InRange(dst[20, 20].R, 160, 166);
                // R equal to B shows the grey stays neutral.
                Assert.Equal(dst[20, 20].R, dst[20, 20].B);
                // (2, 2) is about 25 pixels from the dab centre, outside the radius of 10.
                Assert.Equal(src[2, 2], dst[2, 2]);
            }
        }

        [Fact]
        public void DotBrushIsKeptInTheToken()
        {
            using (Surface src = Host.Filled(8, 8, ColorBgra.Black))
            using (Effect effect = Start.CreateEffect(Part))
            {
                StartOptions options = new StartOptions { Dialog = true, Accept = true };
                // Passes "5" under the name of the token property that is read back below.
                options.Values.Add(new System.Collections.Generic.KeyValuePair<string, string>("brushIdx", "5"));
                EffectConfigToken token = Start.RunWithMainForm(() => Start.CreateToken(effect, src, new PdnRegion(src.Bounds), options), accept: true);
                // The token is typed only as EffectConfigToken, so brushIdx is read by reflection,
                // and the boxed int must equal 5.
                Assert.Equal(5, token.GetType().GetProperty("brushIdx").GetValue(token, null));
            }
        }
    }
}
