using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PaintDotNet;
using PaintDotNet.Effects;

namespace Parts.Tests
{
    /// <summary>
    /// Shows an effect's own dialog as the host does, lets the test work its controls once it is
    /// shown (the drive step ends by pressing OK), and renders with the token it hands back.
    /// </summary>
    internal static class OwnDialog
    {
        public static Surface Render(string part, Surface src, Rectangle? selection, Action<Form> drive)
        {
            using (Effect effect = Start.CreateEffect(part))
            {
                PdnRegion region = new PdnRegion(selection ?? src.Bounds);
                effect.EnvironmentParameters = new EffectEnvironmentParameters(ColorBgra.Black, ColorBgra.White, 2, region, src);
                EffectConfigToken token = Start.RunOnStaThread(() =>
                {
                    using (EffectConfigDialog dialog = effect.CreateConfigDialog())
                    {
                        dialog.Effect = effect;
                        dialog.EffectSourceSurface = src;
                        dialog.Selection = region;
                        dialog.Shown += delegate { drive(dialog); };
                        if (dialog.ShowDialog() != DialogResult.OK) throw new OperationCanceledException();
                        return dialog.EffectToken;
                    }
                });
                Surface dst = src.Clone();
                using (RenderArgs dstArgs = new RenderArgs(dst))
                using (RenderArgs srcArgs = new RenderArgs(src))
                {
                    effect.SetRenderInfo(token, dstArgs, srcArgs);
                    effect.Render(token, dstArgs, srcArgs, region.GetRegionScansReadOnlyInt());
                }
                return dst;
            }
        }

        /// <summary>
        /// Under the start's main window (RunWithMainForm), works the first modal window that
        /// shows, on the main window's thread; the drive step ends by pressing OK.
        /// </summary>
        public static void WhenShown(Action<Form> drive)
        {
            Application.OpenForms["MainForm"].Invoke((MethodInvoker)delegate
            {
                Timer timer = new Timer { Interval = 100 };
                timer.Tick += delegate
                {
                    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible);
                    if (dialog == null) return;
                    timer.Stop();
                    drive(dialog);
                };
                timer.Start();
            });
        }

        /// <summary>A private field of the dialog (a control, a bitmap).</summary>
        public static T Field<T>(Form dialog, string name)
        {
            return (T)dialog.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(dialog);
        }

        public static void Click(Form dialog, string button)
        {
            Field<Button>(dialog, button).PerformClick();
        }

        /// <summary>Calls one of the dialog's handlers, as its control would.</summary>
        public static void Call(Form dialog, string handler, params object[] args)
        {
            dialog.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(dialog, args);
        }
    }
}
