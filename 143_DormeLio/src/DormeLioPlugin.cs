/*
 * Renders a multi-color plasma into the selection as a Paint.NET Render effect. The settings
 * dialog comes from the property collection plus UI hints, and OnSetRenderInfo copies the chosen
 * values into fields before any tiles are drawn. On the first Render call of a pass it runs the
 * built-in clouds effect once into a cloned surface CS over the selection's bounding box. Each
 * tile then reads the blue channel of CS and maps it through Plasma, which blends along a gradient
 * of eight chosen colors, into the destination. CS, csLock and the Amount fields are shared by all
 * render threads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using static PaintDotNet.UserBlendOps;

namespace DormeLio
{
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "ZenmeRen")]
    public class DormeLioPlugin : PropertyBasedEffect
    {
        /// <summary>
        /// Keys that tie each property, its UI control and the matching field read in
        /// OnSetRenderInfo together; the visible labels are set in OnCreateConfigUI.
        /// </summary>
        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3,
            Amount4,
            Amount5,
            Amount6,
            Amount7,
            Amount8,
            Amount9,
            Amount10,
            Amount11,
            Amount12
        }

        /// <summary>
        /// ThreadStatic gives each render thread its own generator, so OnRender can replace it
        /// without touching the instance used by another thread.
        /// </summary>
        [ThreadStatic]
        private static Random RandomNumber;

        /// <summary>
        /// Copy of Amount3 that is mixed into the per-batch generator seed.
        /// </summary>
        private int randomSeed;

        /// <summary>
        /// Set once from the clock when the instance is built; combined with randomSeed and the
        /// tile origin in GetRandomNumberGenerator.
        /// </summary>
        private int instanceSeed;

        /// <summary>
        /// Passed to the clouds effect as Scale in Render; OnSetRenderInfo overwrites this and
        /// every other Amount field from the token before rendering.
        /// </summary>
        private int Amount1 = 700;

        /// <summary>
        /// Passed to the clouds effect as Power; its property limits it to 0.1 to 0.45.
        /// </summary>
        private double Amount2 = 0.3;

        /// <summary>
        /// Passed to the clouds effect as Seed; a byte is enough because its property range is 0 to
        /// 255.
        /// </summary>
        private byte Amount3;

        /// <summary>
        /// Amount4 through Amount11 are the eight gradient stops that Plasma blends between, in
        /// this order.
        /// </summary>
        private ColorBgra Amount4 = ColorBgra.FromBgr(255, 0, 0);

        private ColorBgra Amount5 = ColorBgra.FromBgr(0, 255, 0);

        private ColorBgra Amount6 = ColorBgra.FromBgr(0, 0, 255);

        private ColorBgra Amount7 = ColorBgra.FromBgr(255, 255, 0);

        private ColorBgra Amount8 = ColorBgra.FromBgr(0, 255, 255);

        private ColorBgra Amount9 = ColorBgra.FromBgr(255, 0, 255);

        private ColorBgra Amount10 = ColorBgra.FromBgr(0, 0, 0);

        private ColorBgra Amount11 = ColorBgra.FromBgr(255, 255, 255);

        /// <summary>
        /// Lock checkbox value; Render also sets it to true after building CS so later tiles in the
        /// same pass reuse the clouds.
        /// </summary>
        private bool Amount12;

        /// <summary>
        /// Clouds surface whose blue channel sets the gradient position of every output pixel.
        /// </summary>
        private Surface CS;

        /// <summary>
        /// Serializes the check and rebuild of CS so only one thread renders the clouds while
        /// others wait.
        /// </summary>
        private readonly object csLock = new object();

        private PropertyCollection cloudsProps;

        private CloudsEffect cloudsEffect = new CloudsEffect();

        private MultiplyBlendOp multiplyOp = new MultiplyBlendOp();

        private Random rnd = new Random();

        public static string StaticName
        {
            get
            {
                return "TR's Plasmatics v1.0";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                return new Bitmap(typeof(DormeLioPlugin), "icon.png");
            }
        }

        /// <summary>
        /// Registers the effect under the Render submenu with a configuration dialog.
        /// </summary>
        public DormeLioPlugin() : base(StaticName, StaticIcon, SubmenuNames.Render, EffectFlags.Configurable)
        {
            // The tick count is cast to int, keeping its low-order bits, so the seed base varies
            // with creation time.
            instanceSeed = (int)DateTime.Now.Ticks;
        }

        /// <summary>
        /// Defaults: Scale 700 in 150 to 1000, Smoothness 0.3 in 0.1 to 0.45, reseed counter 0 in 0
        /// to 255; colors are stored as Int32 in 0 to 16777215 (0xFFFFFF), that is, 24-bit RGB with
        /// alpha dropped.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> list = new List<Property>();
            list.Add(new Int32Property(PropertyNames.Amount1, 700, 150, 1000));
            list.Add(new DoubleProperty(PropertyNames.Amount2, 0.3, 0.1, 0.45));
            list.Add(new Int32Property(PropertyNames.Amount3, 0, 0, 255));
            // Color One defaults to the primary color, forced opaque before packing; the seven
            // stops that follow all default to the secondary color.
            list.Add(new Int32Property(PropertyNames.Amount4, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(base.EnvironmentParameters.PrimaryColor.B, base.EnvironmentParameters.PrimaryColor.G, base.EnvironmentParameters.PrimaryColor.R, byte.MaxValue)), 0, 16777215));
            list.Add(new Int32Property(PropertyNames.Amount5, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(base.EnvironmentParameters.SecondaryColor.B, base.EnvironmentParameters.SecondaryColor.G, base.EnvironmentParameters.SecondaryColor.R, byte.MaxValue)), 0, 16777215));
            list.Add(new Int32Property(PropertyNames.Amount6, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(base.EnvironmentParameters.SecondaryColor.B, base.EnvironmentParameters.SecondaryColor.G, base.EnvironmentParameters.SecondaryColor.R, byte.MaxValue)), 0, 16777215));
            list.Add(new Int32Property(PropertyNames.Amount7, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(base.EnvironmentParameters.SecondaryColor.B, base.EnvironmentParameters.SecondaryColor.G, base.EnvironmentParameters.SecondaryColor.R, byte.MaxValue)), 0, 16777215));
            list.Add(new Int32Property(PropertyNames.Amount8, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(base.EnvironmentParameters.SecondaryColor.B, base.EnvironmentParameters.SecondaryColor.G, base.EnvironmentParameters.SecondaryColor.R, byte.MaxValue)), 0, 16777215));
            list.Add(new Int32Property(PropertyNames.Amount9, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(base.EnvironmentParameters.SecondaryColor.B, base.EnvironmentParameters.SecondaryColor.G, base.EnvironmentParameters.SecondaryColor.R, byte.MaxValue)), 0, 16777215));
            list.Add(new Int32Property(PropertyNames.Amount10, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(base.EnvironmentParameters.SecondaryColor.B, base.EnvironmentParameters.SecondaryColor.G, base.EnvironmentParameters.SecondaryColor.R, byte.MaxValue)), 0, 16777215));
            list.Add(new Int32Property(PropertyNames.Amount11, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(base.EnvironmentParameters.SecondaryColor.B, base.EnvironmentParameters.SecondaryColor.G, base.EnvironmentParameters.SecondaryColor.R, byte.MaxValue)), 0, 16777215));
            // Lock checkbox, unchecked by default so each settings change rebuilds the clouds.
            list.Add(new BooleanProperty(PropertyNames.Amount12, false));
            return new PropertyCollection(list);
        }

        /// <summary>
        /// Relabels the default controls and swaps in color wheels for the stops and a button for
        /// the seed counter.
        /// </summary>
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo controlInfo = CreateDefaultConfigUI(props);
            controlInfo.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Scale");
            controlInfo.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Smoothness");
            // Step sizes sit on the 0.1 to 0.45 range set in OnCreatePropertyCollection.
            controlInfo.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            controlInfo.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            controlInfo.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.UpDownIncrement, 0.01);
            controlInfo.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, string.Empty);
            // Each press of the increment button raises Amount3, which changes both the clouds
            // seed and the tile generator seed.
            controlInfo.SetPropertyControlType(PropertyNames.Amount3, PropertyControlType.IncrementButton);
            controlInfo.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.ButtonText, "Reseed");
            controlInfo.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Color One");
            controlInfo.SetPropertyControlType(PropertyNames.Amount4, PropertyControlType.ColorWheel);
            controlInfo.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "Color Two");
            controlInfo.SetPropertyControlType(PropertyNames.Amount5, PropertyControlType.ColorWheel);
            controlInfo.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "Color Three");
            controlInfo.SetPropertyControlType(PropertyNames.Amount6, PropertyControlType.ColorWheel);
            controlInfo.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, "Color Five");
            controlInfo.SetPropertyControlType(PropertyNames.Amount7, PropertyControlType.ColorWheel);
            controlInfo.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "Color Six");
            controlInfo.SetPropertyControlType(PropertyNames.Amount8, PropertyControlType.ColorWheel);
            controlInfo.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, "Color Seven");
            controlInfo.SetPropertyControlType(PropertyNames.Amount9, PropertyControlType.ColorWheel);
            controlInfo.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.DisplayName, "Color Eight");
            controlInfo.SetPropertyControlType(PropertyNames.Amount10, PropertyControlType.ColorWheel);
            controlInfo.SetPropertyControlValue(PropertyNames.Amount11, ControlInfoPropertyNames.DisplayName, "Color Nine");
            controlInfo.SetPropertyControlType(PropertyNames.Amount11, PropertyControlType.ColorWheel);
            // The label is left empty and the description text appears beside the checkbox.
            controlInfo.SetPropertyControlValue(PropertyNames.Amount12, ControlInfoPropertyNames.DisplayName, string.Empty);
            controlInfo.SetPropertyControlValue(PropertyNames.Amount12, ControlInfoPropertyNames.Description, "Lock Image");
            return controlInfo;
        }

        /// <summary>
        /// Runs before each render pass; Render and Plasma read only these fields, never the token.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            Amount1 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount1)).Value;
            Amount2 = ((DoubleProperty)newToken.GetProperty(PropertyNames.Amount2)).Value;
            // The property range is 0 to 255, so the byte cast loses nothing.
            Amount3 = (byte)((Int32Property)newToken.GetProperty(PropertyNames.Amount3)).Value;
            randomSeed = Amount3;
            // FromOpaqueInt32 rebuilds each color with full alpha, so every stop is opaque and
            // colormix's alpha result stays 255.
            Amount4 = ColorBgra.FromOpaqueInt32(((Int32Property)newToken.GetProperty(PropertyNames.Amount4)).Value);
            Amount5 = ColorBgra.FromOpaqueInt32(((Int32Property)newToken.GetProperty(PropertyNames.Amount5)).Value);
            Amount6 = ColorBgra.FromOpaqueInt32(((Int32Property)newToken.GetProperty(PropertyNames.Amount6)).Value);
            Amount7 = ColorBgra.FromOpaqueInt32(((Int32Property)newToken.GetProperty(PropertyNames.Amount7)).Value);
            Amount8 = ColorBgra.FromOpaqueInt32(((Int32Property)newToken.GetProperty(PropertyNames.Amount8)).Value);
            Amount9 = ColorBgra.FromOpaqueInt32(((Int32Property)newToken.GetProperty(PropertyNames.Amount9)).Value);
            Amount10 = ColorBgra.FromOpaqueInt32(((Int32Property)newToken.GetProperty(PropertyNames.Amount10)).Value);
            Amount11 = ColorBgra.FromOpaqueInt32(((Int32Property)newToken.GetProperty(PropertyNames.Amount11)).Value);
            // When the box is unchecked this reload replaces the true that Render stored during
            // the last pass, so the next pass rebuilds CS.
            Amount12 = ((BooleanProperty)newToken.GetProperty(PropertyNames.Amount12)).Value;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Sets the dialog title to the same text as StaticName.
            props[ControlInfoPropertyNames.WindowTitle].Value = "TR's Plasmatics v1.0";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        /// <summary>
        /// Paint.NET calls this for a batch of tiles, possibly on several threads at once.
        /// </summary>
        protected override void OnRender(System.Drawing.Rectangle[] rois, int startIndex, int length)
        {
            // An empty batch returns without seeding a generator.
            if (length != 0)
            {
                // Seeded from the first tile of the batch, so the same settings and tile layout
                // give the same generator.
                RandomNumber = GetRandomNumberGenerator(rois, startIndex);
                for (int i = startIndex; i < startIndex + length; i++)
                {
                    Render(base.DstArgs.Surface, base.SrcArgs.Surface, rois[i]);
                }
            }
        }

        /// <summary>
        /// Example: instanceSeed 0, randomSeed 1, tile at (64, 32): 65536 XOR 16384 XOR 32 gives
        /// 81952, since the shifted parts share no bits here.
        /// </summary>
        private Random GetRandomNumberGenerator(System.Drawing.Rectangle[] rois, int startIndex)
        {
            System.Drawing.Rectangle rectangle = rois[startIndex];
            return new Random(instanceSeed ^ (randomSeed << 16) ^ (rectangle.X << 8) ^ rectangle.Y);
        }

        /// <summary>
        /// Maps c in 0 to 1 onto seven bands, six of width 0.14 and a last of 0.16, each blending
        /// two neighbouring stops. Example: c = 0.35 lies in 0.28 to 0.42, giving t = (0.35 - 0.28)
        /// / 0.14 = 0.5, halfway from Amount6 to Amount7; c = 1.0 gives t = 1 and exactly Amount11.
        /// </summary>
        public Color Plasma(double c)
        {
            // Values above 1 clamp to 1; Render passes blue divided by 255, so c never falls below
            // 0.
            c = ((!(c > 1.0)) ? c : 1.0);
            if (c < 0.14)
            {
                return (Color)colormix(Amount4, Amount5, c / 0.14);
            }
            if (c >= 0.14 && c < 0.28)
            {
                return (Color)colormix(Amount5, Amount6, (c - 0.14) / 0.14);
            }
            if (c >= 0.28 && c < 0.42)
            {
                return (Color)colormix(Amount6, Amount7, (c - 0.28) / 0.14);
            }
            if (c >= 0.42 && c < 0.56)
            {
                return (Color)colormix(Amount7, Amount8, (c - 0.42) / 0.14);
            }
            if (c >= 0.56 && c < 0.7)
            {
                return (Color)colormix(Amount8, Amount9, (c - 0.56) / 0.14);
            }
            if (c >= 0.7 && c < 0.84)
            {
                return (Color)colormix(Amount9, Amount10, (c - 0.7) / 0.14);
            }
            // Everything from 0.84 up uses the wider final band, so c = 1 lands at t = 1.
            return (Color)colormix(Amount10, Amount11, (c - 0.84) / 0.16);
        }

        /// <summary>
        /// Linear blend per channel: c2 * i + c1 - c1 * i equals c1 + (c2 - c1) * i, so i = 0 gives
        /// c1 and i = 1 gives c2. The byte casts truncate: red going from 255 to 0 at i = 0.5
        /// yields 127.5, stored as 127.
        /// </summary>
        private ColorBgra colormix(ColorBgra c1, ColorBgra c2, double i)
        {
            double red;
            double green;
            // num holds blue and num2 alpha; the FromBgra call below takes them in B, G, R, A
            // order.
            double num = (double)(int)c2.B * i + (double)(int)c1.B - (double)(int)c1.B * i;
            red = (double)(int)c2.R * i + (double)(int)c1.R - (double)(int)c1.R * i;
            green = (double)(int)c2.G * i + (double)(int)c1.G - (double)(int)c1.G * i;
            double num2 = (double)(int)c2.A * i + (double)(int)c1.A - (double)(int)c1.A * i;
            return ColorBgra.FromBgra((byte)num, (byte)green, (byte)red, (byte)num2);
        }

        /// <summary>
        /// Handles one tile: builds CS if needed, then writes every pixel of rect from the
        /// gradient.
        /// </summary>
        private void Render(Surface dst, Surface src, System.Drawing.Rectangle rect)
        {
            // The clouds are rendered over the selection's bounding rectangle rather than this
            // tile, so one run covers every tile of the pass.
            System.Drawing.Rectangle boundsInt = base.EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            // Only the first Render call after settings change builds the clouds. It sets Amount12
            // to make later tiles reuse CS; a checked lock box skips this step once CS exists.
            lock (csLock)
            {
                if (!Amount12 || CS == null)
                {
                    Amount12 = true;
                    CS = src.Clone();
                    // A fresh token on each rebuild carries Scale, Power and Seed into the clouds
                    // effect, with CS as its destination and src as its source.
                    cloudsProps = cloudsEffect.CreatePropertyCollection();
                    PropertyBasedEffectConfigToken propertyBasedEffectConfigToken = new PropertyBasedEffectConfigToken(cloudsProps);
                    propertyBasedEffectConfigToken.SetPropertyValue(CloudsEffect.PropertyNames.Scale, Amount1);
                    propertyBasedEffectConfigToken.SetPropertyValue(CloudsEffect.PropertyNames.Power, Amount2);
                    propertyBasedEffectConfigToken.SetPropertyValue(CloudsEffect.PropertyNames.Seed, (int)Amount3);
                    cloudsEffect.SetRenderInfo(propertyBasedEffectConfigToken, new RenderArgs(CS), new RenderArgs(src));
                    // One rectangle covering the whole selection bounds, rendered while the lock
                    // is held.
                    cloudsEffect.Render(new System.Drawing.Rectangle[1] { boundsInt }, 0, 1);
                }
            }
            // The pixel loop runs outside the lock and reads the finished CS.
            for (int i = rect.Top; i < rect.Bottom; i++)
            {
                for (int j = rect.Left; j < rect.Right; j++)
                {
                    ColorBgra pixel = CS[j, i];
                    // Only the blue channel of the clouds sets the gradient position; blue 128
                    // gives c of about 0.502, in the 0.42 to 0.56 band between Amount7 and
                    // Amount8.
                    double c = (double)(int)pixel.B / 255.0;
                    Color color = Plasma(c);
                    // Converts the System.Drawing.Color from Plasma back to ColorBgra channel by
                    // channel.
                    pixel = ColorBgra.FromBgra(color.B, color.G, color.R, color.A);
                    dst[j, i] = pixel;
                }
            }
        }
    }
}
