/*
 * Draws an inner shadow inside the current selection. OnSetRenderInfo builds, once, a mask that is
 * opaque black outside the selection and transparent inside it. It then motion-blurs that mask
 * into a second surface, redoing the blur only when the angle or length changes. For each
 * rectangle, Render Gaussian-blurs the second surface into the destination, then uses the blurred
 * alpha, scaled by strength, as the alpha of the shadow color, which is composited over the source
 * or written alone.
 */
using System.Collections.Generic;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;
using System.Reflection;

namespace SelectionTools
{
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Inner Shadow")]
    public class SelectionInnerShadowEffectPlugin 
        : PropertyBasedEffect
    {
        /// <summary>
        /// PreviousDistance and PreviousAngle start at 0 and -999, outside the 1..100 and -180..180
        /// property ranges, so the first OnSetRenderInfo call always runs the motion blur.
        /// </summary>
        int PreviousDistance = 0;
        public static string StaticName
        {
            get
            {
                return "Inner Shadow Selection";
            }
        }

        public static Image StaticIcon
        {
            get
            {

                return new Bitmap(typeof(SelectionInnerShadowEffectPlugin), "InnerShadow.png");
            }
        }

        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3,
            Amount4,
            Amount5,
            Amount6
        }

        /// <summary>
        /// Filled from the token in OnSetRenderInfo: Amount1 is the motion blur angle, Amount2 its
        /// distance, Amount3 the Gaussian radius, Amount4 scales alpha, Amount5 is the shadow color
        /// and Amount6 chooses compositing over replacing.
        /// </summary>
        double Amount1 = -45;
        int Amount2 = 10;
        int Amount3 = 2;
        double Amount4 = 0.8;
        ColorBgra Amount5 = ColorBgra.FromBgr(0, 0, 0);
        bool Amount6 = true;

        /// <summary>
        /// scratch1 holds the selection mask and scratch2 its motion-blurred copy; both are sized
        /// to the destination and kept between calls.
        /// </summary>
        Surface scratch1 = null;
        
        Surface scratch2 = null;

        double PreviousAngle = -999;

        /// <summary>
        /// Normal blend at full opacity, used to lay the shadow over the source.
        /// </summary>
        BinaryPixelOp normalOp = LayerBlendModeUtil.CreateCompositionOp(LayerBlendMode.Normal, 255);

