/*
 * Hosts a color palette control inside a tool strip item and re-raises the palette's color events
 * from the item. Each constructor builds the hosted palette. The base class attaches and detaches
 * the event handlers. Every forwarded event first clicks the item and then reaches this item's own
 * subscribers, with the item as sender.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ControlExtensions
{
    #region ToolStripColorPalette

    public class ToolStripColorPalette
        : ToolStripControlHost
    {
        public ToolStripColorPalette(ColorPaletteOption options)
            : base(new ControlColorPalette(options))
        {
        }

        public ToolStripColorPalette(ColorPaletteOption options, Color defaultColor)
            : base(new ControlColorPalette(options, defaultColor))
        {
        }

        public ToolStripColorPalette(ColorPaletteOption options, Color defaultColor, Color color)
            : base(new ControlColorPalette(options, defaultColor, color))
        {
        }

        /// <summary>
        /// The cast holds because every constructor here hosts a ControlColorPalette.
        /// </summary>
        protected override void OnSubscribeControlEvents(Control c)
        {
            base.OnSubscribeControlEvents(c);

            ControlColorPalette controlColorPalette = (ControlColorPalette)c;
            controlColorPalette.ColorChanged += new ColorEventHandler(this.OnColorChanged);
            controlColorPalette.ChooseColor += new EventHandler(this.OnChooseColor);
        }

        protected override void OnUnsubscribeControlEvents(Control c)
        {
            base.OnUnsubscribeControlEvents(c);
            ControlColorPalette controlColorPalette = (ControlColorPalette)c;
            // Removing a newly built delegate still detaches the handler added earlier, because
            // delegates for the same method and target compare equal.
            controlColorPalette.ColorChanged -= new ColorEventHandler(this.OnColorChanged);
            controlColorPalette.ChooseColor -= new EventHandler(this.OnChooseColor);
        }

        private void OnColorChanged(object sender, ColorEventArgs e)
        {
            // PerformClick raises this item's Click event, so Click handlers run before
            // ColorChanged subscribers.
            this.CancelItem();
            if (ColorChanged != null)
                ColorChanged(this, e);
        }

        public event ColorEventHandler ColorChanged;

        private void OnChooseColor(object sender, EventArgs e)
        {
            this.CancelItem();
            if (ChooseColor != null)
                ChooseColor(this, e);
        }

        public event EventHandler ChooseColor;

        private void CancelItem()
        {
            this.PerformClick();
        }

        /// <summary>
        /// Reads and writes go straight to the hosted palette; the item keeps no copy of the color.
        /// </summary>
        public Color Color
        {
            get
            {
                return ((ControlColorPalette)Control).Color;
            }

            set
            {
                ((ControlColorPalette)Control).Color = value;
            }
        }
    }

    #endregion ToolStripColorPalette

}
