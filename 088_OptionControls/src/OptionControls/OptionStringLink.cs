/*
 * Shows a string as a clickable link with a hover tooltip and copy support. ControlLinkLabel
 * extends the WinForms link label: it shows the hovered link's data as a tooltip and raises
 * CopyLink when Ctrl+C is pressed. OptionStringLink hosts that label next to a prefix. A left
 * click launches the link's data through Process.Start, and a right click opens a one-item Copy
 * menu. Both copy routes put the link data on the clipboard. The value is set in code only and is
 * not written to or read from the option dictionary.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using PaintDotNet;
using ControlExtensions;

namespace OptionControls
{
    /// <summary>
    /// Carries the link that the Ctrl+C handler asks to copy.
    /// </summary>
    internal class LinkLabelCopyEventArgs : System.EventArgs
    {

        public System.Windows.Forms.LinkLabel.Link Link { get; private set; }

        public LinkLabelCopyEventArgs(System.Windows.Forms.LinkLabel.Link link)
        {
            this.Link = link;
        }
    }

    internal class ControlLinkLabel
        : LinkLabel
    {
        /// <summary>
        /// The link under the mouse at the last move, so the tooltip is shown or hidden only when
        /// the hovered link changes.
        /// </summary>
        private LinkLabel.Link _hooveredLink = null;

        public bool AutoToolTip { get; set; }

        public EventHandler<LinkLabelCopyEventArgs> CopyLink;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            var key = e.KeyData;

            switch (key)
            {
                // Ctrl+C always copies the first link in the collection, whichever link has focus.
                case Keys.Control | Keys.C:
                    this.OnCopyLink(this.Links[0]);
                    break;

                default:
                    break;
            }
        }

        private void OnCopyLink(System.Windows.Forms.LinkLabel.Link link)
        {
            if (this.CopyLink != null)
            {
                this.CopyLink(this, new LinkLabelCopyEventArgs(link));
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (!this.AutoToolTip)
                return;

            // PointInLink returns the link under that point, or null when the point is over no
            // link.
            var mouseOverLink = this.PointInLink(e.Location.X, e.Location.Y);

            if (mouseOverLink != _hooveredLink)
            {
                if (mouseOverLink == null)
                {
                    tt.Hide(this);
                }
                else if (this.Links.LinksAdded)
                {
                    tt.Show((string)mouseOverLink.LinkData, this);
                }

                _hooveredLink  = mouseOverLink;
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            // Hides the tooltip on leave, so it does not linger after the mouse exits while over a
            // link.
            if (_hooveredLink !=null)
            {
                _hooveredLink = null;
                tt.Hide(this);
            }
        }

        /// <summary>
        /// Hides the base Text, so this setter runs only when the label is accessed as
        /// ControlLinkLabel. While no links have been added, it makes the default link's data equal
        /// to the displayed text.
        /// </summary>
        new public string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;

                if (!this.Links.LinksAdded)
                {
                    Links[0].LinkData = value;
                }
            }
        }

        private ToolTip tt = new ToolTip();
    }

    public sealed class OptionStringLink
        : OptionControl
    {
        private string _value, _defaultValue;
        private readonly ControlLinkLabel _valueLabel;

        /// <summary>
        /// A real change pushes the text into the label through OnValueChanged.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set { if (_value != value) { _value = value; OnValueChanged(); } }
        }

        public OptionStringLink(Enum optId, OptionContext optContext)
            : this(optId, optContext, String.Empty)
        { }

        public bool AutoToolTip { get => _valueLabel.AutoToolTip; set => _valueLabel.AutoToolTip = value; }
        public OptionStringLink(Enum optId, OptionContext optContext, string defaultValue)
            : base(optId, optContext)
        {
            this.SuspendLayout();

            // The tooltip is on by default; the AutoToolTip property above passes straight through
            // to the label.
            _valueLabel = new ControlLinkLabel() { Name = "valueLabel", AutoToolTip = true };
            _valueLabel.LinkClicked += this.LinkLabel_LinkClicked;
            _valueLabel.CopyLink += LinkLabel_CopyLink;

            this.Controls.AddRange(new Control[] {
                _displayNameControl, _prefix, _valueLabel, _descriptionControl});

            this.ResumeLayout(false);

            _defaultValue = defaultValue;
            // Assigning the field bypasses the Value setter, so OnValueChanged is called directly
            // to put the default text into the label.
            _value = _defaultValue;

            OnValueChanged();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            int min_y = this.BeginLayout();

            // Leaves room on the right for the reset button when it is shown.
            int controlWidth = this.ClientSize.Width - (this.OptionShowResetButton() ? Ui.baseIconButtonWidth + Ui.hMargin : 0);
            int x_stringAlignNudPos = Ui.indent;

            bool noPrefix = string.IsNullOrEmpty(_prefix.Text);

            var prefixSize = noPrefix ? new Size(0, 0) : _prefix.GetPreferredSize(new Size(1, 1));

            // A prefix narrower than basePrefixWidth is widened to it, so value labels line up
            // across options.
            if (!noPrefix && prefixSize.Width < Ui.basePrefixWidth)
            {
                prefixSize.Width = Ui.basePrefixWidth;
            }

            x_stringAlignNudPos += noPrefix ? 0 : prefixSize.Width + Ui.hMargin;

            // For any FlatStyle other than System, the label is moved 3 px left and made 3 px
            // wider, keeping its right edge in the same place.
            if (_valueLabel.FlatStyle != FlatStyle.System)
            {
                x_stringAlignNudPos -= 3;
                controlWidth += 3;
            }

            // Limits the preferred width to the space right of the prefix so long text wraps; a
            // height of 0 leaves the height unconstrained.
            var valueSize = _valueLabel.GetPreferredSize(new Size(controlWidth - x_stringAlignNudPos, 0));
            _valueLabel.Bounds = new Rectangle(new Point(x_stringAlignNudPos, min_y), valueSize);

            _prefix.Bounds = new Rectangle(new Point(Ui.indent, min_y), prefixSize);

            this.EndLayout(_prefix.Bottom, _valueLabel.Bottom);
            base.OnLayout(levent);
        }

        /// <summary>
        /// The setter replaces every link with the given one. After that, LinksAdded is set, so
        /// Text changes no longer overwrite the link's data.
        /// </summary>
        public LinkLabel.Link Link
        {
            get { return _valueLabel.Links[0]; }
            set
            {
                _valueLabel.Links.Clear();
                _valueLabel.Links.Add(value);
            }
        }

        private void LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            switch (e.Button)
            {
                case MouseButtons.Left:
                    this.Link_Execute(e.Link);
                    break;

                case MouseButtons.Right:
                    // The menu item keeps the clicked link in its Tag; CopyLinkItem_Clicked reads
                    // it back from there.
                    var contextMenu = new ContextMenuStrip();
                    var copyLinkItem = new ToolStripMenuItem(Ui.GetTranslatedText("Command.Copy"), null, this.CopyLinkItem_Clicked);
                    copyLinkItem.Tag = e.Link;
                    contextMenu.Items.Add(copyLinkItem);
                    contextMenu.Show(this, this.PointToClient(Cursor.Position));
                    break;
                default:
                    break;
            }
        }

        private void CopyLinkItem_Clicked(object sender, EventArgs e)
        {
            var menuLinkItem = (ToolStripMenuItem)sender;
            var link = (LinkLabel.Link)menuLinkItem.Tag;
            this.Link_Copy(link);
        }

        private void LinkLabel_CopyLink(object sender, LinkLabelCopyEventArgs e)
        {
            this.Link_Copy(e.Link);
        }

        /// <summary>
        /// Clipboard failures are swallowed; the copy simply does not happen.
        /// </summary>
        private void Link_Copy(LinkLabel.Link link)
        {
            try
            {
                Clipboard.SetText((string)link.LinkData);
            }
            catch { }
        }

        private void Link_Execute(LinkLabel.Link link)
        {
            try
            {
                // Starts whatever the link's data string names; any exception is ignored and
                // nothing is reported.
                Process.Start((string)link.LinkData);
            }
            catch { }
        }

        protected override void OnValueChanged()
        {
            // Writes only on a difference, so the label's Text setter, and its LinkData update,
            // runs only when needed.
            if (_valueLabel.Text != this.Value)
            {
                _valueLabel.Text = this.Value;
            }

            base.OnValueChanged();
        }

        /// <summary>
        /// Reset, save and load do nothing for this option.
        /// </summary>
        protected override void OnReset()
        {
        }


        public override void OptionDefaultToValues(OptionDictionary values)
        {
        }

        public override void OptionToValues(OptionDictionary values)
        {
        }

        public override void ValuesToOption(OptionDictionary values)
        {
        }
    }
}
