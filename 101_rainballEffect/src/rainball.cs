/*
 * Paint.NET effect that recolors each pixel's hue by its distance from a chosen centre point,
 * producing concentric rainbow rings while keeping saturation, value and alpha. The framework
 * builds the four properties and the dialog, copies the chosen values into fields in
 * OnSetRenderInfo, then calls OnRender on batches of rectangles, each handed to Render. Render
 * works out the centre from the selection bounds and the centre-point property, then maps each
 * distance through a multiplier, a reflecting range and an angle offset to a hue. A separate class
 * supplies plugin metadata from assembly attributes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using PaintDotNet;
using PaintDotNet.Effects;
using System.Drawing;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace rainballEffect
{
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "Fenletec";
            }
        }

        public string Copyright
        {
            get
            {
                // Takes the first AssemblyCopyrightAttribute on the assembly, so the assembly must
                // declare one; the product name below relies on AssemblyProductAttribute the same
                // way.
                return ((AssemblyCopyrightAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                return ((AssemblyProductAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
            }
        }

        public Version Version
        {
            get
            {
                return this.GetType().Assembly.GetName().Version;
            }
        }

        public Uri WebsiteUri
        {
            get
            {
                return new Uri("http://www.gallalio.example");
            }
        }
    }

    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "rainball")]
    public class rainballEffectPlugin : PropertyBasedEffect
    {
        /// <summary>
        /// Keys that tie each property to its dialog control and to the value read back in
        /// OnSetRenderInfo.
        /// </summary>
        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3,
            Amount4,
        }

        #region UI Initialization
        public static string StaticName
        {
            get
            {
                return "Radial Prism";
            }
        }
        public static Image StaticIcon
        {
            get
            {
                return new Bitmap(typeof(rainballEffectPlugin), "rainball.png");
            }
        }

        public rainballEffectPlugin()
            : base(StaticName, StaticIcon, "Color", EffectFlags.Configurable)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();
            // Amount1 is the distance multiplier (1 to 100); larger values pack the rings closer
            // together.
            props.Add(new Int32Property(PropertyNames.Amount1, 2, 1, 100));
            // Amount2 is the hue span (1 to 360) that the scaled distance is folded into before
            // the offset is added.
            props.Add(new Int32Property(PropertyNames.Amount2, 360, 1, 360));
            // Amount3 is a hue offset in degrees; Render adds 180, so the -180 to 180 range
            // becomes 0 to 360.
            props.Add(new DoubleProperty(PropertyNames.Amount3, 45, -180, 180));
            // Amount4 is the centre, each axis from -1 to 1; Render scales -1 to 0 and 1 to twice
            // the selection midpoint minus one.
            props.Add(new DoubleVectorProperty(PropertyNames.Amount4,
                    Pair.Create(0.0, 0.0), Pair.Create(-(double)1, -(double)1), Pair.Create((double)1, (double)1)));
            return new PropertyCollection(props);
        }
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Amount");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Range");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Hues");
            configUI.SetPropertyControlType(PropertyNames.Amount3, PropertyControlType.AngleChooser);
            configUI.SetPropertyControlValue(PropertyNames.Amount4,
                    ControlInfoPropertyNames.DisplayName, "Centerpoint");
            configUI.SetPropertyControlValue(PropertyNames.Amount4,
                    ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount4,
                    ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount4,
                    ControlInfoPropertyNames.UpDownIncrementX, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Amount4,
                    ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount4,
                    ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount4,
                    ControlInfoPropertyNames.UpDownIncrementY, 0.01);

            // Draws the source image beneath the centre-point picker so the centre can be placed
            // on the picture.
            Surface srcSurf = EnvironmentParameters.SourceSurface;
            Bitmap srcBitmap = srcSurf.CreateAliasedBitmap();
            ImageResource srcResource = ImageResource.FromImage(srcBitmap);
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.StaticImageUnderlay, srcResource);

            return configUI;
        }

        #endregion
        /// <summary>
        /// Defaults match the property defaults; OnSetRenderInfo overwrites them before any
        /// rendering.
        /// </summary>
        private int Amount1 = (int)2;
        private int Amount2 = (int)360;
        private double Amount3 = (double)45;
        private Pair<double, double> Amount4 = Pair.Create(0.0, 0.0);
        /// <summary>
        /// Copies the dialog values into the fields that Render reads, so this must run before
        /// OnRender.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            Amount1 = newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
            Amount2 = newToken.GetProperty<Int32Property>(PropertyNames.Amount2).Value;
            Amount3 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount3).Value;
            Amount4 = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Amount4).Value;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }
        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Change the effect's window title
            props[ControlInfoPropertyNames.WindowTitle].Value = "Radial Prism";
            base.OnCustomizeConfigUIWindowProperties(props);
        }
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0) return;
            // Renders the rectangles of this batch, rois[startIndex] through rois[startIndex +
            // length - 1].
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Render(base.DstArgs.Surface, base.SrcArgs.Surface, rois[i]);
            }
        }
        private void Render(Surface dst, Surface src, Rectangle rect)
        {

            // Midpoint of the selection bounds, using integer division; a selection from 0 to 100
            // wide gives centreX 50.
            Rectangle selectRect = base.EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            int centreX = ((selectRect.Right - selectRect.Left) / (int)2) + selectRect.Left;
            int centreY = ((selectRect.Bottom - selectRect.Top) / (int)2) + selectRect.Top;
            int pointTop = (int)(centreY * (int)2 - (int)1);
            int pointBot = (int)(centreX * (int)2 - (int)1);
            // Maps each centre axis from -1..1 onto 0..2*midpoint-1; with that width of 100 and
            // First at 0, this is (int)(99 * 0.5) = 49.
            int moveX = (int)(pointBot * ((Amount4.First + (double)1) / (double)2));
            int moveY = (int)(pointTop * ((Amount4.Second + (double)1) / (double)2));

            centreX = moveX;
            centreY = (int)moveY;
            // Shifts the hue offset into 0..360; the default of 45 becomes 225.
            int ofset = (int)((double)Amount3 + (double)180);

            for (int y = rect.Top; y < rect.Bottom; ++y)
            {
                for (int x = rect.Left; x < rect.Right; ++x)
                {
                    ColorBgra curPixel = src[x, y];
                    byte alpha = curPixel.A;
                    Color curCol = curPixel.ToColor();
                    HsvColor hsvCol = HsvColor.FromColor(curCol);
                    // Distance from the centre, truncated to whole pixels, so it is never
                    // negative.
                    int numcalc = (int)Math.Sqrt(Math.Pow(centreY - y, 2) + Math.Pow(centreX - x, 2));
                    int ColorValue = numcalc;

                    // Multiplying, taking the remainder by twice the range and reflecting values
                    // above the range gives a triangle wave from 0 to Amount2, so hues sweep out
                    // and back rather than jumping. With Amount1 2, Amount2 360 and distance 200:
                    // 400 mod 720 is 400, reflected to 320, plus 225 is 545, mod 360 gives hue
                    // 185.
                    ColorValue *= Amount1;
                    ColorValue %= Amount2 * 2;

                    if (ColorValue > Amount2)
                    {
                        ColorValue = (int)(Amount2 * 2 - ColorValue);
                    }
                    ColorValue += (int)ofset;
                    ColorValue %= 360;
                    // Only the hue changes; saturation and value are kept, and the original alpha
                    // is written back after the HSV round trip.
                    hsvCol = new HsvColor(ColorValue, hsvCol.Saturation, hsvCol.Value);
                    curPixel = ColorBgra.FromColor(hsvCol.ToColor());
                    curPixel.A = alpha;
                    dst[x, y] = curPixel;
                }
            }
        }
    }
}
