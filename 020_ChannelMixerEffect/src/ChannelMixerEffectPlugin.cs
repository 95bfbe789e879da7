/*
 * A Paint.NET adjustment that remixes each pixel's red, green and blue through a 3×3 table of
 * percentage weights, or collapses them to one gray value. OnCreatePropertyCollection declares the
 * ten settings and OnCreateConfigUI labels them. OnSetRenderInfo copies the chosen values into
 * fields, and OnRender walks the requested rectangles, handing each to Render for the per-pixel
 * work. Render reads only those fields, so OnSetRenderInfo must have run before any rendering.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;
using System.Collections.Generic;
using System.Drawing;

namespace ChannelMixerEffect
{
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "ChannelMixer")]
    [EffectCategory(EffectCategory.Adjustment)]
    public class ChannelMixerEffectPlugin
        : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Channel Mixer";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                // Loads the embedded "chmix.png" resource, scoped by this type's namespace; every
                // read of the property builds a new Bitmap.
                return new Bitmap(typeof(ChannelMixerEffectPlugin), "chmix.png");
            }
        }

        /// <summary>
        /// Amount1–Amount9 form the matrix row by row (output R, then G, then B), with columns for
        /// source R, G and B; Amount10 switches to monochrome.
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
        }


        /// <summary>
        /// These defaults match the property defaults: 100 on the diagonal (Amount1, Amount5,
        /// Amount9) and 0 elsewhere is the identity mix, so each channel passes through unchanged.
        /// </summary>
        private int Amount1 = 100;
        private int Amount2 = 0;
        private int Amount3 = 0;
        private int Amount4 = 0;
        private int Amount5 = 100;
        private int Amount6 = 0;
        private int Amount7 = 0;
        private int Amount8 = 0;
        private int Amount9 = 100;
        private bool Amount10 = false;

        /// <summary>
        /// EffectFlags.Configurable makes the host open the dialog built from OnCreateConfigUI
        /// before rendering.
        /// </summary>
        public ChannelMixerEffectPlugin()
            : base(StaticName, StaticIcon, null, EffectFlags.Configurable)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            // Each weight is a percentage between -200 and 200, so the largest per-channel sum
            // Render forms is 200×255×3 = 153000, far inside int range.
            props.Add(new Int32Property(PropertyNames.Amount1, 100, -200, 200));
            props.Add(new Int32Property(PropertyNames.Amount2, 0, -200, 200));
            props.Add(new Int32Property(PropertyNames.Amount3, 0, -200, 200));
            props.Add(new Int32Property(PropertyNames.Amount4, 0, -200, 200));
            props.Add(new Int32Property(PropertyNames.Amount5, 100, -200, 200));
            props.Add(new Int32Property(PropertyNames.Amount6, 0, -200, 200));
            props.Add(new Int32Property(PropertyNames.Amount7, 0, -200, 200));
            props.Add(new Int32Property(PropertyNames.Amount8, 0, -200, 200));
            props.Add(new Int32Property(PropertyNames.Amount9, 100, -200, 200));
            props.Add(new BooleanProperty(PropertyNames.Amount10, false));
            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);
            // The first row's labels also mention Monochrome because Render reuses Amount1–Amount3
            // as the gray weights when Amount10 is set.
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Output(R)-Source(R) Monochrome(R)");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName,"Output(R)-Source(G) Monochrome(G)");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName,"Output(R)-Source(B) Monochrome(B)");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName,"Output(G)-Source(R)");
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName,"Output(G)-Source(G)");
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName,"Output(G)-Source(B)");
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName,"Output(B)-Source(R)");
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName,"Output(B)-Source(G)");
            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName,"Output(B)-Source(B)");
            // The checkbox gets an empty display name and its caption from Description, so
            // "Monochrome" appears beside the box instead of above it.
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.DisplayName,string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.Description, "Monochrome");
            return configUI;
        }
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // Each value is copied from the token into a field here, since Render reads the fields
            // and never the token.
            Amount1 = newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
            Amount2 = newToken.GetProperty<Int32Property>(PropertyNames.Amount2).Value;
            Amount3 = newToken.GetProperty<Int32Property>(PropertyNames.Amount3).Value;
            Amount4 = newToken.GetProperty<Int32Property>(PropertyNames.Amount4).Value;
            Amount5 = newToken.GetProperty<Int32Property>(PropertyNames.Amount5).Value;
            Amount6 = newToken.GetProperty<Int32Property>(PropertyNames.Amount6).Value;
            Amount7 = newToken.GetProperty<Int32Property>(PropertyNames.Amount7).Value;
            Amount8 = newToken.GetProperty<Int32Property>(PropertyNames.Amount8).Value;
            Amount9 = newToken.GetProperty<Int32Property>(PropertyNames.Amount9).Value;
            Amount10 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount10).Value;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // No rectangles to process, so nothing is read or written.
            if (length == 0) return;
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                // Each rectangle is rendered from the source surface into the destination, so
                // output pixels never feed back into the mix.
                Render(base.DstArgs.Surface, base.SrcArgs.Surface, rois[i]);
            }
        }


        private void Render(Surface dst, Surface src, Rectangle rect)
        {
            PdnRegion selection = EnvironmentParameters.GetSelection(src.Bounds);
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    ColorBgra c;
                    // c is a copy of the source pixel; only R, G and B are overwritten below, so
                    // alpha passes through unchanged.
                    c = src[x, y];
                    if (Amount10)
                    {
                        int R1 = (Amount1 * c.R);
                        int G1 = (Amount2 * c.G);
                        int B1 = (Amount3 * c.B);
                        // The weighted sum is divided by 100 to turn percentages into a value;
                        // with Amount1..3 = 30, 59, 11 and pixel (200, 100, 50), the sum is
                        // 6000+5900+550 = 12450, giving 124.
                        int Mono = (R1 + G1 + B1) / 100;
                        // Negative weights can push the sum below 0 and weights over 100 can push
                        // it above 255; both bounds are clamped before the cast to byte, which
                        // would otherwise wrap around.
                        if (Mono < 0)
                        {
                            Mono = 0;
                        }
                        if (Mono > 255)
                        {
                            Mono = 255;
                        }
                        // All three channels get the same value, making the pixel gray.
                        c.R = (byte)Mono;
                        c.G = (byte)Mono;
                        c.B = (byte)Mono;
                    }
                    else
                    {
                        int R1 = (Amount1 * c.R);
                        int G1 = (Amount2 * c.G);
                        int B1 = (Amount3 * c.B);
                        // With the defaults this gives R = 100×R/100, the unchanged red. With
                        // Amount2 = -200 and green 255, the term is -51000 and R clamps to 0.
                        // Integer division truncates toward zero, so -50/100 gives 0.
                        int R = (R1 + G1 + B1) / 100;
                        if (R < 0)
                        {
                            R = 0;
                        }
                        if (R > 255)
                        {
                            R = 255;
                        }
                        // The second row (Amount4–Amount6) mixes the output green from the
                        // original source channels in c, which are not overwritten until all three
                        // outputs are computed.
                        int R2 = (Amount4 * c.R);
                        int G2 = (Amount5 * c.G);
                        int B2 = (Amount6 * c.B);
                        int G = (R2 + G2 + B2) / 100;
                        if (G < 0)
                        {
                            G = 0;
                        }
                        if (G > 255)
                        {
                            G = 255;
                        }
                        // The third row (Amount7–Amount9) gives output blue; as with red and
                        // green, it is clamped to 0–255.
                        int R3 = (Amount7 * c.R);
                        int G3 = (Amount8 * c.G);
                        int B3 = (Amount9 * c.B);
                        int B = (R3 + G3 + B3) / 100;
                        if (B < 0)
                        {
                            B = 0;
                        }
                        if (B > 255)
                        {
                            B = 255;
                        }
                        // The channels are written back only after all three sums are done, so
                        // each sum uses the unmodified source values.
                        c.R = (byte)R;
                        c.G = (byte)G;
                        c.B = (byte)B;
                    }
                    // The pixel is stored at the same coordinates in the destination.
                    dst[x, y] = c;
                }

            }

        }

    }
}
