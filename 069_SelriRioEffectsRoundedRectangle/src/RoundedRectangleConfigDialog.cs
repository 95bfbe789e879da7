/*
 * Check box handlers of the configuration form: each copies its box state into the shared token
 * before calling FinishTokenUpdate, so that call already sees the new setting.
 */
namespace SelriRio.Effects.RoundedRectangle
{
    using System;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using PaintDotNet;
    using PaintDotNet.Effects;
    using PaintDotNet.PropertySystem;

    partial class RoundedRectangleConfigDialog : System.Windows.Forms.Form
    {

        private void PreviewValueChanged(object sender, EventArgs e)
        {
            FinishTokenUpdate();
        }
        /// <summary>
        /// The fill and outline boxes also enable and show their option group only while checked,
        /// and call UpdateMaxFillOverlap or UpdateMaxBrushWidth before finishing.
        /// </summary>
        private void FillCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            gb_fill.Enabled = checkbox_fill.Checked;
            gb_fill.Visible = checkbox_fill.Checked;
            token.fill = checkbox_fill.Checked;
            UpdateMaxFillOverlap();
            FinishTokenUpdate();
        }
        private void OutlineCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            gb_outline.Enabled = checkbox_outline.Checked;
            gb_outline.Visible = checkbox_outline.Checked;
            token.outline = checkbox_outline.Checked;
            UpdateMaxBrushWidth();
            FinishTokenUpdate();
        }
        private void AntiAliasCheckedChanged(object sender, EventArgs e)
        {
            token.antialias = cb_antialias.Checked;
            FinishTokenUpdate();
        }

    }
}
