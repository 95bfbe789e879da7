/*
 * Implements a Paint.NET effect that draws a branching tree of tapering, optionally curved
 * segments inside the selection. OnCreatePropertyCollection and OnCreateConfigUI define the
 * dialog. OnSetRenderInfo copies each setting into fields and renders the whole tree once into the
 * private destSurface, and OnRender only copies the requested rectangles from that surface to the
 * destination. Render grows the tree level by level and draws two filled child shapes for every
 * parent. It keeps each branch tip's point, length and angle in heap-style arrays, so the next
 * level can branch from them. A Random seeded at the start of each render supplies the randomness,
 * so the same settings, reseed value and selection give the same tree within one effect instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using Dryad.Properties;

namespace DryTreeBetaEffect
{
    /// <summary>
    /// Attaches the PluginSupportInfo type as this effect's support information; the host drives
    /// the class through the PropertyBasedEffect overrides below.
    /// </summary>
    [PaintDotNet.PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Dryad")]
    public class DryTreeBetaPlugin
        : PaintDotNet.Effects.PropertyBasedEffect
    {
        /// <summary>
        /// Offscreen surface created at the destination's size on first use. Render draws the full
        /// tree into it and OnRender copies pieces out, so it must be filled before OnRender reads
        /// it.
        /// </summary>
        private PaintDotNet.Surface destSurface;

        /// <summary>
        /// On explicit disposal the offscreen surface is released and nulled, so a later
        /// OnSetRenderInfo would allocate a new one.
        /// </summary>
        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                if (this.destSurface != null)
                {
                    this.destSurface.Dispose();
                    this.destSurface = null;
                }
            }
            base.OnDispose(disposing);
        }

        /// <summary>
        /// Name passed to the base constructor.
        /// </summary>
        public static string StaticName
        {
            get
            {
                return "Dryad";
            }
        }

        /// <summary>
        /// Icon taken from the project resources and passed to the base constructor.
        /// </summary>
        public static Image StaticIcon
        {
            get
            {
                return Dryad.Properties.Resources.Dryad;
            }
        }

        /// <summary>
        /// Keys that tie each property in OnCreatePropertyCollection to its control settings in
        /// OnCreateConfigUI and to the value read back in OnSetRenderInfo.
        /// </summary>
        public enum PropertyNames
        {
            StPosition,
            Iterations,
            TrunkstWidth,
            BranchendWidth,
            Osize,
            LenCratio,
            StDevAngle,
            EndDevAngle,
            AltBranch,
            OutlineW,
            FillCol,
            Curve,
            Randomness,
            ReSeed
        }

        /// <summary>
        /// Fill choices whose underlying values 0 to 9 become a byte in OnSetRenderInfo and serve
        /// as the case labels of the colour switch in Render. Their order therefore sets their
        /// meaning: the first is the secondary colour and the last turns fill off.
        /// </summary>
        public enum Amount10Options
        {
            Amount10Option1,
            Amount10Option2,
            Amount10Option3,
            Amount10Option4,
            Amount10Option5,
            Amount10Option6,
            Amount10Option7,
            Amount10Option8,
            Amount10Option9,
            Amount10Option10
        }

        /// <summary>
        /// Working copies of the settings. The initial values here are replaced from the token in
        /// OnSetRenderInfo before Render reads them.
        /// </summary>
        Pair<double, double> position = Pair.Create(0d, 0d);
        int iterations = 8;
        double trunkStartWidth = 10;
        double overallSize = 20;
        double lengthChangeRatio = -20;
        double endDeviation = 60;
        double altBranch = 10;
        private double branchEndWidth;
        private double startDeviation;
        private double outWidth;
        /// <summary>
        /// Index of the chosen fill option (0 to 9), not a colour. Inside Render a local named
        /// forecol holds the primary colour and hides this field, which is why the switch reads
        /// this.forecol.
        /// </summary>
        private byte forecol;
        private double curve;
        private double randomness;
        /// <summary>
        /// Reseed counter narrowed to a byte; Render shifts it into the seed, so each new value
        /// changes the random sequence.
        /// </summary>
        private byte randomSeed;



        
        /// <summary>
        /// Construct the effect.
        /// </summary>
        public DryTreeBetaPlugin()
            : base(StaticName, StaticIcon, "Iterative lines", EffectFlags.Configurable)

        {instanceSeed = (int)DateTime.Now.Ticks;
        }

        /// <summary>
        /// The random number generator used for the entire effect. In render thread, 1 for every thread.
        /// </summary>
        [ThreadStatic]
        static Random RandomNumber;

        /// <summary>
        /// A random number to disambiguate different instances of the effect.
        /// </summary>
        int instanceSeed;

        /// <summary>
        /// Declares each property with its default, minimum and maximum. These ranges bound the
        /// arithmetic in Render; for example, at most 14 iterations keeps the level arrays at most
        /// 2^16 entries long.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {

            List<Property> props = new List<Property>();

            // Start point in selection-relative units: -1 and 1 map to the selection edges and 0
            // to its centre. The range of -2 to 2 lets the trunk start outside the selection, and
            // the default (0, 1) is the bottom centre.
            props.Add(new DoubleVectorProperty(PropertyNames.StPosition,
                Pair.Create(0.0, 1.0),
                Pair.Create(-2d, -2d), Pair.Create(2d, 2d)));
            // Level count. Render adds one, so the default of 9 gives 10 levels and 2^11 - 2 =
            // 2046 branch shapes.
            props.Add(new Int32Property(
                PropertyNames.Iterations, 9, 1, 14));
            props.Add(new DoubleProperty(
                PropertyNames.TrunkstWidth, 10d, 0.1d, 100d));
            props.Add(new DoubleProperty(
                PropertyNames.BranchendWidth, 1d, 0.1d, 100d));
            props.Add(new DoubleProperty(
                PropertyNames.Osize, 20d, 0d, 100d));
            // Per-level length change in percent. Render turns it into the factor 1 + value/100,
            // so -20 gives 0.8, and -100 gives 0, which collapses every branch to zero length.
            props.Add(new DoubleProperty(
                PropertyNames.LenCratio, -20d, -100d, 100d));
            props.Add(new DoubleProperty(
                PropertyNames.StDevAngle, 0d, 0d, 180d));
            props.Add(new DoubleProperty(
                PropertyNames.EndDevAngle, 60d, 0d, 180d));
            props.Add(new DoubleProperty(
                PropertyNames.AltBranch, 10d, 0d, 100d));
            // The sign picks the outline mode in Render: positive traces branch edges, negative
            // traces centre lines, and zero draws none. The magnitude is the pen width.
            props.Add(new DoubleProperty(
                PropertyNames.OutlineW, 0d, -20d, 20d));
            // Dropdown built from Amount10Options; its labels are set in OnCreateConfigUI.
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount10Options>(
                PropertyNames.FillCol, Amount10Options.Amount10Option1, false));
            // Render multiplies this by 20 to get the sideways pixel offset of each segment's
            // midpoint.
            props.Add(new DoubleProperty(
                PropertyNames.Curve, 0d, -1d, 1d));
            // Percent, scaled to a 0..1 fraction in Render.
            props.Add(new DoubleProperty(
                PropertyNames.Randomness, 0, 0, 100));
            // Counter behind the Reseed button; it is used only to change the random seed.
            props.Add(new Int32Property(
                  PropertyNames.ReSeed, 0, 0, 255));
            return new PropertyCollection(props);
        }

        /// <summary>
        /// Starts from the default controls, then sets labels, slider and spin steps, the position
        /// picker's image, the fill option names and the reseed button.
        /// </summary>
        protected override PaintDotNet.IndirectUI.ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = PropertyBasedEffect.CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.StPosition, ControlInfoPropertyNames.DisplayName, "Start trunk position");
            configUI.SetPropertyControlValue(PropertyNames.StPosition, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.StPosition, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.StPosition, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.StPosition, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.StPosition, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.StPosition, ControlInfoPropertyNames.UpDownIncrementY, 0.01);
            // Puts the source image under the position picker, so the start point can be placed on
            // the picture itself.
            Surface pos = this.EnvironmentParameters.SourceSurface;
            Bitmap image = pos.CreateAliasedBitmap();
            ImageResource image2 = ImageResource.FromImage(image);
            configUI.SetPropertyControlValue(PropertyNames.StPosition, ControlInfoPropertyNames.StaticImageUnderlay, image2);

            configUI.SetPropertyControlValue(PropertyNames.Iterations, ControlInfoPropertyNames.DisplayName, "Iterations");

            configUI.SetPropertyControlValue(PropertyNames.TrunkstWidth, ControlInfoPropertyNames.DisplayName, "Trunk start width");
            configUI.SetPropertyControlValue(PropertyNames.TrunkstWidth, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.TrunkstWidth, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.TrunkstWidth, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.BranchendWidth, ControlInfoPropertyNames.DisplayName, "Branch end width");
            configUI.SetPropertyControlValue(PropertyNames.BranchendWidth, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.BranchendWidth, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.BranchendWidth, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Osize, ControlInfoPropertyNames.DisplayName, "Overall size (approximate)");
            configUI.SetPropertyControlValue(PropertyNames.Osize, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Osize, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Osize, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.LenCratio, ControlInfoPropertyNames.DisplayName, "Length change ratio %");
            configUI.SetPropertyControlValue(PropertyNames.LenCratio, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.LenCratio, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.LenCratio, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.StDevAngle, ControlInfoPropertyNames.DisplayName, "Start deviation angle");
            configUI.SetPropertyControlValue(PropertyNames.StDevAngle, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.StDevAngle, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.StDevAngle, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.EndDevAngle, ControlInfoPropertyNames.DisplayName, "End deviation angle");
            configUI.SetPropertyControlValue(PropertyNames.EndDevAngle, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.EndDevAngle, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.EndDevAngle, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.AltBranch, ControlInfoPropertyNames.DisplayName, "Alternate branching");
            configUI.SetPropertyControlValue(PropertyNames.AltBranch, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.AltBranch, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.AltBranch, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.OutlineW, ControlInfoPropertyNames.DisplayName, "Outline width (Primary color)");
            configUI.SetPropertyControlValue(PropertyNames.FillCol, ControlInfoPropertyNames.DisplayName, "Fill Colours (outline is from Primary color)");

            // Gives each fill enum value the label the dropdown shows. The label order must match
            // the switch cases in Render.
            PropertyControlInfo FillColour = configUI.FindControlForPropertyName(PropertyNames.FillCol);
            FillColour.SetValueDisplayName(Amount10Options.Amount10Option1, "Secondary");
            FillColour.SetValueDisplayName(Amount10Options.Amount10Option2, "YRMBCG Rainbow");
            FillColour.SetValueDisplayName(Amount10Options.Amount10Option3, "MBCGYR Rainbow");
            FillColour.SetValueDisplayName(Amount10Options.Amount10Option4, "CGYRMB Rainbow");
            FillColour.SetValueDisplayName(Amount10Options.Amount10Option5, "Primary");
            FillColour.SetValueDisplayName(Amount10Options.Amount10Option6, "Primary to Secondary");
            FillColour.SetValueDisplayName(Amount10Options.Amount10Option7, "Secondary to Primary");
            FillColour.SetValueDisplayName(Amount10Options.Amount10Option8, "Colours from source image");
            FillColour.SetValueDisplayName(Amount10Options.Amount10Option9, "Colours from inverted source image");
            FillColour.SetValueDisplayName(Amount10Options.Amount10Option10, "None");

            configUI.SetPropertyControlValue(PropertyNames.Curve, ControlInfoPropertyNames.DisplayName, "Curve");
            configUI.SetPropertyControlValue(PropertyNames.Curve, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Curve, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Curve, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Randomness, ControlInfoPropertyNames.DisplayName, "Randomness");
            configUI.SetPropertyControlValue(PropertyNames.Randomness, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Randomness, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Randomness, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            // An empty label plus the increment-button control type shows this property only as a
            // button; each press raises the integer value by one.
            configUI.SetPropertyControlValue(PropertyNames.ReSeed, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlType(PropertyNames.ReSeed, PropertyControlType.IncrementButton);
            configUI.SetPropertyControlValue(PropertyNames.ReSeed, ControlInfoPropertyNames.ButtonText, "Reseed");

            return configUI;
        }

        /// <summary>
        /// Runs whenever the settings change. It copies token values into fields, then draws the
        /// whole tree into destSurface so that OnRender only has to copy. Render reads the fields
        /// set here, so every assignment must come before the Render call.
        /// </summary>
        protected override void OnSetRenderInfo(PaintDotNet.Effects.PropertyBasedEffectConfigToken newToken, PaintDotNet.RenderArgs dstArgs, PaintDotNet.RenderArgs srcArgs)
        {
            this.position = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.StPosition).Value;
            this.iterations = newToken.GetProperty<Int32Property>(PropertyNames.Iterations).Value;
            this.trunkStartWidth = newToken.GetProperty<DoubleProperty>(PropertyNames.TrunkstWidth).Value;
            this.branchEndWidth = newToken.GetProperty<DoubleProperty>(PropertyNames.BranchendWidth).Value;
            this.overallSize = newToken.GetProperty<DoubleProperty>(PropertyNames.Osize).Value;
            this.lengthChangeRatio = newToken.GetProperty<DoubleProperty>(PropertyNames.LenCratio).Value;
            this.startDeviation = newToken.GetProperty<DoubleProperty>(PropertyNames.StDevAngle).Value;
            this.endDeviation = newToken.GetProperty<DoubleProperty>(PropertyNames.EndDevAngle).Value;
            this.altBranch = newToken.GetProperty<DoubleProperty>(PropertyNames.AltBranch).Value;
            this.outWidth = newToken.GetProperty<DoubleProperty>(PropertyNames.OutlineW).Value;
            // The choice value is the enum member, unboxed to int and narrowed to the byte index 0
            // to 9.
            this.forecol = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.FillCol).Value;
            this.curve = newToken.GetProperty<DoubleProperty>(PropertyNames.Curve).Value;
            this.randomness = newToken.GetProperty<DoubleProperty>(PropertyNames.Randomness).Value;
            // The 0..255 range of the reseed counter fits a byte without loss.
            this.randomSeed = (byte)newToken.GetProperty<Int32Property>(PropertyNames.ReSeed).Value;

            // Allocated once at the destination's size and reused by later renders; Render clears
            // only the selection bounds inside it.
            if (this.destSurface == null)
            {
                this.destSurface = new Surface(dstArgs.Surface.Width, dstArgs.Surface.Height);
            }
            // Bounding rectangle of the selection. It serves as both the clip and the cleared
            // area, and its origin also feeds the random seed.
            Rectangle selection = this.EnvironmentParameters.GetSelection(srcArgs.Surface.Bounds).GetBoundsInt();
            this.Render(this.destSurface, srcArgs.Surface, selection);
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        /// <summary>
        /// Sets the dialog's title bar text.
        /// </summary>
        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            props[ControlInfoPropertyNames.WindowTitle].Value = "Dryad                              Pat Example   June 2014";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        /// <summary>
        /// Copies the host's requested rectangles from the prepared destSurface to the destination;
        /// no drawing happens here. An empty batch returns at once.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0)
            {
                return;
            }

            DstArgs.Surface.CopySurface(destSurface, rois, startIndex, length);
        }

        /// <summary>
        /// Draws the tree into dest within rect. It derives sizes from the selection, then walks
        /// levels 1..NumIterations. On each level every stored tip becomes the parent of two
        /// children; each child is drawn as a filled shape, and its tip, length and angle are
        /// stored for the next level.
        /// </summary>
        private void Render(Surface dest, Surface src, Rectangle rect)
        {
            // Created afresh for each render, so its seed mixes the instance seed, the current reseed
            // value and the rect origin of this render.
            // Distinguish 2 different instances in same DateTime.Ticks, 8 different rects with first int.
            RandomNumber = new Random(instanceSeed ^ (randomSeed << 16) ^ (rect.X << 8) ^ rect.Y);

            // Recomputed from the source bounds. It gives the same rectangle OnSetRenderInfo
            // passes in, and it sets both the scale and the start point.
            Rectangle selection = this.EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();

            // This local forecol is the primary colour and hides the fill-option field of the same
            // name; use this.forecol to reach the option.
            PaintDotNet.ColorBgra forecol = this.EnvironmentParameters.PrimaryColor;
            PaintDotNet.ColorBgra backcol = this.EnvironmentParameters.SecondaryColor;

            int top = selection.Top;
            int bottom = selection.Bottom;
            int left = selection.Left;
            int right = selection.Right;
            int selectionheight = bottom - top;
            int selectionwidth = right - left;
            // Half the shorter selection side, in integer pixels; an 800x600 selection gives 300.
            int shortsideelength = Math.Min(selectionheight, selectionwidth) / 2;
            // Integer division happens before the conversion to double, so a width of 801 gives
            // 400, not 400.5.
            double hradius = selectionwidth / 2;
            double vradius = selectionheight / 2;
            double pi = Math.PI;
            double halfpi = pi / 2.0;
            double startingpositionx = position.First;
            double startingpositiony = position.Second;
            // One more level than the setting, so 9 iterations give 10 levels.
            int NumIterations = iterations + 1;
            // Halved because each width is used as an offset on either side of the centre line.
            float startwidth = (float)(trunkStartWidth / 2.0);
            float endwidth = (float)(branchEndWidth / 2.0);
            double length = 0;
            // Target length of one root-to-tip path. For the 800x600 example this is 20 * (300 /
            // 10) = 600 pixels, where 300 / 10 is integer division.
            double size = overallSize * (shortsideelength / 10);
            double slratio = 1 + (lengthChangeRatio / 100);
            // Degrees to radians.
            double startdeviation = (startDeviation / 180) * pi;
            double enddeviation = (endDeviation / 180) * pi;
            // Alternate branching as a fraction. bdevpercentage is the remaining share, which both
            // children receive; 10% gives 0.1 and 0.9.
            double altbranchoffset = altBranch / 100;
            double bdevpercentage = 1 - altbranchoffset;
            // Pen width is the magnitude; the sign is read again from outWidth when choosing what
            // to stroke.
            float outwidth = Math.Abs((float)outWidth);
            // Stays true unless the None fill option is chosen.
            bool filled = true;
            float curveslant = (float)curve;
            double randfactor = (randomness / 100);
            double currsize = 1;
            double sumlengths = 0;
            // Sum of slratio^t for t = 1..NumIterations, the relative length of one root-to-tip
            // path; with a ratio of 0.8 and 10 levels it is about 3.57.
            for (int t = 0; t < NumIterations; t++)
            {
                currsize = currsize * slratio;
                sumlengths = sumlengths + currsize;
            }
            // Base length, chosen so that a path of shrinking branches adds up to about size: 600
            // / 3.57 ≈ 168. A zero ratio makes the sum 0, and the guard then sets length to 0
            // instead of producing an infinite value.
            length = sumlengths > 0 ? size / sumlengths : 0;

            // Trunk angle in radians; 1.5π points up because image Y grows downward. Start
            // deviation combined with alternate branching tilts it: 90° and 10% give 1.5π - 0.1 *
            // (π/2) * 0.5 ≈ 1.5π - 0.079, leaning slightly left.
            double startingoffset = 1.5 * pi - altbranchoffset * startdeviation * 0.5;

            PaintDotNet.ColorBgra TransparentColour = PaintDotNet.ColorBgra.Transparent;
            // Only the selection bounds are cleared, so the tree is drawn on transparency there.
            dest.Clear(rect, TransparentColour);

            // Maps the position to pixels, with -1..1 spanning the selection. For an 800x600
            // selection at the origin and the default (0, 1): x = 0 + 1 * 400 = 400 and y = 0 + 2
            // * 300 = 600, the bottom centre.
            float circlecenterx = (float)(left + (startingpositionx + 1) * hradius);
            float circlecentery = (float)(top + (startingpositiony + 1) * vradius);

            PointF firstpoint = new PointF(circlecenterx, circlecentery);
            RenderArgs ra = new RenderArgs(dest);
            Graphics g = ra.Graphics;
            // Clips all drawing to the selection bounds.
            g.SetClip(rect);
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            // Outline pen in the primary colour.
            Pen penOut = new Pen(System.Drawing.Color.FromArgb(forecol.A, forecol.R, forecol.G, forecol.B), outwidth);
            // Pen in the fill colour, 5 pixels wide, used to stroke each branch base. The switch
            // resets its colour and the brush on every level.
            Pen penIn = new Pen(backcol);
            penIn.Width = 5;
            SolidBrush backBrush = new SolidBrush(backcol);

            // Slot count for the heap-style level arrays. Level i reads slots 2^(i-1) to 2^i - 1
            // and writes slots 2^i to 2^(i+1) - 1, so the last level needs 2^(NumIterations+1)
            // entries.
            int Perbranch = (int)Math.Pow(2, NumIterations + 1);
            // Every slot starts at the trunk base, start angle and base length; only slot 1, the
            // trunk's parent, is read before being written.
            PointF[] thepointx = new PointF[Perbranch];
            for (int i = 0; i < Perbranch; i++)
            {
                thepointx[i] = firstpoint;
            }
            double[] theanglex = new double[Perbranch];
            for (int i = 0; i < Perbranch; i++)
            {
                theanglex[i] = startingoffset;
            }
            double[] thelengthx = new double[Perbranch];
            for (int i = 0; i < Perbranch; i++)
            {
                thelengthx[i] = length;
            }

            // State of the branch being processed. After each level currpoint still holds the last
            // parent's point, which the source-colour fill options sample.
            PointF currpoint = firstpoint;
            double currlength = length;
            double currangle = startingoffset;
            int alternatebranching = 1;
            int alternatebranching2 = 0;

            // Three-point sets for cardinal curves: 1 and 2 hold the edges of the first child, 3
            // and 4 those of the second, and 5 and 6 the two centre lines. Each branch overwrites
            // them.
            PointF[] curvepoints1 = new PointF[3];
            PointF[] curvepoints3 = new PointF[3];
            PointF[] curvepoints2 = new PointF[3];
            PointF[] curvepoints4 = new PointF[3];
            PointF[] curvepoints5 = new PointF[3];
            PointF[] curvepoints6 = new PointF[3];
            GraphicsPath gp1 = new GraphicsPath();
            GraphicsPath gp2 = new GraphicsPath();

            // One pass per level from 1 to NumIterations; later levels are drawn over earlier
            // ones.
            for (int i = 1; i < NumIterations + 1; i++)
            {
                // Level fraction used to blend width, deviation and colour, pinned to 0 on the
                // first level and 1 on the last. With 10 levels, level 5 gives 0.5.
                double i1 = (double)i / (double)NumIterations;
                if (i == 1)
                {
                    i1 = 0;
                }
                if (i >= NumIterations)
                {
                    i1 = 1;
                }
                // Width at the branch base, blended from start width to end width. With trunk 10
                // and end 1 (halves 5 and 0.5), level 1 gives 5.
                double i2 = 1 - i1;
                float width = (float)(i2 * startwidth + i1 * endwidth);
                // Width at the tip uses the next level's fraction, so level 1 of 10 gives 0.8 * 5
                // + 0.2 * 0.5 = 4.1. The last two levels use the end width, so the final tips
                // match it.
                double j1 = (double)(i + 1) / (double)NumIterations;
                double j2 = 1 - j1;
                float width2 = (float)(j2 * startwidth + j1 * endwidth);
                if (i >= NumIterations - 1)
                {
                    width2 = endwidth;
                }
                // Split angle, blended from start to end deviation. With 0° and 60° over 10
                // levels, level 1 splits by 0, level 5 by 30° and level 10 by 60°, all in radians.
                double currdeviation = i2 * startdeviation + i1 * enddeviation;
                // Number of parents on this level, 2^(i-1); level 1 has only the trunk's parent.
                int skip = (int)Math.Pow(2.0, (double)(i - 1));

                // Three sine waves about 120° apart, taken over the level fraction, form a rainbow
                // that cycles once from the first level to the last, each channel within about
                // 1..255. At fraction 0.25, red is 127 + 128 = 255.
                int red = (int)(Math.Sin(i1 * pi * 2) * 127 + 128);
                int green = (int)(Math.Sin((i1 * pi * 2) + (pi * 0.666)) * 127 + 128);
                int blue = (int)(Math.Sin((i1 * pi * 2) + (pi * 1.333)) * 127 + 128);
                int alpha = 255;

                // Picks the fill brush and the base-line pen colour for the whole level from the
                // option index; cases 1 to 3 rotate the same rainbow values across the channels.
                switch (this.forecol)
                {
                    case 0:
                        backBrush = new SolidBrush(backcol);
                        penIn.Color = Color.FromArgb(backcol.A, backcol.R, backcol.G, backcol.B);
                        break;
                    case 1:
                        backBrush = new SolidBrush(Color.FromArgb(255, red, green, blue));
                        penIn.Color = Color.FromArgb(255, red, green, blue);
                        break;
                    case 2:
                        backBrush = new SolidBrush(Color.FromArgb(255, green, blue, red));
                        penIn.Color = Color.FromArgb(255, green, blue, red);
                        break;
                    case 3:
                        backBrush = new SolidBrush(Color.FromArgb(255, blue, red, green));
                        penIn.Color = Color.FromArgb(255, blue, red, green);
                        break;
                    // Primary colour, via the local forecol.
                    case 4:
                        backBrush = new SolidBrush(forecol);
                        penIn.Color = Color.FromArgb(forecol.A, forecol.R, forecol.G, forecol.B);
                        break;
                    // Blends from primary to secondary by level fraction; the clamps keep each
                    // channel within 0..255 for Color.FromArgb.
                    case 5:
                        red = (int)((i2 * forecol.R) + (i1 * backcol.R));
                        if (red < 0)
                        {
                            red = 0;
                        }
                        if (red > 255)
                        {
                            red = 255;
                        }
                        green = (int)((i2 * forecol.G) + (i1 * backcol.G));
                        if (green < 0)
                        {
                            green = 0;
                        }
                        if (green > 255)
                        {
                            green = 255;
                        }
                        blue = (int)((i2 * forecol.B) + (i1 * backcol.B));
                        if (blue < 0)
                        {
                            blue = 0;
                        }
                        if (blue > 255)
                        {
                            blue = 255;
                        }
                        alpha = (int)((i2 * forecol.A) + (i1 * backcol.A));
                        if (alpha < 0)
                        {
                            alpha = 0;
                        }
                        if (alpha > 255)
                        {
                            alpha = 255;
                        }
                        backBrush = new SolidBrush(Color.FromArgb(alpha, red, green, blue));
                        penIn.Color = Color.FromArgb(alpha, red, green, blue);
                        break;
                    // Reverse blend: secondary on the first level to primary on the last.
                    case 6:
                        red = (int)((i1 * forecol.R) + (i2 * backcol.R));
                        if (red < 0)
                        {
                            red = 0;
                        }
                        if (red > 255)
                        {
                            red = 255;
                        }
                        green = (int)((i1 * forecol.G) + (i2 * backcol.G));
                        if (green < 0)
                        {
                            green = 0;
                        }
                        if (green > 255)
                        {
                            green = 255;
                        }
                        blue = (int)((i1 * forecol.B) + (i2 * backcol.B));
                        if (blue < 0)
                        {
                            blue = 0;
                        }
                        if (blue > 255)
                        {
                            blue = 255;
                        }
                        alpha = (int)((i1 * forecol.A) + (i2 * backcol.A));
                        if (alpha < 0)
                        {
                            alpha = 0;
                        }
                        if (alpha > 255)
                        {
                            alpha = 255;
                        }
                        backBrush = new SolidBrush(Color.FromArgb(alpha, red, green, blue));
                        penIn.Color = Color.FromArgb(alpha, red, green, blue);
                        break;
                    // Samples the source at currpoint, which at this point is still the parent of
                    // the last branch drawn on the previous level (the trunk base on level 1). One
                    // sample therefore colours the whole level, and the wrapped sampler handles
                    // points outside the surface by wrapping their coordinates.
                    case 7:
                        PaintDotNet.ColorBgra imagecolor = src.GetBilinearSampleWrapped(currpoint.X, currpoint.Y);
                        backBrush = new SolidBrush(Color.FromArgb(imagecolor.A, imagecolor.R, imagecolor.G, imagecolor.B));
                        penIn.Color = Color.FromArgb(imagecolor.A, imagecolor.R, imagecolor.G, imagecolor.B);
                        break;
                    // Same sample, inverted per channel, with alpha forced to 255.
                    case 8:
                        PaintDotNet.ColorBgra invimagecolor = src.GetBilinearSampleWrapped(currpoint.X, currpoint.Y);
                        backBrush = new SolidBrush(Color.FromArgb(255, 255 - invimagecolor.R, 255 - invimagecolor.G, 255 - invimagecolor.B));
                        penIn.Color = Color.FromArgb(255, 255 - invimagecolor.R, 255 - invimagecolor.G, 255 - invimagecolor.B);
                        break;
                    // Fill off: skips the shape fills and base lines for the rest of the render,
                    // while outlines still follow the outline setting.
                    case 9:
                        filled = false;
                        break;
                }

                // Visits each parent slot of this level in order. This order fixes the sequence of
                // random draws, and so the tree produced for a given seed.
                for (int ib = 0; ib < skip; ib++)
                {
                    currpoint = thepointx[skip + ib];
                    currlength = thelengthx[skip + ib];
                    // A negative stored length is treated as zero.
                    if (currlength < 0)
                    {
                        currlength = 0;
                    }
                    currangle = theanglex[skip + ib];
                    // Perpendicular to the parent's direction; it offsets the base edge points and
                    // sets the direction of the curve bulge.
                    double currangle2 = currangle + halfpi;
                    // Start of the next level's slot range. Children of slot skip + ib go to
                    // perskip + ib and perskip + skip + ib, so on level 2 slot 2 feeds slots 4 and
                    // 6 and slot 3 feeds slots 5 and 7.
                    int perskip = (int)Math.Pow(2.0, i);
                    // Chooses which child has its turn shrunk by the alternate-branching share,
                    // flipping with the parity of both level and parent index. With 10% and
                    // deviation d, odd levels split to +0.9d/-0.8d or +0.8d/-0.9d, and even levels
                    // to +0.9d/-d or +d/-0.9d.
                    if (i % 2 > 0)
                    {
                        if (ib % 2 > 0)
                        {
                            alternatebranching = -1;
                            alternatebranching2 = 0;
                        }
                        else
                        {
                            alternatebranching = 0;
                            alternatebranching2 = 1;
                        }
                    }
                    else if (i % 2 <= 0)
                    {
                        if (ib % 2 > 0)
                        {
                            alternatebranching = 1;
                            alternatebranching2 = 0;
                        }
                        else
                        {
                            alternatebranching = 0;
                            alternatebranching2 = -1;
                        }
                    }

                    // Each child length is the parent's times slratio, scaled by 1 plus a draw in
                    // [-0.5, 0.5) times the randomness fraction, so at 100% it ranges from half to
                    // about one and a half times. Each parent makes four draws, in this order.
                    double rand1 = (double)(RandomNumber.Next(-500, 500)) / 1000;
                    double length1 = currlength * slratio;
                    length1 *= 1 + (rand1 * randfactor);
                    double rand2 = (double)(RandomNumber.Next(-500, 500)) / 1000;
                    double length2 = currlength * slratio;
                    length2 *= 1 + (rand2 * randfactor);

                    // Angle factors in [-0.25, 0.25), applied to the child angles below.
                    double rand31 = (double)(RandomNumber.Next(-250, 250)) / 1000;
                    double rand32 = (double)(RandomNumber.Next(-250, 250)) / 1000;

                    // Base edge points on either side of the parent's centre point, each width
                    // away from it.
                    PointF p1 = new PointF(currpoint.X + (float)(Math.Cos(currangle2) * width),
                                       currpoint.Y + (float)(Math.Sin(currangle2) * width));
                    PointF p2 = new PointF(currpoint.X + (float)(Math.Cos(currangle2 + pi) * width),
                                       currpoint.Y + (float)(Math.Sin(currangle2 + pi) * width));
                    // On the first level p2 takes p1's vertical offset rather than the opposite
                    // one. With an upright trunk the perpendicular has no vertical part, so both
                    // forms give the same point.
                    if (i == 1)
                    {
                        p2 = new PointF(currpoint.X + (float)(Math.Cos(currangle2 + pi) * width),
                                                           currpoint.Y - (float)(Math.Sin(currangle2 + pi) * width));
                    }

                    // First child's direction: the parent angle turned positive by the
                    // non-alternating share, plus any alternating share.
                    double angle1 = currangle + (currdeviation * alternatebranching * altbranchoffset) + (currdeviation * bdevpercentage);
                    // Randomness scales the whole absolute angle, not just the deviation, so the
                    // turn grows with the angle's size: 4.71 rad with a draw of 0.1 at 100%
                    // becomes about 5.18 rad.
                    angle1 *= 1 + (rand31 * randfactor);
                    float lengthx1 = (float)(Math.Cos(angle1) * length1);
                    float lengthy1 = (float)(Math.Sin(angle1) * length1);

                    float point1x = currpoint.X + lengthx1;
                    float point1y = currpoint.Y + lengthy1;
                    // Tip of the first child, which becomes a parent on the next level.
                    PointF ycentre = new PointF(point1x, point1y);
                    // Tip edge points at width2 on either side. Sin(angle3 - pi) equals
                    // -Sin(angle3), so p4 mirrors p3 through the tip.
                    double angle3 = angle1 + halfpi;
                    PointF p3 = new PointF(ycentre.X + (float)(Math.Cos(angle3) * width2),
                                       ycentre.Y + (float)(Math.Sin(angle3) * width2));
                    PointF p4 = new PointF(ycentre.X - (float)(Math.Cos(angle3) * width2),
                                       ycentre.Y + (float)(Math.Sin(angle3 - pi) * width2));

                    // Stores the first child's tip, length and angle for the next level.
                    thepointx[perskip + ib] = ycentre;
                    thelengthx[perskip + ib] = length1;
                    theanglex[perskip + ib] = angle1;

                    // Second child's direction, turned negative by the non-alternating share.
                    double angle2 = currangle + (currdeviation * alternatebranching2 * altbranchoffset) - (currdeviation * bdevpercentage);
                    angle2 *= 1 + (rand32 * randfactor);
                    float lengthx2 = (float)(Math.Cos(angle2) * length2);
                    float lengthy2 = (float)(Math.Sin(angle2) * length2);

                    float point2x = currpoint.X + lengthx2;
                    float point2y = currpoint.Y + lengthy2;
                    PointF xcentre = new PointF(point2x, point2y);
                    double angle4 = angle2 + halfpi;
                    PointF p5 = new PointF(xcentre.X + (float)(Math.Cos(angle4) * width2),
                                       xcentre.Y + (float)(Math.Sin(angle4) * width2));
                    PointF p6 = new PointF(xcentre.X - (float)(Math.Cos(angle4) * width2),
                                       xcentre.Y + (float)(Math.Sin(angle4 - pi) * width2));

                    // The second child's slot lies skip entries after the first child's.
                    thepointx[perskip + skip + ib] = xcentre;
                    thelengthx[perskip + skip + ib] = length2;
                    theanglex[perskip + skip + ib] = angle2;

                    // Sideways bulge of up to 20 pixels along the parent's perpendicular; the
                    // first child bends with it and the second against it.
                    float curveslantx = (float)(Math.Cos(currangle2) * 20 * curveslant);
                    float curveslanty = (float)(Math.Sin(currangle2) * 20 * curveslant);

                    // Each edge curve passes through the midpoint of its base and tip points,
                    // shifted by the bulge; with a curve of 0 the three points are collinear and
                    // the edge is straight.
                    float x1 = (p1.X + p3.X) / 2 + curveslantx;
                    float y1 = (p1.Y + p3.Y) / 2 + curveslanty;
                    PointF p13 = new PointF(x1, y1);
                    curvepoints1[0] = p1;
                    curvepoints1[1] = p13;
                    curvepoints1[2] = p3;

                    float x2 = (p2.X + p4.X) / 2 + curveslantx;
                    float y2 = (p2.Y + p4.Y) / 2 + curveslanty;
                    PointF p24 = new PointF(x2, y2);
                    // Listed from tip to base, so the closed path in gp1 runs p1 to p3, p3 to p4,
                    // p4 to p2 and back to p1.
                    curvepoints2[0] = p4;
                    curvepoints2[1] = p24;
                    curvepoints2[2] = p2;

                    float x3 = (p1.X + p5.X) / 2 - curveslantx;
                    float y3 = (p1.Y + p5.Y) / 2 - curveslanty;
                    PointF p15 = new PointF(x3, y3);
                    curvepoints3[0] = p1;
                    curvepoints3[1] = p15;
                    curvepoints3[2] = p5;

                    float x4 = (p2.X + p6.X) / 2 - curveslantx;
                    float y4 = (p2.Y + p6.Y) / 2 - curveslanty;
                    PointF p26 = new PointF(x4, y4);
                    curvepoints4[0] = p6;
                    curvepoints4[1] = p26;
                    curvepoints4[2] = p2;

                    // Centre lines from the parent point to each tip, bent the same way as the
                    // edges of their child.
                    PointF p7 = new PointF((currpoint.X + ycentre.X) / 2 + curveslantx, (currpoint.Y + ycentre.Y) / 2 + curveslanty);
                    PointF p8 = new PointF((currpoint.X + xcentre.X) / 2 - curveslantx, (currpoint.Y + xcentre.Y) / 2 - curveslanty);
                    curvepoints5[0] = currpoint;
                    curvepoints5[1] = p7;
                    curvepoints5[2] = ycentre;
                    curvepoints6[0] = currpoint;
                    curvepoints6[1] = p8;
                    curvepoints6[2] = xcentre;

                    // Positive outline strokes the four edge curves before the fills, so each fill
                    // drawn afterwards covers the part of a stroke that lies inside its shape.
                    if (outWidth > 0)
                    {
                        g.DrawCurve(penOut, curvepoints1);
                        g.DrawCurve(penOut, curvepoints2);
                        g.DrawCurve(penOut, curvepoints3);
                        g.DrawCurve(penOut, curvepoints4);
                    }

                    // Negative outline strokes the two centre lines; the fills that follow paint
                    // over them wherever they lie inside the shapes.
                    if (outWidth < 0)
                    {
                        g.DrawCurve(penOut, curvepoints5);
                        g.DrawCurve(penOut, curvepoints6);
                    }

                    // New paths for each branch, so each shape holds only its own figure.
                    gp1 = new GraphicsPath();
                    gp2 = new GraphicsPath();

                    // First child's shape: one edge curve up, a line across the tip, the other
                    // edge curve back down, closed across the base.
                    gp1.AddCurve(curvepoints1);
                    gp1.AddLine(p3, p4);
                    gp1.AddCurve(curvepoints2);
                    gp1.CloseFigure();
                    if (filled) { g.FillPath(backBrush, gp1); }

                    gp2.AddCurve(curvepoints3);
                    gp2.AddLine(p5, p6);
                    gp2.AddCurve(curvepoints4);
                    gp2.CloseFigure();
                    if (filled) { g.FillPath(backBrush, gp2); }

                    // Strokes the shared base edge of both child shapes in the fill colour.
                    if (filled) { g.DrawLine(penIn, p1, p2); }

                }
            }
            // Releases the pens, the current brush, the graphics object, the render args and the
            // last pair of paths.
            penOut.Dispose();
            penIn.Dispose();
            backBrush.Dispose();
            g.Dispose();
            ra.Dispose();
            gp1.Dispose();
            gp2.Dispose();

        }


    }
}
