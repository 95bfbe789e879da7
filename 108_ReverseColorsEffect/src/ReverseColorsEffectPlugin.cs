/*
 * Builds a Paint.NET color effect that can invert each of the red, green, blue and alpha channels
 * on its own, replacing a value v with 255 − v. A channel is inverted only when its toggle is on
 * and v lies inside that channel's inclusive minimum–maximum range. OnCreatePropertyCollection
 * defines the twelve settings and OnCreateConfigUI labels them. OnSetRenderInfo copies the chosen
 * values into fields, which Render then reads for every pixel. OnRender hands each rectangle to
 * Render, which writes the adjusted source pixel to the destination.
 */
namespace ReverseColorsEffect
{
    using PaintDotNet;
    using PaintDotNet.Effects;
    using PaintDotNet.IndirectUI;
    using PaintDotNet.PropertySystem;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Reflection;

    /// <summary>
    /// Supplies the plugin's metadata to the host; the attribute on ReverseColorsEffectPlugin
    /// points the host at this class.
    /// </summary>
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get { 
                return "(c) 2011 MelraRio";
            }
        }

        public string Copyright
        {
            get
            {
                // Indexing [0] requires the assembly to declare an AssemblyCopyrightAttribute;
                // with none the array is empty and the lookup throws.
                object[] customAttributes = this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                return ((AssemblyCopyrightAttribute) customAttributes[0]).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                object[] customAttributes = this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                return ((AssemblyProductAttribute) customAttributes[0]).Product;
            }
        }

        public System.Version Version
        {
            get
            {
                // The reported version is the assembly's own version number.
                return GetType().Assembly.GetName().Version;
            }
        }

        public System.Uri WebsiteUri
        {
            get
            {
                return new System.Uri("http://www.getpaint.net/redirect/plugins.html");
            }
        }
    }

    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "ReverseColors")]
    public class ReverseColorsEffectPlugin : PropertyBasedEffect
    {
        /// <summary>
        /// Settings come in groups of three per channel, in the order red, green, blue, alpha:
        /// toggle, minimum, maximum. These initial values match the property defaults and are
        /// replaced in OnSetRenderInfo before any render. Alpha is on by default with range 1..254,
        /// so fully transparent (0) and fully opaque (255) pixels keep their alpha.
        /// </summary>
        private bool Amount1 = false;
        private int Amount2 = 0;
        private int Amount3 = 255;
        private bool Amount4 = false;
        private int Amount5 = 0;
        private int Amount6 = 255;
        private bool Amount7 = false;
        private int Amount8 = 0;
        private int Amount9 = 255;
        private bool Amount10 = true;
        private int Amount11 = 1;
        private int Amount12 = 254;

        public static string StaticName
        {
            get
            {
                return "Reverse Colors";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                return new Bitmap(typeof(ReverseColorsEffectPlugin), "Reverse Colors.png");
            }
        }

        /// <summary>
        /// These names are the keys that tie each property to its UI label and to the value read
        /// back in OnSetRenderInfo.
        /// </summary>
        public enum PropertyNames
        {
            Amount1, Amount2, Amount3, Amount4,
            Amount5, Amount6, Amount7, Amount8,
            Amount9, Amount10, Amount11, Amount12
        }

        public ReverseColorsEffectPlugin()
            : base(StaticName, StaticIcon, "Color", EffectFlags.Configurable)
        {
        }

        /// <summary>
        /// Each Int32Property is limited to 0..255, the range of a byte channel. Nothing forces
        /// minimum ≤ maximum; if the minimum is larger, no value passes the range test and that
        /// channel is never inverted.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            props.Add(new BooleanProperty(PropertyNames.Amount1, false));
            props.Add(new Int32Property(PropertyNames.Amount2, 0, 0, 255));
            props.Add(new Int32Property(PropertyNames.Amount3, 255, 0, 255));
            props.Add(new BooleanProperty(PropertyNames.Amount4, false));
            props.Add(new Int32Property(PropertyNames.Amount5, 0, 0, 255));
            props.Add(new Int32Property(PropertyNames.Amount6, 255, 0, 255));
            props.Add(new BooleanProperty(PropertyNames.Amount7, false));
            props.Add(new Int32Property(PropertyNames.Amount8, 0, 0, 255));
            props.Add(new Int32Property(PropertyNames.Amount9, 255, 0, 255));
            props.Add(new BooleanProperty(PropertyNames.Amount10, true));
            props.Add(new Int32Property(PropertyNames.Amount11, 1, 0, 255));
            props.Add(new Int32Property(PropertyNames.Amount12, 254, 0, 255));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            // The default UI gives one control per property. Each toggle has an empty display name
            // and carries its text in Description, which becomes the checkbox label.
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.Description, "Inverse Red");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Minimum Red");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Maximum Red");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.Description, "Inverse Green");
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "Minimum Green");
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "Maximum Green");
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.Description, "Inverse Blue");
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "Minimum Blue");
            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, "Maximum Blue");
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.Description, "Inverse Alpha");
            configUI.SetPropertyControlValue(PropertyNames.Amount11, ControlInfoPropertyNames.DisplayName, "Minimum Alpha");
            configUI.SetPropertyControlValue(PropertyNames.Amount12, ControlInfoPropertyNames.DisplayName, "Maximum Alpha");

            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // Render reads these fields rather than the token, so this copy must run before any
            // OnRender call that should use the new settings.
            Amount1 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount1).Value;
            Amount2 = newToken.GetProperty<Int32Property>(PropertyNames.Amount2).Value;
            Amount3 = newToken.GetProperty<Int32Property>(PropertyNames.Amount3).Value;
            Amount4 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount4).Value;
            Amount5 = newToken.GetProperty<Int32Property>(PropertyNames.Amount5).Value;
            Amount6 = newToken.GetProperty<Int32Property>(PropertyNames.Amount6).Value;
            Amount7 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount7).Value;
            Amount8 = newToken.GetProperty<Int32Property>(PropertyNames.Amount8).Value;
            Amount9 = newToken.GetProperty<Int32Property>(PropertyNames.Amount9).Value;
            Amount10 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount10).Value;
            Amount11 = newToken.GetProperty<Int32Property>(PropertyNames.Amount11).Value;
            Amount12 = newToken.GetProperty<Int32Property>(PropertyNames.Amount12).Value;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Replaces the dialog title shown above the controls.
            props[ControlInfoPropertyNames.WindowTitle].Value = "Reverse Colors";

            base.OnCustomizeConfigUIWindowProperties(props);
        }

        /// <summary>
        /// Handles only the slice rois[startIndex] through rois[startIndex + length − 1]. Each
        /// output pixel depends on just its own source pixel, so separate slices can be rendered
        /// independently.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
          // With an empty slice there are no rectangles to process, so the method returns at once.
          if (length == 0)
              return;
          for (int i = startIndex; i < startIndex + length; ++i)
            Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
        }

        /// <summary>
        /// Reads each pixel of rect from src, changes the enabled channels on that local value and
        /// writes it to dst at the same position.
        /// </summary>
        private void Render(Surface dst, Surface src, Rectangle rect)
        {
            byte R, G, B, A;
            ColorBgra SrcPixel;

            // Top and Left are inclusive and Bottom and Right are exclusive, so a 3×2 rectangle
            // visits exactly six pixels.
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    SrcPixel = src[x, y];
                    if (Amount1)
                    {
                        R = SrcPixel.R;
                        // The test includes both ends of the range. For example, with range
                        // 0..255, R = 200 becomes 55. Because R is a byte, 255 − R always stays
                        // within 0..255.
                        if (R >= Amount2 && R <= Amount3)
                        {
                            SrcPixel.R = (byte)(255 - R);
                        }
                    }
                    if (Amount4)
                    {
                        G = SrcPixel.G;
                        // Green follows the same rule using its own minimum and maximum; with
                        // range 100..150, G = 90 is left as is.
                        if (G >= Amount5 && G <= Amount6)
                        {
                            SrcPixel.G = (byte)(255 - G);
                        }
                    }
                    if (Amount7)
                    {
                        B = SrcPixel.B;
                        // Blue follows the same rule; with the default full range, B = 0 becomes
                        // 255.
                        if (B >= Amount8 && B <= Amount9)
                        {
                            SrcPixel.B = (byte)(255 - B);
                        }
                    }
                    if (Amount10)
                    {
                        A = SrcPixel.A;
                        // With the default alpha range 1..254, A = 128 becomes 127 and A = 255 is
                        // left unchanged.
                        if (A >= Amount11 && A <= Amount12)
                        {
                            SrcPixel.A = (byte)(255 - A);
                        }
                    }
                    // Pixels whose channels are all off or out of range are copied to the
                    // destination unchanged.
                    dst[x, y] = SrcPixel;
                }
            }
        }
    }
}