        /// <summary>
        /// The SingleThreaded flag asks the host to render on one thread, since Render rewrites dst
        /// and reads the shared scratch surfaces.
        /// </summary>
        public SelectionInnerShadowEffectPlugin()
            : base(StaticName, StaticIcon, "Selection", EffectFlags.Configurable | EffectFlags.SingleThreaded)
        {
            
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            props.Add(new DoubleProperty(PropertyNames.Amount1, -45, -180, 180));
            props.Add(new Int32Property(PropertyNames.Amount2, 10, 1, 100));
            props.Add(new Int32Property(PropertyNames.Amount3, 2, 0, 50));
            props.Add(new DoubleProperty(PropertyNames.Amount4, 0.8, 0, 1));
            // The color is stored as an opaque 24-bit int; FromOpaqueInt32 restores it with alpha
            // 255.
            props.Add(new Int32Property(PropertyNames.Amount5, ColorBgra.ToOpaqueInt32(ColorBgra.Black), 0, 0xffffff));
            props.Add(new BooleanProperty(PropertyNames.Amount6, true));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Light Angle");
            configUI.SetPropertyControlType(PropertyNames.Amount1, PropertyControlType.AngleChooser);

            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Shadow Length");

            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Blur Radius");

            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Shadow Strength");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DefaultColors, new ColorBgra[] { ColorBgra.White, ColorBgra.Black });

            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "Shadow Color");
            configUI.SetPropertyControlType(PropertyNames.Amount5, PaintDotNet.IndirectUI.PropertyControlType.ColorWheel);

            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.Description, "Keep original image");

            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {

            Amount1 = ((DoubleProperty)newToken.GetProperty(PropertyNames.Amount1)).Value;
            Amount2 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount2)).Value;
            Amount3 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount3)).Value;
            Amount4 = ((DoubleProperty)newToken.GetProperty(PropertyNames.Amount4)).Value;
            Amount5 = ColorBgra.FromOpaqueInt32(((Int32Property)newToken.GetProperty(PropertyNames.Amount5)).Value);
            Amount6 = ((BooleanProperty)newToken.GetProperty(PropertyNames.Amount6)).Value;

            if (scratch1 == null)
            {
                scratch1 = new Surface(dstArgs.Size);
                // Everything starts opaque black, then the selected pixels are cleared; the shadow
                // comes from this opaque outside being smeared into the selection.
                scratch1.Clear(ColorBgra.Black);

                PdnRegion selection = EnvironmentParameters.GetSelection(srcArgs.Bounds);
                foreach (Rectangle rect in selection.GetRegionScansInt())
                {
                    for (int y = rect.Top; y < rect.Bottom; y++)
                    {
                        for (int x = rect.Left; x < rect.Right; x++)
                        {
                            scratch1[x, y] = ColorBgra.TransparentBlack;
                        }
                    }
                }
            }

            if (scratch2 == null)
            {
                scratch2 = new Surface(dstArgs.Size);
                // A new scratch2 holds no blur yet, so the previous values are reset to force one.
                PreviousDistance = 0;
                PreviousAngle = -999;
            }


            // The motion blur depends only on angle and length, so changes to other settings skip
            // it and reuse scratch2.
            if (PreviousAngle != Amount1 || PreviousDistance != Amount2)
            {
                MotionBlurEffect motionBlur = new MotionBlurEffect();
                PropertyCollection bprops = motionBlur.CreatePropertyCollection();

                PropertyBasedEffectConfigToken bparameters = new PropertyBasedEffectConfigToken(bprops);
                bparameters.SetPropertyValue(MotionBlurEffect.PropertyNames.Angle, Amount1);
                bparameters.SetPropertyValue(MotionBlurEffect.PropertyNames.Centered, false);
                bparameters.SetPropertyValue(MotionBlurEffect.PropertyNames.Distance, Amount2);
                // Reads scratch1 and writes scratch2 over the whole surface in a single call.
                motionBlur.SetRenderInfo(bparameters, new RenderArgs(scratch2), new RenderArgs(scratch1));
                motionBlur.Render(new Rectangle[] { scratch1.Bounds }, 0, 1);

                PreviousAngle = Amount1;
                PreviousDistance = Amount2;
            }

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }
        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Change the effect's window title
            props[ControlInfoPropertyNames.WindowTitle].Value = "ElvoZa's Selection Inner Shadow v3.0";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {

            // An empty range returns at once.
            if (length == 0) return;
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }

        }

        unsafe void Render(Surface dst, Surface src, Rectangle rect)
        {
            // A new Gaussian blur is set up for each rectangle. It reads scratch2 and writes the
            // blurred mask straight into dst for just this rectangle, and the loop below then
            // overwrites dst in place.
            GaussianBlurEffect GaussianBlurEffect = new GaussianBlurEffect();

            PropertyCollection props = GaussianBlurEffect.CreatePropertyCollection();
            PropertyBasedEffectConfigToken gaussianBlurEffectparameters = new PropertyBasedEffectConfigToken(props);
            gaussianBlurEffectparameters.SetPropertyValue(GaussianBlurEffect.PropertyNames.Radius, Amount3);
            GaussianBlurEffect.SetRenderInfo(gaussianBlurEffectparameters, new RenderArgs(dst), new RenderArgs(scratch2));
            GaussianBlurEffect.Render(new Rectangle[] { rect }, 0, 1);

            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                // Cancellation is checked once per row; rows not yet reached keep the blurred mask
                // written above.
                if (IsCancelRequested) return;
                ColorBgra* srcPtr = src.GetPointAddressUnchecked(rect.Left, y);
                ColorBgra* dstPtr = dst.GetPointAddressUnchecked(rect.Left, y);
                for (int x = rect.Left; x < rect.Right; x++)
                {


                    ColorBgra srcPixel = *srcPtr;
                    ColorBgra dstPixel = *dstPtr;

                    // Only the blurred alpha is kept: alpha 200 at strength 0.8 gives 160, which
                    // becomes the alpha of the shadow color.
                    byte newAlpha = (byte)((double)dstPixel.A * Amount4);
                    dstPixel = Amount5;
                    dstPixel.A = newAlpha;

                    // With the keep option, the shadow pixel is laid over the source with normal
                    // blending; otherwise it replaces the source pixel.
                    if (Amount6)
                    {
                        srcPixel = normalOp.Apply(srcPixel, dstPixel);
                    }
                    else
                    {
                        srcPixel = dstPixel;
                    }

                    *dstPtr = srcPixel;
                    ++srcPtr;
                    ++dstPtr;


                }
            }
        }

    }
}
