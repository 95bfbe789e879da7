/*
 * Draws a procedural moiré pattern in Paint.NET: every destination pixel in the requested
 * rectangles gets a colour computed from its squared distance to a movable centre, and the source
 * pixels' colours are not read. The property collection declares four zoom/light/fog triples, one
 * per colour channel, plus a centre offset. The config UI localises their labels and shows the
 * source image under the offset picker. OnSetRenderInfo copies the token values into fields, and
 * OnRender then reads those fields through RenderRI, so the fields must be set before any render
 * call.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace MoireEffect
{
    /// <summary>
    /// Each channel value is Light + Fog × sin(r² / zoomDivisor), clamped to a byte, where r is a
    /// scaled distance from the centre.
    /// </summary>
    public sealed class MoireFx : PropertyBasedEffect
    {
        /// <summary>
        /// The enum members serve as the property keys shared by the property collection, the
        /// config UI and OnSetRenderInfo.
        /// </summary>
        public enum PropertyNames
        {
            RZoom, RLight, RFog,
            GZoom, GLight, GFog,
            BZoom, BLight, BFog,
            AZoom, ALight, AFog,
            Offset
        }

        /// <summary>
        /// Read once, when the type is initialised. The config UI compares the whole string exactly
        /// against "French" to pick its label set.
        /// </summary>
        public static string CICC  = CultureInfo.CurrentUICulture.EnglishName;
        
        /// <summary>
        /// Per-channel zoom (Z), light (L) and fog (F) values, copied from the config token in
        /// OnSetRenderInfo and read by RenderRI.
        /// </summary>
        private double vRZ, vRL, vRF,
            vGZ, vGL, vGF,
            vBZ, vBL, vBF,
            vAZ, vAL, vAF;

        /// <summary>
        /// First and Second are the X and Y offsets, each within -2..2, which RenderRI uses to
        /// scale the selection centre.
        /// </summary>
        private Pair<double, double> offset;

        public static Bitmap StaticImage
        {
            get
            {
                return Moire.Resource.Moire;
            }
        }

        public static string StaticName
        {
            get
            {
                return "Moire";
            }
        }

        public static string StaticSubMenuName
        {
            get
            {
                return "Texture";
            }
        }

        /// <summary>
        /// EffectFlags.Configurable makes the host open the dialog built by OnCreateConfigUI before
        /// rendering.
        /// </summary>
        public MoireFx() : base(StaticName, StaticImage, StaticSubMenuName, EffectFlags.Configurable)
        {
        }

        /// <summary>
        /// Each DoubleProperty takes a default, a minimum and a maximum. Zoom runs from 3 to 60,
        /// and light and fog from 1 to 255.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();
            props.Add(new DoubleProperty(PropertyNames.RZoom, 12, 3, 60));
            props.Add(new DoubleProperty(PropertyNames.RLight, 128, 1, 255));
            props.Add(new DoubleProperty(PropertyNames.RFog, 127, 1, 255));
            props.Add(new DoubleProperty(PropertyNames.GZoom, 12, 3, 60));
            props.Add(new DoubleProperty(PropertyNames.GLight, 128, 1, 255));
            props.Add(new DoubleProperty(PropertyNames.GFog, 127, 1, 255));
            props.Add(new DoubleProperty(PropertyNames.BZoom, 12, 3, 60));
            props.Add(new DoubleProperty(PropertyNames.BLight, 128, 1, 255));
            props.Add(new DoubleProperty(PropertyNames.BFog, 127, 1, 255));
            // With the alpha defaults, alpha is 255 + 255·sin, which clamps to 255 wherever sin ≥
            // 0 and falls to 0 where sin = -1.
            props.Add(new DoubleProperty(PropertyNames.AZoom, 60, 3, 60));
            props.Add(new DoubleProperty(PropertyNames.ALight, 255, 1, 255));
            props.Add(new DoubleProperty(PropertyNames.AFog, 255, 1, 255));
            // The default (0, 0) puts the centre exactly on the selection centre.
            props.Add(new DoubleVectorProperty(PropertyNames.Offset, Pair.Create<double, double>(0, 0), Pair.Create<double, double>(-2, -2), Pair.Create<double, double>(2, 2)));
            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = PropertyBasedEffect.CreateDefaultConfigUI(props);

            // Only the display names vary by culture. The settings that follow the switch apply in
            // every case.
            switch (CICC)
            {
                case "French":
                    configUI.SetPropertyControlValue(PropertyNames.RZoom, ControlInfoPropertyNames.DisplayName, "Canal Rouge:Zoom");
                    configUI.SetPropertyControlValue(PropertyNames.RLight, ControlInfoPropertyNames.DisplayName, "Canal Rouge:Luminosité");
                    configUI.SetPropertyControlValue(PropertyNames.RFog, ControlInfoPropertyNames.DisplayName, "Canal Rouge:Brouillard");
                    configUI.SetPropertyControlValue(PropertyNames.GZoom, ControlInfoPropertyNames.DisplayName, "Canal Vert:Zoom");
                    configUI.SetPropertyControlValue(PropertyNames.GLight, ControlInfoPropertyNames.DisplayName, "Canal Vert:Luminosité");
                    configUI.SetPropertyControlValue(PropertyNames.GFog, ControlInfoPropertyNames.DisplayName, "Canal Vert:Brouillard");
                    configUI.SetPropertyControlValue(PropertyNames.BZoom, ControlInfoPropertyNames.DisplayName, "Canal Bleu:Zoom");
                    configUI.SetPropertyControlValue(PropertyNames.BLight, ControlInfoPropertyNames.DisplayName, "Canal Bleu:Luminosité");
                    configUI.SetPropertyControlValue(PropertyNames.BFog, ControlInfoPropertyNames.DisplayName, "Canal Bleu:Brouillard");
                    configUI.SetPropertyControlValue(PropertyNames.AZoom, ControlInfoPropertyNames.DisplayName, "Canal Alpha:Zoom");
                    configUI.SetPropertyControlValue(PropertyNames.ALight, ControlInfoPropertyNames.DisplayName, "Canal Alpha:Luminosité");
                    configUI.SetPropertyControlValue(PropertyNames.AFog, ControlInfoPropertyNames.DisplayName, "Canal Alpha:Brouillard");
                    configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.DisplayName, "Décallage du centre X,Y");
                    break;
                default:
                    configUI.SetPropertyControlValue(PropertyNames.RZoom, ControlInfoPropertyNames.DisplayName, "Red Chanel:Zoom");
                    configUI.SetPropertyControlValue(PropertyNames.RLight, ControlInfoPropertyNames.DisplayName, "Red Chanel:Light");
                    configUI.SetPropertyControlValue(PropertyNames.RFog, ControlInfoPropertyNames.DisplayName, "Red Chanel:Fog");
                    configUI.SetPropertyControlValue(PropertyNames.GZoom, ControlInfoPropertyNames.DisplayName, "Green Chanel:Zoom");
                    configUI.SetPropertyControlValue(PropertyNames.GLight, ControlInfoPropertyNames.DisplayName, "Green Chanel:Light");
                    configUI.SetPropertyControlValue(PropertyNames.GFog, ControlInfoPropertyNames.DisplayName, "Green Chanel:Fog");
                    configUI.SetPropertyControlValue(PropertyNames.BZoom, ControlInfoPropertyNames.DisplayName, "Blue Chanel:Zoom");
                    configUI.SetPropertyControlValue(PropertyNames.BLight, ControlInfoPropertyNames.DisplayName, "Blue Chanel:Light");
                    configUI.SetPropertyControlValue(PropertyNames.BFog, ControlInfoPropertyNames.DisplayName, "Blue Chanel:Fog");
                    configUI.SetPropertyControlValue(PropertyNames.AZoom, ControlInfoPropertyNames.DisplayName, "Alpha Chanel:Zoom");
                    configUI.SetPropertyControlValue(PropertyNames.ALight, ControlInfoPropertyNames.DisplayName, "Alpha Chanel:Light");
                    configUI.SetPropertyControlValue(PropertyNames.AFog, ControlInfoPropertyNames.DisplayName, "Alpha Chanel:Fog");
                    configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.DisplayName, "X,Y Offset of the center");
                    break;
            }
            // Inverted so the slider reads the other way round: a larger stored zoom gives wider
            // rings, because RenderRI divides by a larger number.
            configUI.SetPropertyControlValue(PropertyNames.RZoom, ControlInfoPropertyNames.InvertValueDisplay, true);
            configUI.SetPropertyControlValue(PropertyNames.GZoom, ControlInfoPropertyNames.InvertValueDisplay, true);
            configUI.SetPropertyControlValue(PropertyNames.BZoom, ControlInfoPropertyNames.InvertValueDisplay, true);
            configUI.SetPropertyControlValue(PropertyNames.AZoom, ControlInfoPropertyNames.InvertValueDisplay, true);

            // The current source image is wrapped as an ImageResource and drawn behind the offset
            // control, so the user can place the centre over the picture.
            Surface srcSurface = base.EnvironmentParameters.SourceSurface;
            Bitmap bm = srcSurface.CreateAliasedBitmap();
            var img = ImageResource.FromImage(bm);
            configUI.SetPropertyControlValue<ImageResource>(PropertyNames.Offset, ControlInfoPropertyNames.StaticImageUnderlay, img);


            return configUI;
        }

        /// <summary>
        /// Caches every token value in fields before the base call, so each render pass reads plain
        /// doubles instead of querying the token per pixel.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            this.vRZ = (newToken.GetProperty<DoubleProperty>(PropertyNames.RZoom)).Value;
            this.vRL = (newToken.GetProperty<DoubleProperty>(PropertyNames.RLight)).Value;
            this.vRF = (newToken.GetProperty<DoubleProperty>(PropertyNames.RFog)).Value;
            this.vGZ = (newToken.GetProperty<DoubleProperty>(PropertyNames.GZoom)).Value;
            this.vGL = (newToken.GetProperty<DoubleProperty>(PropertyNames.GLight)).Value;
            this.vGF = (newToken.GetProperty<DoubleProperty>(PropertyNames.GFog)).Value;
            this.vBZ = (newToken.GetProperty<DoubleProperty>(PropertyNames.BZoom)).Value;
            this.vBL = (newToken.GetProperty<DoubleProperty>(PropertyNames.BLight)).Value;
            this.vBF = (newToken.GetProperty<DoubleProperty>(PropertyNames.BFog)).Value;
            this.vAZ = (newToken.GetProperty<DoubleProperty>(PropertyNames.AZoom)).Value;
            this.vAL = (newToken.GetProperty<DoubleProperty>(PropertyNames.ALight)).Value;
            this.vAF = (newToken.GetProperty<DoubleProperty>(PropertyNames.AFog)).Value;
            this.offset = (newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Offset)).Value;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        /// <summary>
        /// Renders each rectangle in the slice [startIndex, startIndex + length) of rois
        /// independently into the destination surface.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            for (int i = startIndex; i < (startIndex + length); i++)
            {
                Rectangle rectangle1 = rois[i];
                this.RenderRI(base.DstArgs.Surface, base.SrcArgs.Surface, rectangle1);
            }

        }

        /// <summary>
        /// Writes only pixels inside rect. The source surface supplies its bounds for the selection
        /// lookup.
        /// </summary>
        private void RenderRI(Surface dst, Surface src, Rectangle rect)
        {
            // Turns the 3..60 slider value into a divisor: 100^(12/10) = 10^2.4 ≈ 251.2 at the
            // default, about 3.98 at 3, and 10^12 at 60, where the rings are so wide the channel
            // stays near its light value.
            var zR = Math.Pow(100, this.vRZ / 10);
            var zG = Math.Pow(100, this.vGZ / 10);
            var zB = Math.Pow(100, this.vBZ / 10);
            var zA = Math.Pow(100, this.vAZ / 10);
            // The offset multiplies the centre coordinate rather than adding to it. With cX = 400
            // and First = 0.5, oX = 1.5 and the centre sits at x = 600.
            var oX = 1 + this.offset.First;
            var oY = 1 + this.offset.Second;
            var rSelect = base.EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            // Integer division: a selection spanning 0..801 gives cX = 400.
            var cX = ((rSelect.Right - rSelect.Left) / 2 + rSelect.Left);
            var cY = ((rSelect.Bottom - rSelect.Top) / 2 + rSelect.Top);
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                // Doubling the distance quadruples r², so the rings are four times denser than
                // with the raw pixel distance.
                var rY = 2.0 * (y - (oY * (cY)));
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    var rX = 2.0 * (x - (oX * (cX)));
                    // Worked default: x − cX = 10 on the centre row gives rX = 20 and r² = 400.
                    // Then 400 / 251.2 ≈ 1.592 rad, sin ≈ 0.9998, and 128 + 127 × 0.9998 ≈ 254.97,
                    // which the int cast truncates to 254. Because the argument grows with r², the
                    // rings get closer together further out.
                    var R = Int32Util.ClampToByte((int)(vRL + vRF * Math.Sin((float)(rX * rX + rY * rY) / zR)));
                    var G = Int32Util.ClampToByte((int)(vGL + vGF * Math.Sin((float)(rX * rX + rY * rY) / zG)));
                    var B = Int32Util.ClampToByte((int)(vBL + vBF * Math.Sin((float)(rX * rX + rY * rY) / zB)));
                    // Light − Fog can reach −254 (1 − 255), and ClampToByte floors such values at
                    // 0.
                    var A = Int32Util.ClampToByte((int)(vAL + vAF * Math.Sin((float)(rX * rX + rY * rY) / zA)));

                    // FromBgra takes blue first, so the arguments are B, G, R, A, not R, G, B.
                    dst[x, y] = ColorBgra.FromBgra(B, G, R, A);
                }
            }
        }
    }
}
