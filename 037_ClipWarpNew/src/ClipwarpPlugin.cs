/*
 * Builds a Paint.NET effect that redraws the selection using the image copied to the clipboard.
 * Each clipboard pixel is moved by the local brightness slope of the source image, then optionally
 * smoothed and tinted. OnSetRenderInfo does all the work. It copies the settings into fields and
 * loads the clipboard bitmap once on an STA thread. It then renders the selection's bounding box
 * into a private full-size surface. OnRender only copies that finished surface into the
 * destination. When no clipboard bitmap is found, the source is copied through unchanged.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System;
using System.Collections.Generic;
using System.Threading;

namespace ClipWarpNew
{
    /// <summary>
    /// The effect keeps two surfaces across calls: the clipboard copy and the result buffer.
    /// OnDispose frees them.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "ClipWarpNew")]
    public class ClipwarpPlugin : PropertyBasedEffect
    {
        /// <summary>
        /// Name passed to the base constructor and used as the display name.
        /// </summary>
        public static string StaticName
        {
            get { return "ClipWarpNew"; }
        }

        /// <summary>
        /// Menu icon taken from the embedded resources.
        /// </summary>
        public static System.Drawing.Bitmap StaticImage
        {
            get { return ClipWarpNew.Properties.Resources.ClipWarpIcon; }
        }

        /// <summary>
        /// Cached setting read by srcwarpClip. OnSetRenderInfo overwrites all eight of these fields
        /// from the token before each render, so the initial values here only mirror the property
        /// defaults.
        /// </summary>
        private double maxDisplacement = 10;
        private double concavity = -100;
        private double curveTension;
        private double displacementRatio;
        private Shadtype shadtype;
        private double shading;
        private bool edge;
        private double smoothing;

        /// <summary>
        /// Registers the effect under the Tools submenu as configurable. Both surfaces start null
        /// so the first OnSetRenderInfo call loads the clipboard and allocates the buffer.
        /// </summary>
        public ClipwarpPlugin()
            : base(StaticName, StaticImage, "Tools", EffectFlags.Configurable)
        {
            clipSurface = null;
            destSurface = null;
        }

        /// <summary>
        /// Copy of the clipboard bitmap, made the first time a bitmap is found and reused
        /// afterwards. While it stays null, every OnSetRenderInfo call tries the clipboard again
        /// and Render copies the source unchanged.
        /// </summary>
        private Surface clipSurface;
        /// <summary>
        /// Result buffer sized from the destination surface on first use. It holds the whole
        /// rendered output that OnRender copies out.
        /// </summary>
        private Surface destSurface;

        /// <summary>
        /// Frees both cached surfaces only on explicit disposal and nulls them so a second dispose
        /// does nothing.
        /// </summary>
        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                if (this.clipSurface != null)
                {
                    this.clipSurface.Dispose();
                    this.clipSurface = null;
                }
                if (this.destSurface != null)
                {
                    this.destSurface.Dispose();
                    this.destSurface = null;
                }
            }
            base.OnDispose(disposing);
        }

        #region Boilerplate
        /// <summary>
        /// Keys shared by the property collection, the config UI and the token reads in
        /// OnSetRenderInfo. A rename here must be matched in all three.
        /// </summary>
        public enum PropertyNames
        {
            MaxDisplacement,
            Concavity,
            CurveTension,
            DisplacementRatio,
            Shadtype,
            Shading,
            Edge,
            Smoothing
        }

        /// <summary>
        /// Shading modes. The enum order is the order of the dropdown list, and srcwarpClip
        /// switches on these values.
        /// </summary>
        public enum Shadtype
        {
            Overlay,
            Overlaylite,
            Overlaydark,
            AddSub,
            PriSec,
            PSunderlay,
            CopBrass,
            RubyEm,
            SaffGold
        }

        /// <summary>
        /// Declares each setting with its default, minimum and maximum. Concavity and CurveTension
        /// span -100..100 and are divided by 100 later. DisplacementRatio and Shading span -1..1,
        /// and the sign of Shading picks which end of a two-ended shading mode is used.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            props.Add(new DoubleProperty(PropertyNames.MaxDisplacement, 10, 0, 100));
            props.Add(new DoubleProperty(PropertyNames.Concavity, -100, -100, 100));
            props.Add(new DoubleProperty(PropertyNames.CurveTension, 0, -100, 100));
            props.Add(new DoubleProperty(PropertyNames.DisplacementRatio, 0, -1, 1));
            props.Add(StaticListChoiceProperty.CreateForEnum<Shadtype>(PropertyNames.Shadtype, Shadtype.Overlay, false));
            props.Add(new DoubleProperty(PropertyNames.Shading, 0, -1, 1));
            props.Add(new DoubleProperty(PropertyNames.Smoothing, 0, 0, 100));
            props.Add(new BooleanProperty(PropertyNames.Edge, false));

            return new PropertyCollection(props);
        }

        /// <summary>
        /// Replaces the default labels. Several labels are dotted strings whose left and right
        /// words name the effect at each end of the slider.
        /// </summary>
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.MaxDisplacement, ControlInfoPropertyNames.DisplayName, "Max displacement");
            configUI.SetPropertyControlValue(PropertyNames.MaxDisplacement, ControlInfoPropertyNames.SliderSmallChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.MaxDisplacement, ControlInfoPropertyNames.SliderLargeChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.MaxDisplacement, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Concavity, ControlInfoPropertyNames.DisplayName, "Convex.......................flat......................Concave");
            configUI.SetPropertyControlValue(PropertyNames.Concavity, ControlInfoPropertyNames.SliderSmallChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Concavity, ControlInfoPropertyNames.SliderLargeChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Concavity, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.CurveTension, ControlInfoPropertyNames.DisplayName, "Pancake....................................................Pinch");
            configUI.SetPropertyControlValue(PropertyNames.CurveTension, ControlInfoPropertyNames.SliderSmallChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.CurveTension, ControlInfoPropertyNames.SliderLargeChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.CurveTension, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.DisplacementRatio, ControlInfoPropertyNames.DisplayName, "X                    displacement ratio                      Y");
            configUI.SetPropertyControlValue(PropertyNames.DisplacementRatio, ControlInfoPropertyNames.SliderSmallChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.DisplacementRatio, ControlInfoPropertyNames.SliderLargeChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.DisplacementRatio, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Shadtype, ControlInfoPropertyNames.DisplayName, "Shading type");
            // The dropdown control is fetched so each enum value can get a label describing what
            // its negative and positive Shading ends do.
            PropertyControlInfo shadtypeControl = configUI.FindControlForPropertyName(PropertyNames.Shadtype);
            shadtypeControl.SetValueDisplayName(Shadtype.Overlay, "lt.edge.......................Overlay...................dk.edge");
            shadtypeControl.SetValueDisplayName(Shadtype.Overlaylite, "lt.edge..............bright Overlay...................dk.edge");
            shadtypeControl.SetValueDisplayName(Shadtype.Overlaydark, "lt.edge................dark Overlay...................dk.edge");
            shadtypeControl.SetValueDisplayName(Shadtype.AddSub, "dk.middle...........Subtract/Add..................lt.middle");
            shadtypeControl.SetValueDisplayName(Shadtype.PriSec, "Primary.............straight blend...............Secondary");
            shadtypeControl.SetValueDisplayName(Shadtype.PSunderlay, "Primary.............tone 2 colour...............Secondary");
            shadtypeControl.SetValueDisplayName(Shadtype.CopBrass, "Copper..............tone 2 colour......................Brass");
            shadtypeControl.SetValueDisplayName(Shadtype.RubyEm, "Ruby.................tone 2 colour...................Emerald");
            shadtypeControl.SetValueDisplayName(Shadtype.SaffGold, "Sapphire...........tone 2 colour........................Gold");

            configUI.SetPropertyControlValue(PropertyNames.Shading, ControlInfoPropertyNames.DisplayName, "                                Shading                           ");
            configUI.SetPropertyControlValue(PropertyNames.Shading, ControlInfoPropertyNames.SliderSmallChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Shading, ControlInfoPropertyNames.SliderLargeChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Shading, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            // The checkbox gets an empty caption and shows its text through the description
            // instead.
            configUI.SetPropertyControlValue(PropertyNames.Edge, ControlInfoPropertyNames.DisplayName, "");
            configUI.SetPropertyControlValue(PropertyNames.Edge, ControlInfoPropertyNames.Description, "Show object edge");

            configUI.SetPropertyControlValue(PropertyNames.Smoothing, ControlInfoPropertyNames.DisplayName, "Smoothing - can be slow!");
            configUI.SetPropertyControlValue(PropertyNames.Smoothing, ControlInfoPropertyNames.SliderSmallChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Smoothing, ControlInfoPropertyNames.SliderLargeChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Smoothing, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            return configUI;
        }
        #endregion


        /// <summary>
        /// Rendering happens here, once per settings change, rather than in OnRender. The fields
        /// must be filled before Render runs because srcwarpClip reads them directly.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            maxDisplacement = newToken.GetProperty<DoubleProperty>(PropertyNames.MaxDisplacement).Value;
            concavity = newToken.GetProperty<DoubleProperty>(PropertyNames.Concavity).Value;
            curveTension = newToken.GetProperty<DoubleProperty>(PropertyNames.CurveTension).Value;
            displacementRatio = newToken.GetProperty<DoubleProperty>(PropertyNames.DisplacementRatio).Value;
            shadtype = (Shadtype)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Shadtype).Value;
            shading = newToken.GetProperty<DoubleProperty>(PropertyNames.Shading).Value;
            edge = newToken.GetProperty<BooleanProperty>(PropertyNames.Edge).Value;
            smoothing = newToken.GetProperty<DoubleProperty>(PropertyNames.Smoothing).Value;

            // copy clipboard image to clipSurface
            if (this.clipSurface == null)
            {
                // Clipboard access requires an STA thread, so a dedicated STA thread is started
                // and joined. Joining guarantees clipSurface is set before Render below reads it.
                // Any clipboard exception is swallowed, which leaves the bitmap null and the
                // effect in pass-through mode.
                Thread clipThread = new Thread(new ThreadStart(
                    delegate()
                    {
                        System.Drawing.Bitmap bitmap = null;
                        try
                        {
                            System.Windows.Forms.IDataObject dataObject = System.Windows.Forms.Clipboard.GetDataObject();
                            if (dataObject != null)
                            {
                                // GetData yields the bitmap only if the clipboard holds one;
                                // otherwise bitmap stays null.
                                bitmap = (System.Drawing.Bitmap)dataObject.GetData(typeof(System.Drawing.Bitmap));
                            }
                        }
                        catch (Exception)
                        {
                        }

                        if (bitmap != null)
                        {
                            this.clipSurface = Surface.CopyFromBitmap(bitmap);
                        }
                    }
                ));
                clipThread.SetApartmentState(ApartmentState.STA);
                clipThread.Start();
                clipThread.Join();
            }

            // Allocated once at the destination size. Render writes absolute canvas coordinates
            // into it, so it must cover the whole canvas, not just the selection.
            if (this.destSurface == null)
                this.destSurface = new Surface(dstArgs.Surface.Width, dstArgs.Surface.Height);

            // Only the integer bounding box of the selection is rendered. For a non-rectangular
            // selection this computes the whole box, and OnRender copies out only the regions it
            // is given.
            System.Drawing.Rectangle bounds = this.EnvironmentParameters.GetSelection(srcArgs.Surface.Bounds).GetBoundsInt();
            this.Render(this.destSurface, srcArgs.Surface, bounds);

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        /// <summary>
        /// Supplies the text shown by the effect window's help button.
        /// </summary>
        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Add help button to effect UI
            props[ControlInfoPropertyNames.WindowHelpContent].Value =
                "ClipWarpNew           July 2014  Sample Maker/Coder77";

            base.OnCustomizeConfigUIWindowProperties(props);
        }

        // Start ClipWarp

        #region Render
        protected override void OnRender(System.Drawing.Rectangle[] rois, int startIndex, int length)
        {
            // An empty batch is ignored. Otherwise the precomputed buffer is copied over the given
            // rectangles, so no pixel math happens here.
            if (length == 0)
                return;

            this.DstArgs.Surface.CopySurface(this.destSurface, rois);
        }

        /// <summary>
        /// Computes one output pixel at canvas point (x, y). Brightness here means B+G+R, from 0 to
        /// 765. The slope of that brightness over the 3x3 neighbourhood of src gives a
        /// displacement. The clipboard image img is sampled at the displaced point, mirrored back
        /// into 0..W-1 and 0..H-1. W, H and maxsize come from Render's bounds, and rect is not
        /// read. Smoothing and shading then adjust the colour, and the source pixel's alpha is
        /// kept. Fully transparent source pixels are returned untouched.
        /// </summary>
        ColorBgra srcwarpClip(Surface src, Surface img, System.Drawing.Rectangle rect,
                                  int x, int y, int W, int H, double maxsize)
        {

            ColorBgra a = src.GetPointUnchecked(x, y);
            int alpha = a.A;
            if (alpha == 0)
                return a;

            int newB = a.B;
            int newG = a.G;
            int newR = a.R;

            double con3 = 100.0;
            // At integer coordinates this bilinear sample is the pixel itself. Its brightness ms1
            // is the centre value of the neighbourhood.
            ColorBgra ms = src.GetBilinearSampleWrapped(x, y);
            int ms1 = ms.B + ms.G + ms.R;
            int ms2 = ms1;
            // Transparent neighbours take the value ms2 instead of their own colour. Without Edge
            // that is the centre's brightness, so object borders look flat. With Edge it is the
            // inverted brightness, which creates a steep slope along the object's outline.
            if (edge)     // reverse edge fx
                ms2 = 765 - ms1;

            int mD0, mD1, mD2, mD3, mD5, mD6, mD7, mD8;
            ColorBgra mD0Sample = src.GetBilinearSampleWrapped(x - 1, y - 1);
            if (mD0Sample.A == 0)
                mD0 = ms2;
            else
                mD0 = mD0Sample.B + mD0Sample.G + mD0Sample.R;

            ColorBgra mD1Sample = src.GetBilinearSampleWrapped(x, y - 1);
            if (mD1Sample.A == 0)
                mD1 = ms2;
            else
                mD1 = mD1Sample.B + mD1Sample.G + mD1Sample.R;

            ColorBgra mD2Sample = src.GetBilinearSampleWrapped(x + 1, y - 1);
            if (mD2Sample.A == 0)
                mD2 = ms2;
            else
                mD2 = mD2Sample.B + mD2Sample.G + mD2Sample.R;

            ColorBgra mD3Sample = src.GetBilinearSampleWrapped(x - 1, y);
            if (mD3Sample.A == 0)
                mD3 = ms2;
            else
                mD3 = mD3Sample.B + mD3Sample.G + mD3Sample.R;

            ColorBgra mD5Sample = src.GetBilinearSampleWrapped(x + 1, y);
            if (mD5Sample.A == 0)
                mD5 = ms2;
            else
                mD5 = mD5Sample.B + mD5Sample.G + mD5Sample.R;

            ColorBgra mD6Sample = src.GetBilinearSampleWrapped(x - 1, y + 1);
            if (mD6Sample.A == 0)
                mD6 = ms2;
            else
                mD6 = mD6Sample.B + mD6Sample.G + mD6Sample.R;

            ColorBgra mD7Sample = src.GetBilinearSampleWrapped(x, y + 1);
            if (mD7Sample.A == 0)
                mD7 = ms2;
            else
                mD7 = mD7Sample.B + mD7Sample.G + mD7Sample.R;

            ColorBgra mD8Sample = src.GetBilinearSampleWrapped(x + 1, y + 1);
            if (mD8Sample.A == 0)
                mD8 = ms2;
            else
                mD8 = mD8Sample.B + mD8Sample.G + mD8Sample.R;

            // The centre counts with its true brightness ms1, not ms2. Each c value is a
            // neighbour's offset from this mean.
            double mean = (mD0 + mD1 + mD2 + mD3 + ms1 + mD5 + mD6 + mD7 + mD8) / 9.0;
            double c1 = mD5 - mean;
            double c2 = mD2 - mean;
            double c3 = mD1 - mean;
            double c4 = mD0 - mean;

            double c6 = mD3 - mean;
            double c7 = mD6 - mean;
            double c8 = mD7 - mean;
            double c9 = mD8 - mean;

            // Sobel-like slopes: conX is right column minus left column, and conY is top row minus
            // bottom row, with corners at half weight. Each side's weights total 2, so the mean
            // cancels out. Dividing by 1530 keeps each result within -1..1. For example, a left
            // column of 0 and a right column of 765 gives (765 + 382.5 + 382.5) / 1530 = 1.
            double conX = (c1 + 0.5 * (c2 + c9) - c6 - 0.5 * (c4 + c7)) / (255.0 * 6.0);
            double conY = (c3 + 0.5 * (c2 + c4) - c8 - 0.5 * (c7 + c9)) / (255.0 * 6.0);

            // concav is in -1..1 and flips the direction of the warp. ctension is in 0..1, and mss
            // and minms are the mean brightness and its inverse, each in 0..1.
            double concav = concavity / 100.0;
            double ctension = Math.Abs(curveTension) / 100.0;
            double mss = mean / 765.0;
            double minms = 1 - mss;

            double tilt1 = 1.0;
            double tilt2 = 1.0;
            // Positive tension scales the displacement by 1 - t + 4t*mss, so at t = 1 bright areas
            // move up to four times as far and black areas do not move. Negative tension does the
            // same using darkness. Both axes get the same factor.
            if (curveTension > 0)
            {
                tilt1 = 1.0 - ctension + ctension * mss * 4.0;
                tilt2 = 1.0 - ctension + ctension * mss * 4.0;
            }
            if (curveTension < 0)
            {
                tilt1 = 1.0 - ctension + ctension * minms * 4.0;
                tilt2 = 1.0 - ctension + ctension * minms * 4.0;
            }

            // The ratio shifts strength between axes: -1 doubles X and cancels Y, and +1 does the
            // opposite. maxsize scales the shift with the selection size. Example: conX 0.01,
            // MaxDisplacement 10, maxsize 1, ratio 0, concav -1 and tilt 1 give
            // 0.01*10*1*1*100*(-1) = -10 pixels.
            double odisplacement = conX * maxDisplacement * maxsize * (1 - displacementRatio) * con3 * concav * tilt1;
            double pdisplacement = conY * maxDisplacement * maxsize * (1 + displacementRatio) * con3 * concav * tilt2;

            // Y is subtracted because conY measures top minus bottom while canvas y grows
            // downward.
            double fx = x + odisplacement;
            double fy = y - pdisplacement;

            // fold over negatives
            if (fx < 0.0)
                fx = -fx;
            // Coordinates are folded back into 0..W-1 like a mirror. A negative value is reflected
            // first. Then an odd number of whole spans counts back from the far edge, and an even
            // number keeps the remainder. With W-1 = 100: 130 gives 1 span, so 100 - 30 = 70; 230
            // gives 2 spans, so 30.
            int rep_fx;
            if (fx >= W - 1)
            {
                rep_fx = (int)(fx / (W - 1));
                if (rep_fx % 2 >= 1)
                    fx = (W - 1) - fx % (W - 1);       // odd
                else if (rep_fx % 2 < 1)
                    fx = fx % (W - 1);                // even
            }

            if (fy < 0.0)
                fy = -fy;
            // The same mirror fold is applied vertically over 0..H-1.
            int rep_fy;
            if (fy >= H - 1)
            {
                rep_fy = (int)(fy / (H - 1));
                if (rep_fy % 2 >= 1)
                    fy = (H - 1) - fy % (H - 1);
                else if (rep_fy % 2 < 1)
                    fy = fy % (H - 1);
            }

            // The integer part selects the four clipboard pixels around the point, and the
            // fractions dx and dy become the bilinear weights used below.
            int ix = (int)fx;
            int iy = (int)fy;
            double dx = fx - ix;
            double odx = 1.0 - dx;
            double dy = fy - iy;
            double ody = 1.0 - dy;

            // The four corners default to the source pixel and are replaced by wrapped clipboard
            // samples when img is present. Render only calls this method with a non-null clipboard
            // surface.
            ColorBgra tp = a;
            ColorBgra tq = a;
            ColorBgra tr = a;
            ColorBgra ts = a;
            if (img != null)
            {
                tp = img.GetBilinearSampleWrapped(ix, iy);
                tq = img.GetBilinearSampleWrapped(ix + 1, iy);
                tr = img.GetBilinearSampleWrapped(ix, iy + 1);
                ts = img.GetBilinearSampleWrapped(ix + 1, iy + 1);
            }

            int ntB1 = tp.B;
            int ntG1 = tp.G;
            int ntR1 = tp.R;

            int ntB2 = tq.B;
            int ntG2 = tq.G;
            int ntR2 = tq.R;

            int ntB3 = tr.B;
            int ntG3 = tr.G;
            int ntR3 = tr.R;

            int ntB4 = ts.B;
            int ntG4 = ts.G;
            int ntR4 = ts.R;

            // smooth the underlying grid
            if (smoothing > 0.0)
            {
                // Each corner becomes the average of a box extending away from the cell, for
                // example up-left for the top-left corner. Box size grows with the square root of
                // the displacement, so static areas stay sharp. Example: Smoothing 100 and
                // displacement 36 give (1.0 * 6) / 2 = 3, which is 4 samples per row. These
                // samples are clamped, unlike the wrapped ones above, and the cost grows with the
                // box area.
                int ntf = 0, ntk = 0, ntp = 0, ntt = 0, ntag = 0, ntal = 0, ntav = 0, ntaz = 0, ntbd = 0, ntbh = 0, ntbl = 0, ntbp = 0;
                int smooth1 = (int)((smoothing / 100.0) * Math.Sqrt(Math.Abs(odisplacement)) / 2);
                int smooth2 = (int)((smoothing / 100.0) * Math.Sqrt(Math.Abs(pdisplacement)) / 2);

                for (int t = 0; t <= smooth2; t++)
                {
                    for (int s = 0; s <= smooth1; s++)
                    {
                        ColorBgra tp_1 = img.GetBilinearSampleClamped(ix - s, iy - t);
                        ntf = ntf + tp_1.B;
                        ntag = ntag + tp_1.G;
                        ntbd = ntbd + tp_1.R;

                        ColorBgra tq_1 = img.GetBilinearSampleClamped(ix + 1 + s, iy - t);
                        ntk = ntk + tq_1.B;
                        ntal = ntal + tq_1.G;
                        ntbh = ntbh + tq_1.R;

                        ColorBgra tr_1 = img.GetBilinearSampleClamped(ix - s, iy + 1 + t);
                        ntp = ntp + tr_1.B;
                        ntav = ntav + tr_1.G;
                        ntbl = ntbl + tr_1.R;

                        ColorBgra ts_1 = img.GetBilinearSampleClamped(ix + 1 + s, iy + 1 + t);
                        ntt = ntt + ts_1.B;
                        ntaz = ntaz + ts_1.G;
                        ntbp = ntbp + ts_1.R;
                    }
                }
                // ntths is the sample count per corner, (smooth1+1)*(smooth2+1). Each channel sum
                // plus 0.5 is divided by it and truncated.
                double ntths = (smooth1 + 1) * (smooth2 + 1);
                ntB1 = (int)((ntf + 0.5) / ntths);
                ntG1 = (int)((ntag + 0.5)/ ntths);
                ntR1 = (int)((ntbd + 0.5) / ntths);
                ntB2 = (int)((ntk + 0.5) / ntths);
                ntG2 = (int)((ntal + 0.5) / ntths);
                ntR2 = (int)((ntbh + 0.5) / ntths);
                ntB3 = (int)((ntp + 0.5) / ntths);
                ntG3 = (int)((ntav + 0.5) / ntths);
                ntR3 = (int)((ntbl + 0.5) / ntths);
                ntB4 = (int)((ntt + 0.5) / ntths);
                ntG4 = (int)((ntaz + 0.5) / ntths);
                ntR4 = (int)((ntbp + 0.5) / ntths);
            }

            // linearly combine the colours
            newB = (int)((ntB1 * odx + ntB2 * dx) * ody + (ntB3 * odx + ntB4 * dx) * dy);
            // Manual bilinear blend of the four corner colours: each row is blended by dx, then
            // the two rows are blended by dy.
            newG = (int)((ntG1 * odx + ntG2 * dx) * ody + (ntG3 * odx + ntG4 * dx) * dy);
            newR = (int)((ntR1 * odx + ntR2 * dx) * ody + (ntR3 * odx + ntR4 * dx) * dy);
            alpha = a.A;

            // clip in shading
            if (shading != 0)
            {
                // sf, the magnitude of Shading, is the blend weight toward the shaded colour. sb,
                // sg and sr are the warped colour's channel shares of its brightness sc. sh is the
                // source brightness, inverted for negative Shading, so the sign picks light or
                // dark edges.
                double sf = Math.Abs(shading);
                double sc = newB + newG + newR;
                double sb = (newB / sc);
                double sg = (newG / sc);
                double sr = (newR / sc);
                double sh = ms.B + ms.G + ms.R;

                if (shading < 0.0)
                    sh = 765 - sh;
                if (sh > 765.0)
                    sh = 765.0;
                if (sh < 0.0)
                    sh = 0.0;

                double sbb = 0.0;
                double sgg = 0.0;
                double srr = 0.0;

                ColorBgra c1Col = EnvironmentParameters.PrimaryColor;
                ColorBgra c2Col = EnvironmentParameters.SecondaryColor;
                double steal = sc / 765.0;
                switch (shadtype)
                {
                    // The warped colour keeps its hue proportions but takes the source brightness.
                    // Example: (B,G,R) = (60,30,10) has sc = 100; with sh = 300 it becomes
                    // (180,90,30), and sf = 0.5 blends it to (120,60,20).
                    case Shadtype.Overlay:
                        sbb = (sb * sh);
                        sgg = (sg * sh);
                        srr = (sr * sh);

                        newB = (int)((1 - sf) * newB + sf * sbb);
                        newG = (int)((1 - sf) * newG + sf * sgg);
                        newR = (int)((1 - sf) * newR + sf * srr);
                        break;

                    // Same as Overlay, but the source brightness is raised by 255 and clamped to
                    // 765 first, which brightens the result.
                    case Shadtype.Overlaylite:
                        sh = sh + 255.0;
                        if (sh > 765.0)
                            sh = 765.0;
                        if (sh < 0.0)
                            sh = 0.0;

                        sbb = (sb * sh);
                        sgg = (sg * sh);
                        srr = (sr * sh);

                        newB = (int)((1 - sf) * newB + sf * sbb);
                        newG = (int)((1 - sf) * newG + sf * sgg);
                        newR = (int)((1 - sf) * newR + sf * srr);
                        break;

                    // Same as Overlay, but the source brightness is lowered by 255 and clamped at
                    // 0, which darkens the result.
                    case Shadtype.Overlaydark:
                        sh = sh - 255.0;
                        if (sh > 765.0)
                            sh = 765.0;
                        if (sh < 0.0)
                            sh = 0.0;

                        sbb = (sb * sh);
                        sgg = (sg * sh);
                        srr = (sr * sh);

                        newB = (int)((1 - sf) * newB + sf * sbb);
                        newG = (int)((1 - sf) * newG + sf * sgg);
                        newR = (int)((1 - sf) * newR + sf * srr);
                        break;

                    // The blend reduces to newB + sf * source channel, so positive Shading adds
                    // the source colour and negative Shading subtracts it, before the final clamp
                    // to bytes.
                    case Shadtype.AddSub:
                        if (shading > 0.0)
                        {
                            newB = (int)((1 - sf) * newB + sf * (newB + ms.B));
                            newG = (int)((1 - sf) * newG + sf * (newG + ms.G));
                            newR = (int)((1 - sf) * newR + sf * (newR + ms.R));
                        }
                        if (shading < 0.0)
                        {
                            newB = (int)((1 - sf) * newB + sf * (newB - ms.B));
                            newG = (int)((1 - sf) * newG + sf * (newG - ms.G));
                            newR = (int)((1 - sf) * newR + sf * (newR - ms.R));
                        }
                        break;

                    // Blends toward the primary colour for negative Shading or the secondary
                    // colour for positive Shading, without regard to brightness.
                    case Shadtype.PriSec:
                        if (shading < 0.0)
                        {
                            newB = (int)((1 - sf) * newB + sf * c1Col.B);
                            newG = (int)((1 - sf) * newG + sf * c1Col.G);
                            newR = (int)((1 - sf) * newR + sf * c1Col.R);
                        }
                        if (shading > 0.0)
                        {
                            newB = (int)((1 - sf) * newB + sf * c2Col.B);
                            newG = (int)((1 - sf) * newG + sf * c2Col.G);
                            newR = (int)((1 - sf) * newR + sf * c2Col.R);
                        }
                        break;

                    // Like PriSec, but the chosen palette colour is first scaled by steal, the
                    // warped colour's brightness from 0 to 1, so the tint follows the image's
                    // light and dark.
                    case Shadtype.PSunderlay:
                        if (shading < 0.0)
                        {
                            newB = (int)((1 - sf) * newB + sf * (c1Col.B * steal));
                            newG = (int)((1 - sf) * newG + sf * (c1Col.G * steal));
                            newR = (int)((1 - sf) * newR + sf * (c1Col.R * steal));
                        }
                        if (shading > 0.0)
                        {
                            newB = (int)((1 - sf) * newB + sf * (c2Col.B * steal));
                            newG = (int)((1 - sf) * newG + sf * (c2Col.G * steal));
                            newR = (int)((1 - sf) * newR + sf * (c2Col.R * steal));
                        }
                        break;

                    // A square root lifts mid brightness (0.25 becomes 0.5) before it scales one
                    // of two fixed BGR colours, chosen by the sign of Shading.
                    case Shadtype.CopBrass:
                        steal = Math.Sqrt(steal);
                        if (shading < 0.0)
                        {
                            newB = (int)((1 - sf) * newB + sf * (40 * steal));
                            newG = (int)((1 - sf) * newG + sf * (110 * steal));
                            newR = (int)((1 - sf) * newR + sf * (190 * steal));
                        }
                        if (shading > 0.0)
                        {
                            newB = (int)((1 - sf) * newB + sf * (40 * steal));
                            newG = (int)((1 - sf) * newG + sf * (220 * steal));
                            newR = (int)((1 - sf) * newR + sf * (250 * steal));
                        }
                        break;

                    // sin(steal * 1.571) maps 0..1 onto a curve that reaches 1 near 1, and the
                    // 0.05 offset keeps black pixels lightly tinted. The cap keeps steal at or
                    // below 1. The blend weight is cut to 66% of Shading. The sign of Shading
                    // picks one of two fixed BGR colours.
                    case Shadtype.RubyEm:
                        steal = Math.Sin(steal * 1.571) + 0.05;
                        if (steal > 1.0)
                            steal = 1.0;
                        sf = sf * 0.660;
                        if (shading < 0.0)
                        {
                            newB = (int)((1 - sf) * newB + sf * (100 * steal));
                            newG = (int)((1 - sf) * newG + sf * (10 * steal));
                            newR = (int)((1 - sf) * newR + sf * (230 * steal));
                        }
                        if (shading > 0.0)
                        {
                            newB = (int)((1 - sf) * newB + sf * (100 * steal));
                            newG = (int)((1 - sf) * newG + sf * (230 * steal));
                            newR = (int)((1 - sf) * newR + sf * (10 * steal));
                        }
                        break;

                    // Same brightness curve and 66% weight as RubyEm, with a different pair of
                    // fixed BGR colours for negative and positive Shading.
                    case Shadtype.SaffGold:
                        steal = Math.Sin(steal * 1.571) + 0.05;
                        if (steal > 1.0)
                            steal = 1.0;
                        sf = sf * 0.660;
                        if (shading < 0.0)
                        {
                            newB = (int)((1 - sf) * newB + sf * (240 * steal));
                            newG = (int)((1 - sf) * newG + sf * (10 * steal));
                            newR = (int)((1 - sf) * newR + sf * (50 * steal));
                        }
                        if (shading > 0.0)
                        {
                            newB = (int)((1 - sf) * newB + sf * (38 * steal));
                            newG = (int)((1 - sf) * newG + sf * (218 * steal));
                            newR = (int)((1 - sf) * newR + sf * (238 * steal));
                        }
                        break;
                }
            }
            // Blends and additions can leave channels outside 0..255, so each channel is clamped.
            // Alpha always comes from the source pixel.
            return ColorBgra.FromBgra(
                Int32Util.ClampToByte(newB),
                Int32Util.ClampToByte(newG),
                Int32Util.ClampToByte(newR),
                Int32Util.ClampToByte(alpha));
        }
        #endregion

        /// <summary>
        /// Fills dest over rect one row at a time through a raw row pointer. dest must be at least
        /// as large as src for the pointer writes to stay inside it. mx scales displacement to the
        /// selection size, with 800 pixels as 1; a 1600-pixel-wide box gives 2. Without a clipboard
        /// image the source region is copied instead.
        /// </summary>
        unsafe void Render(Surface dest, Surface src, System.Drawing.Rectangle rect)
        {
            int H = rect.Bottom - rect.Top;
            int W = rect.Right - rect.Left;
            double mx = Math.Max(H, W) / 800.0;

            if (this.clipSurface == null)
            {
                dest.CopySurface(src, rect);
                return;
            }
            else
            {
                for (int y = rect.Top; y < rect.Bottom; ++y)
                {
                    ColorBgra* ptr = dest.GetPointAddressUnchecked(rect.Left, y);

                    for (int x = rect.Left; x < rect.Right; ++x)
                    {
                        if (this.clipSurface != null)
                        {
                            *ptr = srcwarpClip(src, this.clipSurface, rect, x, y, W, H, mx);
                        }
                        ptr++;
                    }
                }

            }
        }

        /// <summary>
        /// Reads a bitmap from the clipboard into clipSurface on the calling thread, swallowing any
        /// exception. Clipboard access needs an STA thread, which is why OnSetRenderInfo runs the
        /// same steps on its own STA thread.
        /// </summary>
        private void ProbeClipboard()
        {
            System.Drawing.Bitmap bitmap = null;
            try
            {
                System.Windows.Forms.IDataObject dataObject = System.Windows.Forms.Clipboard.GetDataObject();
                if (dataObject != null)
                {
                    bitmap = (System.Drawing.Bitmap)dataObject.GetData(typeof(System.Drawing.Bitmap));
                }
            }
            catch (Exception)
            {
            }

            if (bitmap != null)
            {
                this.clipSurface = Surface.CopyFromBitmap(bitmap);
            }
        }// end probe clipboard

}
}
