/*
 * A panel that stacks OptionControl children top to bottom at a common width. Children are
 * separated by vOptionMargin unless a child sets SuppressTopMargin, and the first child starts at
 * the top. Layout is redone only when that width changes or a caller forces it, and the resulting
 * total height is cached. Every child is cast to OptionControl, so any other child type throws
 * InvalidCastException during layout or in these loops.
 */
using System.Drawing;
using System.Windows.Forms;

namespace OptionControls
{
    /// <summary>
    /// implements container for OptionControls with automatic vertical aligning
    /// </summary>
    internal sealed class OptionPanel
        : Panel
    {
        // the last childs width is used to speed up layouting
        private int _lastChildsWidth;
        /// <summary>
        /// Total children height from the last real layout, returned when a layout is skipped.
        /// </summary>
        private int _lastChildsHeight;

        /// <summary>
        /// Sums the current heights without laying anything out. Children 40 and 60 high with an 8
        /// px margin give 108, or 100 if the second one suppresses its top margin.
        /// </summary>
        public int ChildsHeight
        {
            get
            {
                int vMargin = ControlExtensions.Ui.vOptionMargin;
                int vPos = 0;
                bool first = true;
                foreach (OptionControl opt in Controls)
                {
                    vPos += (first || opt.SuppressTopMargin) ? 0 : vMargin;
                    vPos += opt.Height;
                    first = false;
                }
                return vPos;
            }
        }

        /// <summary>
        /// Forces a layout at the given width, which moves the children as a side effect, and
        /// returns their total height.
        /// </summary>
        public int CalcIdealHeight(int width)
        {
            return DoLayout(width, true);
        }
        private int DoLayout(int childsWidth, bool force)
        {
            ControlExtensions.Ui.Debug("{ OnLayout OptionPanel");
            if (force || childsWidth != _lastChildsWidth)
            {
                ControlExtensions.Ui.Debug("- OnLayout OptionPanel: Set width of childs to " + childsWidth);
                int vMargin = ControlExtensions.Ui.vOptionMargin;
                // AutoScrollPosition.Y is zero or negative, so children are placed relative to the
                // scrolled view. Subtracting it below restores the true height: a scroll of -50
                // with a last bottom of 150 gives 200.
                int vPos = this.AutoScrollPosition.Y;
                bool first = true;
                foreach (OptionControl opt in Controls)
                {
                    vPos += (first || opt.SuppressTopMargin) ? 0 : vMargin;
                    opt.Location = new Point(0, vPos);
                    opt.Width = childsWidth;
                    ControlExtensions.Ui.Debug("- OnLayout OptionPanel PerformLayout of " + opt.Id);
                    // The child's own OnLayout sets its height, so Bottom is read only after
                    // PerformLayout.
                    opt.PerformLayout();
                    vPos = opt.Bottom;
                    first = false;
                }
                _lastChildsWidth = childsWidth;
                _lastChildsHeight = vPos - AutoScrollPosition.Y;
            }
            else
            {
                ControlExtensions.Ui.Debug("- OnLayout OptionPanel ignored");
            }
            ControlExtensions.Ui.Debug("} OnLayout OptionPanel");

            return _lastChildsHeight;
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            ControlExtensions.Ui.Debug("OptionPanel: OnLayout" +
                " w=" + Width + "(" + ClientSize.Width + ")" +
                " h=" + Height + "(" + ClientSize.Height + ")");

            // When the children already span the full panel width but their total height exceeds
            // the panel, the width is narrowed by the scrollbar width plus rightMargin. Otherwise
            // a client width smaller than Width is reduced by rightMargin.
            if (_lastChildsWidth == Width)
            {
                // vertical scrollbar visible?
                if (ChildsHeight > Height)
                    DoLayout(Width - SystemInformation.VerticalScrollBarWidth - ControlExtensions.Ui.rightMargin, false);
                else
                    DoLayout(Width, false);
            }
            else
            {
                // vertical scrollbar visible?
                DoLayout((ClientSize.Width == Width) ? Width : ClientSize.Width - ControlExtensions.Ui.rightMargin, false);
            }
            base.OnLayout(levent);
        }

        /// <summary>
        /// Panel-wide value that the setter pushes to each current child.
        /// </summary>
        private bool _showResetButtons = true;

        public OptionPanel()
            : base()
        {
            SuspendLayout();
            DoubleBuffered = true;
            ResumeLayout(false);
        }

        public bool IndividualResetButtons
        {
            get => _showResetButtons;
            set
            {
                if (value != _showResetButtons)
                {
                    _showResetButtons = value;
                    // Only children present now are updated; controls added later keep their own
                    // setting.
                    foreach (OptionControl opt in Controls)
                        opt.IndividualResetButtons = value;
                    PerformLayout();
                }
            }
        }

        public void Reset()
        {
            // Each child restores its own defaults through its OnReset.
            foreach (OptionControl opt in Controls)
                opt.Reset();
        }

    }
}
