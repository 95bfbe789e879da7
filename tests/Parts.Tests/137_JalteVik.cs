using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PaintDotNet;
using PaintDotNet.Effects;
using Xunit;

namespace Parts.Tests
{
    public class AlphaCutterTests
    {
        [Fact]
        public void DialogOkCutsOutTheOutlinedAreaAndTheEffectPastesIt()
        {
            // Once the dialog shows, four points are placed as the user's clicks would, and OK
            // pressed: inside the outline the source stays, outside it turns transparent.
            EventHandler draw = null;
            draw = delegate
            {
                Form dialog = Application.OpenForms.OfType<EffectConfigDialog>().FirstOrDefault(f => f.Visible);
                if (dialog == null) return;
                Application.Idle -= draw;
                Point[] nodes = { new Point(5, 5), new Point(35, 5), new Point(35, 35), new Point(5, 35) };
                dialog.GetType().GetField("Nodes", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dialog, nodes);
                Start.PressOk(dialog);
            };
            // No picture left over from an earlier run: the effect must read the one this OK saves.
            System.IO.File.Delete(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "TRsAC.bmp"));
            using (Surface src = Host.Filled(40, 40, ColorBgra.Red))
            using (Surface dst = Start.RunOnStaThread(() =>
            {
                Application.Idle += draw;
                return Host.Render("137_JalteVik", null, src, new StartOptions { Dialog = true });
            }))
            {
                Assert.Equal(ColorBgra.Red, dst[20, 20]);
                Assert.Equal(0, dst[1, 1].A);
                Assert.Equal(0, dst[38, 20].A);
            }
        }
    }
}
