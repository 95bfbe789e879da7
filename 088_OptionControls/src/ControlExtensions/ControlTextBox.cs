/*
 * Draws a cue string in italics over the box while its text is empty, and adds Ctrl+A select-all.
 * UpdateCue is the one switch: after handle creation and on every text change it compares
 * emptiness with _showCue and, only on a transition, flips UserPaint and repaints. The cue drawing
 * in OnPaint, which runs before the base painting, therefore applies only while the box is empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ControlExtensions
{
    /// <summary>
    /// Control refined or added interface to System.Windows.Forms's one.
    /// </summary>
    public class ControlTextBox
        : TextBox
    {
        Color _cueColor = SystemColors.GrayText;
        private String _cue;
        /// <summary>
        /// Last emptiness state applied to UserPaint; it starts false, so an empty box switches it
        /// on at the first UpdateCue after the handle exists.
        /// </summary>
        private bool _showCue;

        public ControlTextBox()
        {
            DoubleBuffered = true;
        }

        public String Cue
        {
            get { return this._cue; }
            set
            {
                if (value == this._cue)
                {
                    return;
                }
                this._cue = value;
                // UpdateCue returning true means it already repainted or there is no handle yet;
                // either way a second Invalidate is skipped.
                if (UpdateCue())
                {
                    return;
                }
                this.Invalidate();
            }
        }

        public Color CueColor
        {
            get { return _cueColor; }
            set
            {
                if (value == _cueColor)
                {
                    return;
                }
                _cueColor = value;

                this.Invalidate();
            }
        }

        private bool UpdateCue()
        {
            // Without a handle no style change is made; OnHandleCreated calls this again once the
            // handle exists.
            if (!this.IsHandleCreated)
                return true;
            var cueShow = 0 == this.Text.Length;
            if (cueShow != _showCue)
            {
                _showCue = cueShow;
                SetStyle(ControlStyles.UserPaint, cueShow);
                this.Invalidate();
                return true;
            }
            return false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (var cueBrush = new SolidBrush(this._cueColor))
            {
                var cueFont = new Font(this.Font, FontStyle.Italic);
                e.Graphics.DrawString(this._cue, cueFont, cueBrush, new Point(1, 1));
                cueFont.Dispose();
            }
            base.OnPaint(e);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            UpdateCue();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            UpdateCue();
        }

        // Let's select all text in a multiline textbox with Ctrl + A shortcut
        protected override bool IsInputKey(Keys keyData)
        {
            // Reporting Ctrl+A as an input key keeps it from being preprocessed as a dialog key,
            // so it reaches OnKeyDown below.
            if (keyData == (Keys.Control | Keys.A))
            {
                return true;
            }

            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyData == (Keys.Control | Keys.A))
            {
                this.Select(0, this.Text.Length);
                e.Handled = true;
                return;
            }

            base.OnKeyDown(e);
        }
    }
}
