/*
 * Tests the 069 effect in three ways. The dialog's accepted token must fill a selection with a
 * rounded gradient. Checkbox changes made after the dialog's first token update must reach the
 * final render. A token whose private fill field is turned off by reflection must draw nothing.
 * Where the gradient blends, the checks use colour thresholds instead of exact values.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using PaintDotNet;
using PaintDotNet.Effects;
using Xunit;

namespace Parts.Tests
{
    public class RoundedRectangleTests
    {
        private const string Part = "069_SelriRioEffectsRoundedRectangle";

        [Fact]
        public void DialogsTokenFillsTheSelectionWithARoundedGradient()
        {
            // The default fill runs from the primary colour at the top left to the secondary at
            // the bottom right, with corners of radius 20 cut to fit the 40x30 selection.
            StartOptions options = new StartOptions
            {
                Dialog = true, Accept = true, Selection = new Rectangle(10, 10, 40, 30),
                PrimaryColor = ColorBgra.Red, SecondaryColor = ColorBgra.Blue
            };
            // The selection covers x 10..49 and y 10..39 of the white canvas.
            using (Surface src = Host.Filled(60, 50, ColorBgra.White))
            using (Surface dst = Host.Render(Part, null, src, options))
            {
                Assert.True(dst[16, 16].R > 200 && dst[16, 16].B < 60, "top left " + dst[16, 16]);
                Assert.True(dst[44, 34].B > 200 && dst[44, 34].R < 60, "bottom right " + dst[44, 34]);
                // The selection's centre (30, 25) must be filled opaque.
                Assert.Equal(255, dst[30, 25].A);
                // (10, 10) is the selection's own top-left corner, which the rounded corner leaves
                // white; (5, 25) lies left of the selection.
                Assert.Equal(ColorBgra.White, dst[10, 10]);
                Assert.Equal(ColorBgra.White, dst[5, 25]);
            }
        }

        [Fact]
        public void ChangesMadeAfterAPreviewReachTheFinalRender()
        {
            // The host hands each render its own copy of the dialog's token, so the effect's
            // cached drawing of the first preview is not taken for the changed settings.
            StartOptions options = new StartOptions { Dialog = true, PrimaryColor = ColorBgra.Red, SecondaryColor = ColorBgra.Blue };
            using (Surface src = Host.Filled(60, 40, ColorBgra.White))
            using (Surface dst = Start.RunWithMainForm(() =>
            {
                OwnDialog.WhenShown(dialog =>
                {
                    ((EffectConfigDialog)dialog).FinishTokenUpdate();
                    OwnDialog.Field<CheckBox>(dialog, "checkBoxFill").Checked = false;
                    OwnDialog.Field<CheckBox>(dialog, "checkBoxOutline").Checked = true;
                    Start.PressOk(dialog);
                });
                return Host.Render(Part, null, src, options);
            }))
            {
                // With fill off the centre stays white. With outline on, row 1 near the top edge
                // shows the primary red.
                Assert.Equal(ColorBgra.White, dst[30, 20]);
                Assert.True(dst[30, 1].R > 200 && dst[30, 1].G < 60, "top edge " + dst[30, 1]);
            }
        }

        [Fact]
        public void WithFillAndOutlineOffNothingIsDrawnAnyMore()
        {
            using (Surface src = Host.Filled(60, 40, ColorBgra.White))
            using (Effect effect = Start.CreateEffect(Part))
            {
                // A default render must draw at the centre, so the white found there later can
                // only come from fill being off.
                using (Surface drawn = Start.RenderEffect(effect, src, new StartOptions()))
                {
                    Assert.NotEqual(ColorBgra.White, drawn[30, 20]);
                }
                EffectConfigToken off = Start.CreateToken(effect, src, new PdnRegion(src.Bounds), new StartOptions());
                // fill is a private instance field of the token. Setting it to false is the only
                // change from the default token.
                off.GetType().GetField("fill", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(off, false);
                using (Surface dst = src.Clone())
                using (RenderArgs dstArgs = new RenderArgs(dst))
                using (RenderArgs srcArgs = new RenderArgs(src))
                {
                    // SetRenderInfo receives the new token before Render. Render gets the whole
                    // bounds as one rectangle, starting at index 0 with length 1.
                    effect.SetRenderInfo(off, dstArgs, srcArgs);
                    effect.Render(off, dstArgs, srcArgs, new[] { src.Bounds }, 0, 1);
                    // This effect instance rendered with fill on earlier, so white here also shows
                    // that the earlier drawing is not reused for the new token.
                    Assert.Equal(ColorBgra.White, dst[30, 20]);
                }
            }
        }
    }
}
