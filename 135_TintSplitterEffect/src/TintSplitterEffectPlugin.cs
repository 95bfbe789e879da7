/*
 * Implements a Paint.NET colour effect that copies one RGB channel into another and then rotates
 * the pixel's hue. The host builds the dialog from OnCreatePropertyCollection and
 * OnCreateConfigUI. It then calls OnSetRenderInfo, which copies the chosen channel pair and two
 * hue offsets into fields, and only then calls OnRender on regions of the image. Render reads
 * those fields for every pixel. For each pixel it compares the copied channel with the untouched
 * third channel to decide which hue offset, if either, to apply.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System.Collections.Generic;
using System.Drawing;

namespace TintSplitterEffect
{
    [PluginSupportInfo(typeof(TintSplitterEffect.PluginSupportInfo), DisplayName = "Tint-Splitter")]
    public class TintSplitterEffectPlugin : PropertyBasedEffect
    {
        /// <summary>
        /// Order matters here. OnSetRenderInfo turns the chosen value into its ordinal, 0 to 5, and
        /// both Render and the display names in OnCreateConfigUI rely on that order.
        /// </summary>
        public enum Amount1Options
        {
            Amount1Option1,
            Amount1Option2,
            Amount1Option3,
            Amount1Option4,
            Amount1Option5,
            Amount1Option6
        }

        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3
        }

        /// <summary>
        /// Channel-pair index 0 to 5 from the Shift choice; Amount2 and Amount3 hold hue offsets in
        /// degrees.
        /// </summary>
        private byte Amount1;

        private int Amount2;

        private int Amount3;

        public static string StaticName
        {
            get
            {
                return "Tint-Splitter";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                // Loads the icon from an embedded resource named ts.png, located through this
                // type's namespace.
                return new Bitmap(typeof(TintSplitterEffectPlugin), "ts.png");
            }
        }

        /// <summary>
        /// Places the effect under the Color menu; the Configurable flag makes the host show the
        /// dialog built below.
        /// </summary>
        public TintSplitterEffectPlugin () : base(TintSplitterEffectPlugin.StaticName, TintSplitterEffectPlugin.StaticIcon, "Color", EffectFlags.Configurable)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> obj = new List<Property>();
            // Shift defaults to the first option. Both hue offsets range over 0 to 360 and start
            // at 0, which leaves hue unchanged.
            obj.Add(StaticListChoiceProperty.CreateForEnum <TintSplitterEffectPlugin.Amount1Options>(TintSplitterEffectPlugin.PropertyNames.Amount1, TintSplitterEffectPlugin.Amount1Options.Amount1Option1, false));
            obj.Add(new Int32Property(TintSplitterEffectPlugin.PropertyNames.Amount2, 0, 0, 360));
            obj.Add(new Int32Property(TintSplitterEffectPlugin.PropertyNames.Amount3, 0, 0, 360));
            return new PropertyCollection(obj);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo controlInfo = PropertyBasedEffect.CreateDefaultConfigUI(props);
            controlInfo.SetPropertyControlValue(TintSplitterEffectPlugin.PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Shift");
            PropertyControlInfo propertyControlInfo = controlInfo.FindControlForPropertyName(TintSplitterEffectPlugin.PropertyNames.Amount1);
            propertyControlInfo.SetValueDisplayName(TintSplitterEffectPlugin.Amount1Options.Amount1Option1, "R --> G");
            propertyControlInfo.SetValueDisplayName(TintSplitterEffectPlugin.Amount1Options.Amount1Option2, "R --> B");
            propertyControlInfo.SetValueDisplayName(TintSplitterEffectPlugin.Amount1Options.Amount1Option3, "G --> R");
            propertyControlInfo.SetValueDisplayName(TintSplitterEffectPlugin.Amount1Options.Amount1Option4, "G --> B");
            propertyControlInfo.SetValueDisplayName(TintSplitterEffectPlugin.Amount1Options.Amount1Option5, "B --> R");
            propertyControlInfo.SetValueDisplayName(TintSplitterEffectPlugin.Amount1Options.Amount1Option6, "B --> G");
            controlInfo.SetPropertyControlValue(TintSplitterEffectPlugin.PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Dominant Hue");
            controlInfo.SetPropertyControlValue(TintSplitterEffectPlugin.PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Secondary Hue");
            return controlInfo;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // The list value is an enum, so it is cast to its ordinal and then to byte, giving 0
            // for the first option through 5 for the last.
            this.Amount1 = (byte)(int)newToken.GetProperty <StaticListChoiceProperty>(TintSplitterEffectPlugin.PropertyNames.Amount1).Value;
            this.Amount2 = newToken.GetProperty <Int32Property>(TintSplitterEffectPlugin.PropertyNames.Amount2).Value;
            this.Amount3 = newToken.GetProperty <Int32Property>(TintSplitterEffectPlugin.PropertyNames.Amount3).Value;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties (PropertyCollection props)
        {
            props[ControlInfoPropertyNames.WindowTitle].Value = "Tint-Splitter v1.0";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        /// <summary>
        /// Renders rois[startIndex] through rois[startIndex + length - 1], each one independently.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0)
            {
                return;
            }
            for (int i = startIndex; i < startIndex + length; i++)
            {
                this.Render(base.DstArgs.Surface, base.SrcArgs.Surface, rois[i]);
            }
        }

        private void Render (Surface dst, Surface src, Rectangle rect)
        {
            // For indices 0 to 5, the matching Shift branch reassigns both of these on every
            // pixel, so nothing carries over from the previous pixel.
            int maxc = 0;
            int minc = 0;
            for (int jj = rect.Top; jj < rect.Bottom; jj++)
            {
                for (int ii = rect.Left; ii < rect.Right; ii++)
                {
                    ColorBgra c = src[ii, jj];
                    // Each branch overwrites one channel of the copy with another source channel.
                    // It records that new value as maxc and the remaining untouched channel as
                    // minc. For example, with Shift index 0 and a source pixel R=10, G=200, B=50,
                    // the copy becomes R=200, G=200, B=50, so maxc is 200 and minc is 50.
                    if (this.Amount1 == 0)
                    {
                        c.R = src[ii, jj].G;
                        maxc = (int)c.R;
                        minc = (int)c.B;
                    }
                    if (this.Amount1 == 1)
                    {
                        c.R = src[ii, jj].B;
                        maxc = (int)c.R;
                        minc = (int)c.G;
                    }
                    if (this.Amount1 == 2)
                    {
                        c.G = src[ii, jj].R;
                        maxc = (int)c.G;
                        minc = (int)c.B;
                    }
                    if (this.Amount1 == 3)
                    {
                        c.G = src[ii, jj].B;
                        maxc = (int)c.G;
                        minc = (int)c.R;
                    }
                    if (this.Amount1 == 4)
                    {
                        c.B = src[ii, jj].R;
                        maxc = (int)c.B;
                        minc = (int)c.G;
                    }
                    if (this.Amount1 == 5)
                    {
                        c.B = src[ii, jj].G;
                        maxc = (int)c.B;
                        minc = (int)c.R;
                    }
                    // The two hue tests below cannot both apply, because maxc and minc do not
                    // change between them. A third channel above the copied value applies the
                    // Dominant Hue offset, one below it applies the Secondary Hue offset, and
                    // equal values leave the pixel as copied. In the example above, minc 50 is
                    // below maxc 200, so only Amount3 is applied.
                    if (minc > maxc)
                    {
                        Color col1 = c.ToColor();
                        HsvColor h0 = HsvColor.FromColor(col1);
                        int hOrig0 = h0.Hue;
                        hOrig0 += this.Amount2;
                        // Only sums above 360 are wrapped. A hue of 300 plus an offset of 100
                        // gives 400, which becomes 40, while a sum of exactly 360 is passed on
                        // unchanged.
                        if (hOrig0 > 360)
                        {
                            hOrig0 %= 360;
                        }
                        h0 = new HsvColor(hOrig0, h0.Saturation, h0.Value);
                        c = ColorBgra.FromColor(h0.ToColor());
                    }
                    if (minc < maxc)
                    {
                        Color col2 = c.ToColor();
                        HsvColor h1 = HsvColor.FromColor(col2);
                        int hOrig1 = h1.Hue;
                        hOrig1 += this.Amount3;
                        if (hOrig1 > 360)
                        {
                            hOrig1 %= 360;
                        }
                        h1 = new HsvColor(hOrig1, h1.Saturation, h1.Value);
                        c = ColorBgra.FromColor(h1.ToColor());
                    }
                    // Written at the same coordinates in the destination; the source surface is
                    // only read.
                    dst[ii, jj] = c;
                }
            }
        }
    }
}
