/*
 * Builds a sponge-texture effect for the Artistic menu: OnSetRenderInfo copies three integer
 * sliders into fields, then OnRender walks its slice of rectangles and Render fills each one in
 * two passes. The first pass renders a fixed-seed clouds pattern into the destination through one
 * shared CloudsEffect. The second pass turns each cloud pixel into a hard-edged mask whose alpha
 * comes from the intensity slider, and multiply-blends that mask over the source pixel.
 */
namespace SpongeEffect {
    using PaintDotNet;
    using PaintDotNet.Effects;
    using PaintDotNet.IndirectUI;
    using PaintDotNet.PropertySystem;

    using System;
    using System.Collections.Generic;
    using System.Drawing;

    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Sponge")]
    public class SpongeEffectPlugin : PropertyBasedEffect {
        public static string StaticName {
            get { return "Sponge"; }
        }

        public static Image StaticIcon {
            get { return new Bitmap(typeof(SpongeEffectPlugin), "Sponge.png"); }
        }

        private int Amount1 = 2;
        public enum PropertyNames {
            Amount1,
            Amount2,
            Amount3,

        }

        private int Amount2 = 7;

        private int Amount3 = 5;

        /// <summary>
        /// One CloudsEffect instance is reused for every rectangle, so Render locks it while
        /// configuring and running it.
        /// </summary>
        private CloudsEffect cloudsEffect = new CloudsEffect();

        private PropertyCollection cloudsProps;
        private BinaryPixelOp multiplyOp = new UserBlendOps.MultiplyBlendOp();

        public SpongeEffectPlugin()
              : base(StaticName, StaticIcon, SubmenuNames.Artistic, EffectFlags.Configurable) {
        }
        protected override PropertyCollection OnCreatePropertyCollection() {
            List<Property> collection = new List<Property>();

            collection.Add(
              new Int32Property(
                PropertyNames.Amount1, 2, 0, 10));

            collection.Add(
              new Int32Property(
                PropertyNames.Amount2, 7, 0, 10));

            collection.Add(
              new Int32Property(
                PropertyNames.Amount3, 5, 0, 15));

            return new PropertyCollection(collection);
        }
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props) {
            ControlInfo c = CreateDefaultConfigUI(props);

            c.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Brush Size");
            c.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Roughness");
            c.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Intensity");

            return c;
        }
        protected override void OnSetRenderInfo(
                    PropertyBasedEffectConfigToken newToken,
                     RenderArgs dstArgs,
                     RenderArgs srcArgs) {
            this.Amount1 = newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
            this.Amount2 = newToken.GetProperty<Int32Property>(PropertyNames.Amount2).Value;
            this.Amount3 = newToken.GetProperty<Int32Property>(PropertyNames.Amount3).Value;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props) {
            props[ControlInfoPropertyNames.WindowTitle].Value = this.Name + " v1.0" + "    " + "Sample Author 2015";
            base.OnCustomizeConfigUIWindowProperties(props);
        }
        protected override void OnRender(Rectangle[] rois, int startIndex, int length) {
            // startIndex and length select a slice of rois, so each call draws only its share of
            // the rectangles.
            if (length == 0) return;
            for (int i = startIndex; i < (startIndex + length); ++i) {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }
        private void Render(Surface dst, Surface src, Rectangle rect) {
            // The lock serialises concurrent Render calls, which would otherwise race on the
            // shared clouds property collection and render state.
            lock (this.cloudsEffect) {
                this.cloudsProps = this.cloudsEffect.CreatePropertyCollection();
                PropertyBasedEffectConfigToken parameters = new PropertyBasedEffectConfigToken(this.cloudsProps);

                // Brush size 0–10 maps to clouds scale 22–32 (default 2 gives 24), and roughness
                // 0–10 maps to power 1.0–0.0 (default 7 gives 0.3). The seed is fixed at 255, so
                // the pattern is the same on every render.
                parameters.SetPropertyValue(CloudsEffect.PropertyNames.Scale, this.Amount1 + 22);
                parameters.SetPropertyValue(CloudsEffect.PropertyNames.Power, 1 - (this.Amount2 / 10.0));
                parameters.SetPropertyValue(CloudsEffect.PropertyNames.Seed, 255);
                this.cloudsEffect.SetRenderInfo(parameters, new RenderArgs(dst), new RenderArgs(src));

                this.cloudsEffect.Render(new Rectangle[] { rect }, 0, 1);
            }

            for (int y = rect.Top; y < rect.Bottom; y++) {
                // Cancellation is checked once per row, and rows not yet reached keep the raw
                // cloud pixels.
                if (IsCancelRequested) return;

                for (int x = rect.Left; x < rect.Right; x++) {
                    ColorBgra pixel = dst[x, y];

                    pixel = dst[x, y];

                    int R = pixel.R;
                    int G = pixel.G;
                    int B = pixel.B;
                    int A = pixel.A;

                    // Each channel snaps to 0 or 255 at 128, turning the soft clouds into a
                    // hard-edged pattern.
                    if (R < 128) {
                        R = 0;
                    }
                    else {
                        R = 255;
                    }
                    if (G < 128) {
                        G = 0;
                    }
                    else {
                        G = 255;
                    }
                    if (B < 128) {
                        B = 0;
                    }
                    else {
                        B = 255;
                    }

                    pixel.R = Int32Util.ClampToByte(R);
                    pixel.G = Int32Util.ClampToByte(G);
                    pixel.B = Int32Util.ClampToByte(B);

                    // Alpha is 255 if any channel is 0, and 0 only when all three are 255, so any
                    // dark channel marks a sponge spot.
                    A = 255 - Math.Min(Math.Min(R, G), B);

                    // Intensity offsets it: with the default 5, 255 + 15 - 245 gives 25 and 0 + 15
                    // - 245 clamps to 0; at 15 a spot reaches 55.
                    pixel.A = Int32Util.ClampToByte(A + (Amount3 * 3) - 245);

                    // The mask is multiply-blended over the source pixel, and its alpha sets how
                    // far it darkens that pixel.
                    pixel = this.multiplyOp.Apply(src[x, y], pixel);

                    dst[x, y] = pixel;
                }
            }
        }
    }
}
