/*
 * A Paint.NET render effect that scatters soft white cloud puffs across the current selection.
 * PluginSupportInfo supplies the credits the host shows, some of them read from assembly
 * attributes. The host builds the property list and dialog. It then calls OnSetRenderInfo, which
 * copies the chosen values into fields, before OnRender passes each rectangle of a slice to
 * Render. Render reseeds its own generator from the two reseed counters every time, so every
 * rectangle replays the same puff sequence in selection coordinates and the clipped pieces line up
 * across tile edges.
 */
using System;
using System.Collections.Generic;
using PaintDotNet;
using PaintDotNet.Effects;
using LansaLia;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace LansaLia
{
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "MellaTia";
            }
        }

        public string Copyright
        {
            get
            {
                // Indexes the first attribute found, so the assembly must declare
                // AssemblyCopyright or this getter throws.
                return ((System.Reflection.AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(typeof(
                    System.Reflection.AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                return ((System.Reflection.AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(typeof(
                    System.Reflection.AssemblyProductAttribute), false)[0]).Product;
            }
        }

        public Version Version
        {
            get
            {
                return GetType().Assembly.GetName().Version;
            }
        }

        public Uri WebsiteUri
        {
            get
            {
                return new Uri("http://www.mellatia.example");
            }
        }
    }

    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "ValsaTia")]
    public class LansaLiaPlugin
        : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Cloud Control";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Amount1 and Amount2 are reseed counters, Amount3 the puff count, Amount4 the opacity
        /// spread and Amount5 whether the source shows through; these names also key the properties
        /// and dialog controls.
        /// </summary>
        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3,
            Amount4,
            Amount5,
        }

        [ThreadStatic]
        private static System.Random RandomNumber;

        private int randomSeed;
        private int instanceSeed;

        private byte Amount1;
        private byte Amount2;
        private int Amount3 = 3000;
        private int Amount4 = 32;
        private bool Amount5 = true;

        /// <summary>
        /// Registers under the Render submenu as a configurable effect, so the host opens the
        /// dialog built below.
        /// </summary>
        public LansaLiaPlugin()
            : base(StaticName, StaticIcon, SubmenuNames.Render, EffectFlags.Configurable)
        {
            this.instanceSeed = (int)DateTime.Now.Ticks;
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            // Both reseed counters are limited to 0–255, so the byte casts in OnSetRenderInfo
            // never wrap and the combined seed in Render covers 0–65535.
            props.Add(new Int32Property(PropertyNames.Amount1, 0, byte.MinValue, byte.MaxValue));
            props.Add(new Int32Property(PropertyNames.Amount2, 0, byte.MinValue, byte.MaxValue));
            // Puff count, 1000 to 10000; Render's loop runs this many times for every rectangle.
            props.Add(new Int32Property(PropertyNames.Amount3, 3000, 1000, 10000));
            // Upper bound of the random part of each puff's centre alpha; at 120 the alpha stays
            // below 128.
            props.Add(new Int32Property(PropertyNames.Amount4, 32, 0, 120));
            props.Add(new BooleanProperty(PropertyNames.Amount5, true));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, string.Empty);
            // An increment button raises the integer on each click, which changes the seed and so
            // produces a different cloud layout.
            configUI.SetPropertyControlType(PropertyNames.Amount1, PropertyControlType.IncrementButton);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.ButtonText, "Reseed Major");

            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlType(PropertyNames.Amount2, PropertyControlType.IncrementButton);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.ButtonText, "Reseed Minor");

            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Cloud Thickness");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Intensity");

            // The empty display name leaves only the description text beside the checkbox.
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.Description, "Alpha Transparency");

            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // Render reads these fields rather than the token, so they must be set before any
            // OnRender call.
            this.Amount1 = (byte)newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
            this.randomSeed = Amount1;
            this.Amount2 = (byte)newToken.GetProperty<Int32Property>(PropertyNames.Amount2).Value;
            this.randomSeed = Amount2;
            this.Amount3 = (int)newToken.GetProperty<Int32Property>(PropertyNames.Amount3).Value;
            this.Amount4 = (int)newToken.GetProperty<Int32Property>(PropertyNames.Amount4).Value;
            this.Amount5 = (bool)newToken.GetProperty<BooleanProperty>(PropertyNames.Amount5).Value;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            props[ControlInfoPropertyNames.WindowTitle].Value = "Clouds Control PlugIn - v1.0";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        /// <summary>
        /// Handles rois from startIndex for length entries, rendering each rectangle in full and
        /// independently; an empty slice returns at once.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0) return;
            RandomNumber = this.GetRandomNumberGenerator(rois, startIndex);
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Render(this.DstArgs.Surface, this.SrcArgs.Surface, rois[i]);
            }
        }

        private Random GetRandomNumberGenerator(Rectangle[] rois, int startIndex)
        {
            Rectangle roi = rois[startIndex];
            return new Random(instanceSeed ^ this.randomSeed << 16 ^ roi.X << 8 ^ roi.Y);
        }

        void Render(Surface dst, Surface src, Rectangle rect)
        {

            // Built anew for each rectangle from the two counters, e.g. Amount1 2 and Amount2 5
            // give seed 517. Every rectangle then draws identical puffs, and each puff consumes
            // exactly four draws in a fixed order, so adding or removing a draw changes every
            // later puff.
            System.Random rand = new Random((Amount1 * 256) + Amount2);

            Rectangle selection = this.EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            int centerX = (selection.Right - selection.Left) / 2 + selection.Left;
            int centerY = (selection.Bottom - selection.Top) / 2 + selection.Top;

            int numClouds = Amount3;
            int maxCloudSize = Amount4;

            bool alpha = !Amount5;

            // Starts the tile from the source pixels, so only the puffs and the optional black
            // fill change it.
            dst.CopySurface(src, rect.Location, rect);
            RenderArgs ra = new RenderArgs(dst);
            Graphics g = ra.Graphics;

            // Puffs are placed in whole-selection coordinates; the clip keeps drawing inside this
            // tile so other rectangles are not overwritten.
            g.SetClip(rect);
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // When Amount5 is cleared, the selection, clipped to this tile, is painted black
            // first, hiding the source under the puffs.
            if (alpha)
            {
                SolidBrush black = new SolidBrush(Color.Black);
                g.FillRectangle(black, new Rectangle(selection.Left, selection.Top, selection.Width, selection.Height));
                black.Dispose();
            }

            for (int i = 0; i < numClouds; ++i)
            {
                // Diameter is a random 0–100 plus width/32 and width/128 in integer division; for
                // an 800-pixel selection that adds 25 + 6, so diameters run from 31 to just under
                // 131.
                var maxCloudSize2 = rand.NextDouble() * 100 + (selection.Width / 32) + (selection.Width / 128);
                var path2 = new GraphicsPath();

                // The random point inside the selection is the puff's centre, so puffs near the
                // edge spill over and are cut by the clip; the int casts truncate, e.g. a size of
                // 81.7 becomes 81.
                var cloudRect2 = new Rectangle(
                    (int)(selection.Left + (rand.NextDouble() * selection.Width) - (maxCloudSize2 / 2)),
                    (int)(selection.Top + (rand.NextDouble() * selection.Height - (maxCloudSize2 / 2))),
                    (int)maxCloudSize2,
                    (int)maxCloudSize2
                );

                if (cloudRect2.Width < 1)
                {
                    // A puff under a pixel across has no gradient to draw; its alpha draw is still
                    // taken so the puffs after it stay the same.
                    rand.NextDouble();
                    path2.Dispose();
                    continue;
                }
                path2.AddEllipse(cloudRect2);
                using (var pgb = new PathGradientBrush(path2))
                {
                    // Centre alpha is a random share of Amount4 plus 8, so even at intensity 0
                    // each puff has alpha 8; the single transparent surround colour makes it fade
                    // to nothing at the ellipse edge.
                    pgb.CenterColor = Color.FromArgb((int)(rand.NextDouble() * maxCloudSize + 8), 255, 255, 255);
                    Color[] colours2 = { Color.FromArgb(0, 255, 255, 255) };
                    pgb.SurroundColors = colours2;
                    g.FillEllipse(pgb, cloudRect2);
                }
                path2.Dispose();
            }
            g.Dispose();
            ra.Dispose();
        }
    }

}
