/*
 * Adds a configurable effect to Paint.NET's Artistic submenu that blends an image produced by a
 * TorreNex helper over the source image. Slider settings reach OnSetRenderInfo, which calls the
 * helper's RenderInit and stores them. OnRender then has the helper redraw when the hue setting
 * has changed, and mixes the helper's pixels with the source row by row. HookUpUI attaches to the
 * open config dialog: it disables OK, hides the first checkbox and puts a Progress bar in its
 * place, and wires Cancel to stop the helper's build. Progress is a ProgressBar whose ShowProgress
 * can be called from any thread.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;
using TorreNex;

namespace TorreNex
{
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "TorreNex")]
    public class PNPlugin : PropertyBasedEffect
    {
        /// <summary>
        /// Menu and effect name, passed to the base constructor.
        /// </summary>
        public static string StaticName
        {
            get
            {
                return "Collage Paint";
            }
        }

        // The logo image for the plugin.
        public static Image StaticIcon
        {
            get
            {
                // Loads an embedded resource named relative to the TorreNex type's namespace, and
                // builds a new Bitmap on every read.
                return new Bitmap(typeof(TorreNex), "logo16.png");
            }
        }

        // property names used to store and retrieve user settings.
        public enum PropertyNames
        {
            HueAmount,
            EffectStrength,
            /// <summary>
            /// Backs a checkbox that HookUpUI hides and showme_EventHandler toggles.
            /// </summary>
            Progress
        }

        /// <summary>
        /// Blend weight from 1 to 256; at 256 the output colour is the helper's pixel alone.
        /// </summary>
        private int effectStrength;
        /// <summary>
        /// Static, so it is shared by every instance; OnRender compares it with hueAmount to decide
        /// whether the helper must redraw.
        /// </summary>
        private static int lastHueAmount;
        /// <summary>
        /// Serialises the compare-and-redraw step across render threads, so only one thread calls
        /// Redraw for a given change.
        /// </summary>
        private static readonly object redrawLock = new object();
        public bool initOptionsRequired;
        private TorreNex mm;

        private Button cancelButton;
        private Button okButton;
        internal Form controlDialog;
        internal Progress progress;
        internal CheckBox checkbox;

        private int hueAmount = 100;
        private PropertyBasedEffectConfigToken newToken;

        public PNPlugin()
            : base(StaticName, StaticIcon, SubmenuNames.Artistic, EffectFlags.Configurable)
        {
            mm = new TorreNex(this);
        }

        /// <summary>
        /// Public view of the protected SrcArgs for code outside this class.
        /// </summary>
        public RenderArgs srcArgs
        {
            get
            {
                return base.SrcArgs;
            }
        }

        // Create the ConfigUI, add setup the UI widgets
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            // Starts from the default control for each property and only renames the two sliders.
            ControlInfo c = CreateDefaultConfigUI(props);

            c.SetPropertyControlValue(
                PropertyNames.HueAmount,
                ControlInfoPropertyNames.DisplayName,
                "Color Correction");

            c.SetPropertyControlValue(PNPlugin.PropertyNames.EffectStrength, ControlInfoPropertyNames.DisplayName, "Transparency");

            return c;
        }

        // Create the Property (i.e. Slider) definitions with their min, max, and defaults settings
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            // HueAmount runs 1 to 100 with default 100, and EffectStrength 1 to 256 with default
            // 256, so the default blend shows only the helper's colours.
            return new PropertyCollection(new List<Property> {
      new Int32Property(PropertyNames.HueAmount, 100, 1, 100),
      new Int32Property (PropertyNames.EffectStrength, 256, 1, 256),
      new BooleanProperty (PropertyNames.Progress, false)
        });
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Change the effect's window title
            initOptionsRequired = true;

            // Resetting to the default hue means a render at 100 does not trigger Redraw, while
            // moving the slider away does.
            lastHueAmount = 100;
            props[ControlInfoPropertyNames.WindowTitle].Value = "TorreNex Collage Paint 1.0";

            base.OnCustomizeConfigUIWindowProperties(props);

        }

        // OnRender is called by Paint.NET whenever our effect needs to re-render itself.
        protected override unsafe void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // create a pointers to the base class Rectangle.
            // these will only be valid for this block of rendering.
            try
            {
                // Any missing piece ends the call with the destination untouched, including before
                // the helper's bitmap data exists or after a cancel.
                if (TorreNex.bitmapData == null || mm.canceled || DstArgs == null || SrcArgs == null || DstArgs.Surface == null) return;
                lock (redrawLock)
                {
                    // Redraw finishes before any pixel is read, so every row in this call uses the
                    // new hue.
                    if (lastHueAmount != hueAmount)
                    {
                        lastHueAmount = hueAmount;
                        mm.Redraw(hueAmount);
                    }
                }
                ColorBgra dstPixel;
                for (int rectangleIndex = startIndex; rectangleIndex < startIndex + length; ++rectangleIndex)
                {
                    Rectangle rectangle = rois[rectangleIndex];
                    for (int y = rectangle.Top; y < rectangle.Bottom; ++y)
                    {
                        dstPixel = new ColorBgra();

                        // With strength 256 the inverse is 0 and the source drops out; with
                        // strength 1 the source weight is 255.
                        int inverseStrength = (255 + 1) - effectStrength;
                        ColorBgra* dstPtr = DstArgs.Surface.GetPointAddress(rectangle.Left, y);
                        ColorBgra* srcPtr = SrcArgs.Surface.GetPointAddress(rectangle.Left, y);
                        // The helper's pointer advances in step with the source and destination
                        // pointers, so its data must cover the same coordinates as the surfaces.
                        ColorBgra* cc = mm.GetPointAddress(rectangle.Left, y);
                        for (int x = rectangle.Left; x < rectangle.Right; ++x)
                        {
                            ColorBgra cc2 = mm.GetPixel(x, y);

                            // Alpha is kept from the destination; only the colour channels are
                            // blended.
                            dstPixel.A = (*dstPtr).A;

                            // The shift applies after the addition; for example, strength 128,
                            // helper R 200 and source R 100 give (25600 + 12800) >> 8 = 150.
                            dstPixel.R = (byte)(effectStrength * (*cc).R + (*srcPtr).R * inverseStrength >> 8);
                            dstPixel.G = (byte)(effectStrength * (*cc).G + (*srcPtr).G * inverseStrength >> 8);
                            dstPixel.B = (byte)(effectStrength * (*cc).B + (*srcPtr).B * inverseStrength >> 8);

                            *dstPtr = dstPixel;

                            ++srcPtr;
                            ++cc;
                            ++dstPtr;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        // OnSetRenderInfo() is called once before the rendering process begins. Settings are retrieved.
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // RenderInit runs each time a render begins, before the new settings are read.
            mm.RenderInit();
            this.newToken = newToken;

            hueAmount = newToken.GetProperty<Int32Property>(PropertyNames.HueAmount).Value;
            effectStrength = newToken.GetProperty<Int32Property>(PropertyNames.EffectStrength).Value;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        public void HookUpUI()
        {
            // Clearing the shared bitmap data makes OnRender return early until it is filled
            // again.
            TorreNex.bitmapData = null;

            // The dialog is looked up by form name; if it is absent, nothing is hooked up.
            controlDialog = Application.OpenForms["EffectConfigDialog"];
            if (controlDialog == null) return;

            // FindControl counts matches through n, so 2 yields the second Button in depth-first
            // order and 1 the first.
            int n = 2;
            cancelButton = (Button)FindControl(controlDialog, typeof(Button), ref n);
            n = 1;
            okButton = (Button)FindControl(controlDialog, typeof(Button), ref n);
            if(okButton != null) okButton.Enabled = false;

            // n is still 1, because the previous search returned at its first match, so this takes
            // the first CheckBox.
            checkbox = (CheckBox)FindControl(controlDialog, typeof(CheckBox), ref n);

            if (checkbox != null && controlDialog != null)
            {
                checkbox.Visible = false;  // turn visibility off

                // The bar takes the checkbox's position and nearly the dialog's width, and stays
                // hidden here.
                progress = new Progress(null, null, controlDialog);
                progress.Size = new Size(controlDialog.Width - 24, 12);
                progress.Location = checkbox.Location;
                checkbox.Parent.Controls.Add(progress);
                progress.Hide();
            }

            if (cancelButton != null)
                cancelButton.Click += new EventHandler(cancelButton_Click);

        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            if (mm != null)
            {
                mm.canceled = true;
                // The static CollageBuilder stop flags are set only when the helper has a builder.
                if (mm.cb != null) ImageEngine.CollageBuilder.stopBuild = ImageEngine.CollageBuilder.stopRedraw = true;
            }
        }

        public void showme_EventHandler(object sender, EventArgs e)
        {
            // Both updates go through BeginInvoke, so this handler can be raised from a worker
            // thread; controls not yet created are skipped.
            if (checkbox != null && checkbox.Created)
                checkbox.BeginInvoke((EventHandler)delegate { checkbox.Checked = !checkbox.Checked; });
            if (okButton != null && okButton.Created)
                okButton.BeginInvoke((EventHandler)delegate { okButton.Enabled = true; });
        }

        public void Cancel()
        {
            // Clicking through the button makes cancelButton_Click and the dialog's own cancel
            // handling run as for a user click.
            if (cancelButton != null)
                cancelButton.PerformClick();
        }

        /// <summary>
        /// Depth-first search that matches the exact type only, so subclasses do not count.
        /// occurance is shared by reference through the recursion and drops at each earlier match;
        /// the match found when it is 1 is returned, and null is returned when nothing matches.
        /// </summary>
        public Control FindControl(Control parent, Type type, ref int occurance)
        {
            Control child = null;
            if (parent == null) return null;
            foreach (Control c in parent.Controls)
            {
                if (c.GetType() == type)
                {
                    if (occurance > 1)
                        occurance--;
                    else
                        return c;
                }
                else if ((child = FindControl(c, type, ref occurance)) != null)
                {
                    return child;
                }
            }
            return child;
        }
    }

    /// <summary>
    /// ProgressBar that remembers a screen position and accepts progress updates from any thread.
    /// </summary>
    public class Progress : ProgressBar
    {
        private System.Threading.Thread thread;
        private Form owns;
        /// <summary>
        /// Static, so every Progress instance shares and overwrites the same remembered position.
        /// </summary>
        private static Point saveLocation = new Point();
        private DateTime elapsed = DateTime.Now;
        private DateTime start = DateTime.Now;

        public Progress(System.Threading.Thread t, string title, Form owner)
        {
            Text = title;
            thread = t;
            if (owner != null)
            {
                owns = owner;
                // Centres on the owner using this bar's current size.
                saveLocation.X = owner.Location.X + (owner.Width - this.Width) / 2;
                saveLocation.Y = owner.Location.Y + (owner.Height - this.Height) / 2;
            }
        }
        public Progress(System.Threading.Thread t, string title, Form owner, Point location)
            : this(t, title, owner)
        {
            // Replaces the centred position only when both coordinates are non-zero.
            if (location.X != 0 && location.Y != 0) saveLocation = location;
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            // Records every move so the next instance starts from the latest position.
            saveLocation = Location;
            base.OnLocationChanged(e);
        }

        public delegate Progress ProgressMonitor(int value, string description, string message);

        private System.IAsyncResult iAsyncResult = null;

        /// <summary>
        /// Off the UI thread, it queues itself through BeginInvoke and returns at once; on the UI
        /// thread, it sets Value directly. It returns this bar either way.
        /// </summary>
        public Progress ShowProgress(int value, string description, string message)
        {
            if (InvokeRequired)
            {
                try
                {
                    ProgressMonitor pm = new ProgressMonitor(ShowProgress);
                    if (this.Created && InvokeRequired)
                    {
                        iAsyncResult = this.BeginInvoke(pm,
                          new object[] { value, description, message });
                    }
                }
                catch (Exception) { }
            }
            else
            {
                // Values of zero or less show as 1, and values at or above Maximum are ignored;
                // with the default Maximum of 100, 0 shows 1 and 100 leaves Value unchanged.
                if (value < Maximum) Value = (value <= 0 ? 1 : value);
            }
            return this;
        }
    }
}
