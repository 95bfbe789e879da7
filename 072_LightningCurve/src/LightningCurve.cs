/*
 * Renders randomly displaced, curved lines, drawn in one or two colours, as a configurable
 * Paint.NET render effect. The host first asks for the property collection and the dialog, then
 * calls OnSetRenderInfo, which reads every setting into fields through InitParameters, seeds the
 * shared random generators and builds a PathSet of up to 200 lines. The lines are laid out point
 * to point, radially around the start point, or as parallel strokes along the start-to-end
 * segment. OnRender then walks each requested rectangle, asks the PathSet for a coverage level per
 * pixel, and blends the chosen colour over the source pixel. pathSet and every param field must
 * therefore be set by OnSetRenderInfo before any render call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using static PaintDotNet.UserBlendOps;

namespace LightningCurve
{
    /// <summary>
    /// Holds one dialog's settings in fields that are rewritten on each OnSetRenderInfo and only
    /// read during rendering.
    /// </summary>
    public class LightningCurve : PropertyBasedEffect
    {

        #region Constants

        /// <summary>
        /// Upper bound of the Number slider; it is also passed to Helper.CreateShuffledArray as its
        /// size limit.
        /// </summary>
        const int MaxNumLines = 200;

        /// <summary>
        /// Turns the colour-bias slider range of -1..1 into an exponent offset of -4..4; for
        /// example, a slider value of 0.5 becomes 2.0.
        /// </summary>
        const double ColourBiasFactor = 4.0;

        #endregion

        #region Private prameters

        /// <summary>
        /// Colours after the optional swap in InitParameters; the Render blend goes from the first
        /// colour (mix 0) to the second (mix 1).
        /// </summary>
        ColorBgra paramFirstColour;
        ColorBgra paramSecondColour;
        ColourUseType paramColourUse;
        /// <summary>
        /// Already multiplied by ColourBiasFactor, so it lies in -4..4, while the variation stays a
        /// raw 0..1 fraction.
        /// </summary>
        double paramColourBias;
        double paramColourBiasVariation;
        /// <summary>
        /// Stores 1 minus the Transparency slider, so it multiplies the coverage level directly:
        /// 1.0 leaves the level unchanged and 0.0 removes the line.
        /// </summary>
        double paramTransparencyFraction;
        Method paramMethod;
        /// <summary>
        /// Pixel positions after recentering and fine adjustment, but before finalTransform; the
        /// rotate and resize settings are applied to each path through the matrix, not to these
        /// points.
        /// </summary>
        Point paramStartPoint;
        Point paramEndPoint;
        bool paramEvenlySpaced;
        bool paramIdentical;
        bool paramRandomInitialRadial;
        int paramNumber;
        double paramDisplacement;
        double paramSmoothness;
        double paramStartWidth;
        double paramEndWidth;
        CapStyle paramStartStyle;
        CapStyle paramEndStyle;
        double paramStartOffset;
        double paramStartVariation;
        double paramEndOffset;
        double paramEndVariation;
        bool paramCurveAway;
        double paramTwist;
        double paramTwistVariation;
        double paramCurve;
        double paramCurveVariation;
        bool paramCoilActive;
        double paramCoil;
        double paramCoilVariation;
        double paramRestrictAngle;
        bool paramTiltToFixedLine;
        double paramTilt;
        double paramTiltVariation;
        bool paramParallelCentred;
        double paramParallelSize;
        double paramEmbossAngle;

        /// <summary>
        /// Either the identity or a rotate-and-scale about a pivot; it is built in InitParameters
        /// and handed to every AddPath call.
        /// </summary>
        Matrix2D finalTransform;
        /// <summary>
        /// Source surface size, captured in InitParameters; it is used for the PathSet bounds and
        /// for converting the -1..1 slider coordinates into pixels.
        /// </summary>
        int ImageWidth;
        int ImageHeight;

        #endregion

        #region Static methods

        /// <summary>
        /// Menu title shown by the host, also passed to the base constructor.
        /// </summary>
        public static string StaticName
        {
            get
            {
                return "Curly Lines" ;
            }
        }

        public static string StaticSubMenuName
        {
            get
            {
                return SubmenuNames.Render;
            }
        }

        /// <summary>
        /// Loads the icon as an embedded resource stored next to the LightningCurve type; the
        /// resource must exist under exactly this name.
        /// </summary>
        public static Bitmap StaticIcon
        {
            get
            {
                return new Bitmap(typeof(LightningCurve),
                                 "lightning curve icon.png");
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Seeds from the clock ticks, so two instances differ even when the Reseed counter and
        /// randomization code are the same.
        /// </summary>
        public LightningCurve()
            : base(StaticName, StaticIcon, StaticSubMenuName, EffectFlags.Configurable)
        {
            // The cast keeps only the low 32 bits of the tick count.
            instanceSeed = (int)DateTime.Now.Ticks;
            // pathSet stays null until OnSetRenderInfo builds it; Render asserts on this.
            pathSet = null;
        }
        #endregion

        #region Property Information

        /// <summary>
        /// Keys that link each property, rule and dialog control; a new setting needs a member
        /// here, a property in OnCreatePropertyCollection and a read in InitParameters.
        /// </summary>
        enum PropName
        {
            FirstColour,
            SecondColour,
            SwapColours,
            ColourUse,
            ColourBias,
            ColourBiasVariation,
            Transparency,

            StartPoint,
            EndPoint,
            Method,
            EvenlySpaced,
            Identical,
            RandomInitialRadial,
            Number,
            Displacement,
            Smoothness,
            StartWidth,
            EndWidth,
            LinkWidths,
            StartStyle,
            EndStyle,
            StartOffset,
            StartVariation,
            EndOffset,
            EndVariation,
            CurveAway,
            Twist,
            TwistVariation,
            Curve,
            CurveVariation,
            RestrictAngle,
            Tilt,
            TiltVariation,
            ParallelTiltToFixedLine,
            ParallelCentred,
            ParallelSize,

            EmbossAngle,

            Recenter,
            FineX,
            FineY,
            ResizeWidth,
            Resize,
            Rotate,
            UserSeed,
            Reseed
        }

        /// <summary>
        /// Chooses how OnSetRenderInfo places each line: all between the same two points, as spokes
        /// around the start point, or as strokes spread along the start-to-end segment.
        /// </summary>
        enum Method
        {
            PointToPoint,
            Radial,
            Parallel
        }


        /// <summary>
        /// The default dialog lays out controls in the order properties are added here, so the
        /// order of the Add calls is the visible order.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            // Colours are stored as packed 24-bit RGB integers (0x000000..0xffffff) and rebuilt as
            // opaque ColorBgra in InitParameters.
            props.Add(new Int32Property(PropName.FirstColour, ColorBgra.ToOpaqueInt32(GetPrimaryColour()), 0x000000, 0xffffff));
            props.Add(new Int32Property(PropName.SecondColour, ColorBgra.ToOpaqueInt32(GetPrimaryColour()), 0x000000, 0xffffff));
            props.Add(new BooleanProperty(PropName.SwapColours, false));
            props.Add(StaticListChoiceProperty.CreateForEnum<ColourUseType>(PropName.ColourUse, ColourUseType.FirstToSecond, false));
            props.Add(new DoubleProperty(PropName.ColourBias, 0.0, -1.0, 1.0));
            props.Add(new DoubleProperty(PropName.ColourBiasVariation, 0.0, 0.0, 1.0));
            props.Add(new DoubleProperty(PropName.Transparency, 0.0, 0.0, 1.0));

            // Points use -1..1 on each axis with 0 at the image centre; the default end point (0,
            // 0.5) sits three quarters of the way down the image.
            props.Add(new DoubleVectorProperty(PropName.StartPoint, Pair.Create(0.0, 0.0), Pair.Create(-1.0, -1.0), Pair.Create(1.0, 1.0)));
            props.Add(new DoubleVectorProperty(PropName.EndPoint, Pair.Create(0.0, 0.5), Pair.Create(-1.0, -1.0), Pair.Create(1.0, 1.0)));

            props.Add(StaticListChoiceProperty.CreateForEnum<Method>(PropName.Method, Method.PointToPoint, false));
            props.Add(new BooleanProperty(PropName.EvenlySpaced, false));
            props.Add(new BooleanProperty(PropName.Identical, false));
            props.Add(new BooleanProperty(PropName.RandomInitialRadial, false));
            // At least one line, so the angle-spacing divisor in OnSetRenderInfo never reaches
            // zero.
            props.Add(new Int32Property(PropName.Number, 1, 1, MaxNumLines));
            props.Add(new DoubleProperty(PropName.Displacement, 0.6, 0.0, 1.0));
            props.Add(new DoubleProperty(PropName.Smoothness, 0.4, 0.0, 1.0));

            props.Add(new DoubleProperty(PropName.StartWidth, 1.5, 1.0, 100.0));
            props.Add(new DoubleProperty(PropName.EndWidth, 1.5, 1.0, 100.0));
            props.Add(new BooleanProperty(PropName.LinkWidths, true));
            props.Add(StaticListChoiceProperty.CreateForEnum<CapStyle>(PropName.StartStyle, CapStyle.Round, false));
            props.Add(StaticListChoiceProperty.CreateForEnum<CapStyle>(PropName.EndStyle, CapStyle.Round, false));
            props.Add(new DoubleProperty(PropName.StartOffset, 0.0, 0.0, 1.0));
            props.Add(new DoubleProperty(PropName.StartVariation, 0.0, 0.0, 1.0));
            props.Add(new DoubleProperty(PropName.EndOffset, 0.0, 0.0, 1.0));
            props.Add(new DoubleProperty(PropName.EndVariation, 0.0, 0.0, 1.0));

            props.Add(new BooleanProperty(PropName.CurveAway, false));
            props.Add(new DoubleProperty(PropName.Twist, 0.0, -1.0, 1.0));
            props.Add(new DoubleProperty(PropName.TwistVariation, 0.0, 0.0, 1.0));
            props.Add(new DoubleProperty(PropName.Curve, 0.0, -1.0, 1.0));
            props.Add(new DoubleProperty(PropName.CurveVariation, 0.0, 0.0, 1.0));

            props.Add(new DoubleProperty(PropName.RestrictAngle, 1.0, 0.0, 1.0));

            props.Add(new DoubleProperty(PropName.Tilt, 0.0, -1.0, 1.0));
            props.Add(new DoubleProperty(PropName.TiltVariation, 0.0, 0.0, 1.0));

           props.Add(new BooleanProperty(PropName.ParallelTiltToFixedLine, false));
           props.Add(new BooleanProperty(PropName.ParallelCentred, false));
           props.Add(new DoubleProperty(PropName.ParallelSize, 15.0, 0.0, 100.0));

            props.Add(new DoubleProperty(PropName.EmbossAngle, 0.0, -180.0, 180.0));

            props.Add(new DoubleVectorProperty(PropName.Recenter, Pair.Create(0.0, 0.0), Pair.Create(-1.0, -1.0), Pair.Create(1.0, 1.0)));
            props.Add(new Int32Property(PropName.FineX, 0, -100, 100));
            props.Add(new Int32Property(PropName.FineY, 0, -100, 100));
            props.Add(new BooleanProperty(PropName.ResizeWidth, true));
            // The 0.25..4 range is used as the scale factor in the transform matrix and,
            // optionally, on line widths.
            props.Add(new DoubleProperty(PropName.Resize, 1.0, 0.25, 4.0));
            props.Add(new DoubleProperty(PropName.Rotate, 0.0, -180.0, 180.0));
            // When non-empty, the text is hashed in InitParameters and fully replaces the clock
            // and Reseed seeds, so the same text reproduces the same layout; at most 32
            // characters.
            props.Add(new StringProperty(PropName.UserSeed, "", 32));
            // Each click of the increment button bumps this counter, which changes the seed;
            // InitParameters casts it to a byte.
            props.Add(new Int32Property(PropName.Reseed, 0, 0, 255));


            // Read-only rules grey out controls that the current method or colour mode does not
            // use; the values are still read into fields.
            List<PropertyCollectionRule> rules = new List<PropertyCollectionRule>();

            // With the last argument false, the target is read-only while Method equals
            // PointToPoint, so spacing, offsets and tilt apply only to Radial and Parallel.
            rules.Add(new ReadOnlyBoundToValueRule<object, StaticListChoiceProperty>(PropName.EvenlySpaced, PropName.Method, Method.PointToPoint, false));
            rules.Add(new ReadOnlyBoundToValueRule<object, StaticListChoiceProperty>(PropName.Identical, PropName.Method, Method.PointToPoint, false));
            rules.Add(new ReadOnlyBoundToValueRule<object, StaticListChoiceProperty>(PropName.StartOffset, PropName.Method, Method.PointToPoint, false));
            rules.Add(new ReadOnlyBoundToValueRule<object, StaticListChoiceProperty>(PropName.StartVariation, PropName.Method, Method.PointToPoint, false));
            rules.Add(new ReadOnlyBoundToValueRule<object, StaticListChoiceProperty>(PropName.EndOffset, PropName.Method, Method.PointToPoint, false));
            rules.Add(new ReadOnlyBoundToValueRule<object, StaticListChoiceProperty>(PropName.EndVariation, PropName.Method, Method.PointToPoint, false));
            rules.Add(new ReadOnlyBoundToValueRule<object, StaticListChoiceProperty>(PropName.Tilt, PropName.Method, Method.PointToPoint, false));
            rules.Add(new ReadOnlyBoundToValueRule<object, StaticListChoiceProperty>(PropName.TiltVariation, PropName.Method, Method.PointToPoint, false));

            // With the last argument true, the target is read-only unless Method equals Radial.
            rules.Add(new ReadOnlyBoundToValueRule<object, StaticListChoiceProperty>(PropName.RandomInitialRadial, PropName.Method, Method.Radial, true));
            rules.Add(new ReadOnlyBoundToValueRule<object, StaticListChoiceProperty>(PropName.RestrictAngle, PropName.Method, Method.Radial, true));
            
            rules.Add(new ReadOnlyBoundToValueRule<object, StaticListChoiceProperty>(PropName.ParallelTiltToFixedLine, PropName.Method, Method.Parallel, true));
            rules.Add(new ReadOnlyBoundToValueRule<object, StaticListChoiceProperty>(PropName.ParallelCentred, PropName.Method, Method.Parallel, true));
            rules.Add(new ReadOnlyBoundToValueRule<object, StaticListChoiceProperty>(PropName.ParallelSize, PropName.Method, Method.Parallel, true));

            // The emboss angle can be edited only in the Emboss colour mode.
            rules.Add(new ReadOnlyBoundToValueRule<object, StaticListChoiceProperty>(PropName.EmbossAngle, PropName.ColourUse, ColourUseType.Emboss, true));

                 // While LinkWidths is true, changing either width moves the other to the same
                 // value.
                 rules.Add(new LinkValuesBasedOnBooleanRule<double, DoubleProperty>(new object[] { PropName.StartWidth, PropName.EndWidth }, PropName.LinkWidths, false));

            return new PropertyCollection(props, rules);
        }
        #endregion

        #region Config UI

        /// <summary>
        /// Starts from the default dialog and only changes labels, control types, step sizes and
        /// choice captions.
        /// </summary>
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            // The colour wheel edits the packed Int32 colour properties.
            configUI.SetPropertyControlValue(PropName.FirstColour, ControlInfoPropertyNames.DisplayName, "First color");
            configUI.SetPropertyControlType(PropName.FirstColour, PropertyControlType.ColorWheel);

            configUI.SetPropertyControlValue(PropName.SecondColour, ControlInfoPropertyNames.DisplayName, "Second color");
            configUI.SetPropertyControlType(PropName.SecondColour, PropertyControlType.ColorWheel);

            // An empty display name plus a description shows the checkbox with its text beside it
            // and no label above.
            configUI.SetPropertyControlValue(PropName.SwapColours, ControlInfoPropertyNames.DisplayName, String.Empty);
            configUI.SetPropertyControlValue(PropName.SwapColours, ControlInfoPropertyNames.Description, "Swap colors");

            configUI.SetPropertyControlValue(PropName.ColourUse, ControlInfoPropertyNames.DisplayName, String.Empty);
            PropertyControlInfo colourUseControl = configUI.FindControlForPropertyName(PropName.ColourUse);
            colourUseControl.SetValueDisplayName(ColourUseType.FirstToSecond, "First to second color");
            colourUseControl.SetValueDisplayName(ColourUseType.WidthWise, "First to second color -- across width");
            colourUseControl.SetValueDisplayName(ColourUseType.FirstSecondFirst, "First -- second -- first color");
            colourUseControl.SetValueDisplayName(ColourUseType.FirstOnly, "First color only");
            colourUseControl.SetValueDisplayName(ColourUseType.Emboss, "Emboss");

            CreateDoubleUI(configUI, PropName.ColourBias, "Color bias");
            CreateDoubleUI(configUI, PropName.ColourBiasVariation, "Color bias variation");
            CreateDoubleUI(configUI, PropName.Transparency, "Transparency");

            configUI.SetPropertyControlValue(PropName.Method, ControlInfoPropertyNames.DisplayName, String.Empty);
            configUI.SetPropertyControlType(PropName.Method, PropertyControlType.RadioButton);
            PropertyControlInfo methodControl = configUI.FindControlForPropertyName(PropName.Method);
            methodControl.SetValueDisplayName(Method.PointToPoint, "Point to point");
            methodControl.SetValueDisplayName(Method.Radial, "Radial");
            methodControl.SetValueDisplayName(Method.Parallel, "Parallel");

            CreateDoubleVecUI(configUI, PropName.StartPoint, "Start point");
            CreateDoubleVecUI(configUI, PropName.EndPoint, "End point");

            configUI.SetPropertyControlValue(PropName.EvenlySpaced, ControlInfoPropertyNames.DisplayName, String.Empty);
            configUI.SetPropertyControlValue(PropName.EvenlySpaced, ControlInfoPropertyNames.Description, "Evenly spaced");
            configUI.SetPropertyControlValue(PropName.Identical, ControlInfoPropertyNames.DisplayName, String.Empty);
            configUI.SetPropertyControlValue(PropName.Identical, ControlInfoPropertyNames.Description, "Identical lines");
            configUI.SetPropertyControlValue(PropName.RandomInitialRadial, ControlInfoPropertyNames.DisplayName, String.Empty);
            configUI.SetPropertyControlValue(PropName.RandomInitialRadial, ControlInfoPropertyNames.Description, "Start radial direction is random");

            // The Number control keeps the default slider, with integer steps from 1 to
            // MaxNumLines.
            configUI.SetPropertyControlValue(PropName.Number, ControlInfoPropertyNames.DisplayName, "Number of lines");

            CreateDoubleUI(configUI, PropName.Displacement, "Displacement");
            CreateDoubleUI(configUI, PropName.Smoothness, "Smoothness");

            configUI.SetPropertyControlValue(PropName.StartWidth, ControlInfoPropertyNames.DisplayName, "Start width");
            configUI.SetPropertyControlValue(PropName.EndWidth, ControlInfoPropertyNames.DisplayName, "End width");

            configUI.SetPropertyControlValue(PropName.LinkWidths, ControlInfoPropertyNames.DisplayName, String.Empty);
            configUI.SetPropertyControlValue(PropName.LinkWidths, ControlInfoPropertyNames.Description, "Link start and end width");

            configUI.SetPropertyControlValue(PropName.StartStyle, ControlInfoPropertyNames.DisplayName, String.Empty);
            PropertyControlInfo styleControl = configUI.FindControlForPropertyName(PropName.StartStyle);
            styleControl.SetValueDisplayName(CapStyle.Round, "Start style -- round");
            styleControl.SetValueDisplayName(CapStyle.RoundExtended, "Start style -- round extended");
            styleControl.SetValueDisplayName(CapStyle.Flat, "Start style -- flat");
            styleControl.SetValueDisplayName(CapStyle.ShortSharp, "Start style -- short sharp");
            styleControl.SetValueDisplayName(CapStyle.LongSharp, "Start style -- long sharp");
            styleControl.SetValueDisplayName(CapStyle.Leaf, "Start style -- leaf");

            configUI.SetPropertyControlValue(PropName.EndStyle, ControlInfoPropertyNames.DisplayName, String.Empty);
            PropertyControlInfo endStyleControl = configUI.FindControlForPropertyName(PropName.EndStyle);
            endStyleControl.SetValueDisplayName(CapStyle.Round, "End style -- round");
            endStyleControl.SetValueDisplayName(CapStyle.RoundExtended, "End style -- round extended");
            endStyleControl.SetValueDisplayName(CapStyle.Flat, "End style -- flat");
            endStyleControl.SetValueDisplayName(CapStyle.ShortSharp, "End style -- short sharp");
            endStyleControl.SetValueDisplayName(CapStyle.LongSharp, "End style -- long sharp");
            endStyleControl.SetValueDisplayName(CapStyle.Leaf, "End style -- leaf");

            CreateDoubleUI(configUI, PropName.StartOffset, "Start offset");
            CreateDoubleUI(configUI, PropName.StartVariation, "Start variation");
            CreateDoubleUI(configUI, PropName.EndOffset, "End offset");
            CreateDoubleUI(configUI, PropName.EndVariation, "End variation");


            configUI.SetPropertyControlValue(PropName.CurveAway, ControlInfoPropertyNames.DisplayName, String.Empty);
            configUI.SetPropertyControlValue(PropName.CurveAway, ControlInfoPropertyNames.Description, "Twist / curve away from endpoint");
            CreateDoubleUI(configUI, PropName.Twist, "Twist");
            CreateDoubleUI(configUI, PropName.TwistVariation, "Twist variation");
            CreateDoubleUI(configUI, PropName.Curve, "Curve");
            CreateDoubleUI(configUI, PropName.CurveVariation, "Curve variation");

            CreateDoubleUI(configUI, PropName.RestrictAngle, "Restrict radial angle");

            CreateDoubleUI(configUI, PropName.Tilt, "Tilt");
            CreateDoubleUI(configUI, PropName.TiltVariation, "Tilt variation");

            configUI.SetPropertyControlValue(PropName.ParallelTiltToFixedLine, ControlInfoPropertyNames.DisplayName, String.Empty);
            configUI.SetPropertyControlValue(PropName.ParallelTiltToFixedLine, ControlInfoPropertyNames.Description, "Parallel tilt to fixed line");
            configUI.SetPropertyControlValue(PropName.ParallelCentred, ControlInfoPropertyNames.DisplayName, String.Empty);
            configUI.SetPropertyControlValue(PropName.ParallelCentred, ControlInfoPropertyNames.Description, "Parallel centered");
            configUI.SetPropertyControlValue(PropName.ParallelSize, ControlInfoPropertyNames.DisplayName, "Parallel length");

            configUI.SetPropertyControlValue(PropName.EmbossAngle, ControlInfoPropertyNames.DisplayName, "Emboss angle");
            configUI.SetPropertyControlType(PropName.EmbossAngle, PropertyControlType.AngleChooser);

            // Recenter shifts both points by a fraction of half the image size; FineX and FineY
            // below add whole pixels on top of that.
            CreateDoubleVecUI(configUI, PropName.Recenter, "Recenter");

            configUI.SetPropertyControlValue(PropName.FineX, ControlInfoPropertyNames.DisplayName, "X adjustment");
            configUI.SetPropertyControlValue(PropName.FineY, ControlInfoPropertyNames.DisplayName, "Y adjustment");
            configUI.SetPropertyControlValue(PropName.ResizeWidth, ControlInfoPropertyNames.DisplayName, String.Empty);
            configUI.SetPropertyControlValue(PropName.ResizeWidth, ControlInfoPropertyNames.Description, "Change line width on resize");
            
            CreateDoubleUI(configUI, PropName.Resize, "Resize");
            configUI.SetPropertyControlValue(PropName.Rotate, ControlInfoPropertyNames.DisplayName, "Rotate");
            configUI.SetPropertyControlType(PropName.Rotate, PropertyControlType.AngleChooser);

            // A single-line text box; any non-empty text overrides the random seed.
            configUI.SetPropertyControlValue(PropName.UserSeed, ControlInfoPropertyNames.DisplayName, "Randomization code");
            configUI.SetPropertyControlType(PropName.UserSeed, PropertyControlType.TextBox);
            configUI.SetPropertyControlValue(PropName.UserSeed, ControlInfoPropertyNames.Multiline, false);
            configUI.SetPropertyControlValue(PropName.Reseed, ControlInfoPropertyNames.DisplayName, String.Empty);
            // The increment button has no value display; it only raises the Reseed counter.
            configUI.SetPropertyControlType(PropName.Reseed, PropertyControlType.IncrementButton);
            configUI.SetPropertyControlValue(PropName.Reseed, ControlInfoPropertyNames.ButtonText, "Reseed");

            return configUI;
        }


        /// <summary>
        /// Configures a pan control for a -1..1 coordinate pair, with fine steps and the source
        /// image shown underneath.
        /// </summary>
        private void CreateDoubleVecUI(ControlInfo configUI, PropName propName,  string desc)
        {
            Surface src = EnvironmentParameters.SourceSurface;

            configUI.SetPropertyControlValue(propName, ControlInfoPropertyNames.DisplayName, desc);
 
            // Steps are in slider units, so 0.005 moves a point by a quarter of a percent of the
            // image size.
            configUI.SetPropertyControlValue(propName, ControlInfoPropertyNames.SliderSmallChangeX, 0.005);
            configUI.SetPropertyControlValue(propName, ControlInfoPropertyNames.SliderLargeChangeX, 0.025);
            configUI.SetPropertyControlValue(propName, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
            configUI.SetPropertyControlValue(propName, ControlInfoPropertyNames.SliderSmallChangeY, 0.005);
            configUI.SetPropertyControlValue(propName, ControlInfoPropertyNames.SliderLargeChangeY, 0.025);
            configUI.SetPropertyControlValue(propName, ControlInfoPropertyNames.UpDownIncrementY, 0.01);

            // Creates the underlay from the current source surface when the dialog is built, so
            // the pan control shows the image being edited.
            Bitmap bitmap = src.CreateAliasedBitmap();
            ImageResource staticImageUnderlay = ImageResource.FromImage(bitmap);
            configUI.SetPropertyControlValue(propName, ControlInfoPropertyNames.StaticImageUnderlay, staticImageUnderlay);
            
        }

        /// <summary>
        /// Sets label and step sizes for a slider whose ranges are mostly -1..1 or 0..1.
        /// </summary>
        private void CreateDoubleUI(ControlInfo configUI, PropName propName, string desc)
        {
            configUI.SetPropertyControlValue(propName, ControlInfoPropertyNames.DisplayName,desc);
            configUI.SetPropertyControlValue(propName, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(propName, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(propName, ControlInfoPropertyNames.UpDownIncrement, 0.01);
        }


        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Allow the effect's window to be resized.
            props[ControlInfoPropertyNames.WindowIsSizable].Value = true;
            // The sizable flag is set before the base method runs.
            base.OnCustomizeConfigUIWindowProperties(props);
        }
        #endregion

        #region Config

        /// <summary>
        /// Holds the Reseed counter after truncation to a byte; it is mixed into bits 16..23 of the
        /// seed.
        /// </summary>
        int randomSeed; // randomise from the UI
        /// <summary>
        /// Set once per instance in the constructor and kept across dialog changes, so layouts stay
        /// stable while other settings are adjusted.
        /// </summary>
        int instanceSeed;

        /// <summary>
        /// Reads every property from the token into the param fields, converting slider units into
        /// pixels, radians and exponents, and builds finalTransform. It must run before the path
        /// layout in OnSetRenderInfo, because that layout reads these fields and the generators
        /// seeded here.
        /// </summary>
        void InitParameters(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            randomSeed = (byte)newToken.GetProperty<Int32Property>(PropName.Reseed).Value;
            // XOR with the shifted counter makes each Reseed click give a different seed from the
            // same instance seed; for example, counter 3 flips bits 16 and 17.
            int seed = instanceSeed ^ (randomSeed << 16);

            string userSeedString = newToken.GetProperty<StringProperty>(PropName.UserSeed).Value;
            // Only a non-empty code replaces the seed computed above.
            if (!userSeedString.IsNullOrEmpty())
            {
                uint userSeedHash = 0;

                for (int i=0;i<userSeedString.Length;i++)
                {
                    byte letter = (byte)userSeedString[i];
                    // Rotates the hash left by one bit and XORs in the low byte of the character;
                    // for "ab", 0 becomes 97, then 194 XOR 98 gives 160.
                    userSeedHash = (userSeedHash << 1) ^ letter | ((userSeedHash & 0x80000000) >> 31);
                }

                // The unsigned hash is reinterpreted as int, so it may be negative; the Random
                // constructor accepts negative seeds.
                seed = (int)userSeedHash;
            }

            // Both generators start as the same object; they separate only when the Identical
            // option replaces random per line in OnSetRenderInfo.
            random = trueRandom = new Random(seed);

            // Uses the source surface bounds, so the whole image, not the selection, defines the
            // -1..1 coordinate frame.
            ImageWidth = srcArgs.Surface.Bounds.Width;
            ImageHeight = srcArgs.Surface.Bounds.Height;
            double halfImageWidth = 0.5 * ImageWidth;
            double halfImageHeight = 0.5 * ImageHeight;

            // The alpha comes from the opaque conversion, so each colour is fully opaque;
            // transparency is applied later through the level.
            paramFirstColour = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(PropName.FirstColour).Value);
            paramSecondColour = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(PropName.SecondColour).Value);
            if (newToken.GetProperty<BooleanProperty>(PropName.SwapColours).Value)
            {
                ColorBgra temp = paramFirstColour;
                paramFirstColour = paramSecondColour;
                paramSecondColour = temp;
            }

            // The choice value is boxed as the enum, so it is cast to int and then to the enum.
            paramColourUse =  (ColourUseType)(int)newToken.GetProperty<StaticListChoiceProperty>(PropName.ColourUse).Value;
            // With slider 1.0 the bias is 4.0, which Render uses as exponent 5 for the colour mix.
            paramColourBias = ColourBiasFactor * newToken.GetProperty<DoubleProperty>(PropName.ColourBias).Value;
            paramColourBiasVariation = newToken.GetProperty<DoubleProperty>(PropName.ColourBiasVariation).Value;
            // Transparency 0.25 gives 0.75, and Render scales level 200 down to 150.
            paramTransparencyFraction = 1.0 - newToken.GetProperty<DoubleProperty>(PropName.Transparency).Value; // transparency 100% = not drawn


            paramMethod = (Method)(int)newToken.GetProperty<StaticListChoiceProperty>(PropName.Method).Value;

            Pair<double, double> recentre = newToken.GetProperty<DoubleVectorProperty>(PropName.Recenter).Value;
            double resize = newToken.GetProperty<DoubleProperty>(PropName.Resize).Value;
            double rotate = newToken.GetProperty<DoubleProperty>(PropName.Rotate).Value; // degrees


            Pair<double, double> paramStartPointRaw = newToken.GetProperty<DoubleVectorProperty>(PropName.StartPoint).Value;
            Pair<double, double> paramEndPointRaw = newToken.GetProperty<DoubleVectorProperty>(PropName.EndPoint).Value;

            paramEvenlySpaced = newToken.GetProperty<BooleanProperty>(PropName.EvenlySpaced).Value;
            paramIdentical = newToken.GetProperty<BooleanProperty>(PropName.Identical).Value;
            paramRandomInitialRadial = newToken.GetProperty<BooleanProperty>(PropName.RandomInitialRadial).Value;
            paramNumber = newToken.GetProperty<Int32Property>(PropName.Number).Value;
            paramDisplacement = newToken.GetProperty<DoubleProperty>(PropName.Displacement).Value;
            double smoothness = newToken.GetProperty<DoubleProperty>(PropName.Smoothness).Value;
            // The square makes low slider values finer; the default 0.4 becomes 0.56 × 0.16 =
            // 0.0896, and the maximum 1.0 becomes 0.56.
            paramSmoothness = 0.56 * Helper.Square(smoothness);

            paramStartWidth = newToken.GetProperty<DoubleProperty>(PropName.StartWidth).Value;
            paramEndWidth = newToken.GetProperty<DoubleProperty>(PropName.EndWidth).Value;
            paramStartStyle = (CapStyle)(int)newToken.GetProperty<StaticListChoiceProperty>(PropName.StartStyle).Value;
            paramEndStyle = (CapStyle)(int)newToken.GetProperty<StaticListChoiceProperty>(PropName.EndStyle).Value;
            paramStartOffset = newToken.GetProperty<DoubleProperty>(PropName.StartOffset).Value;
            paramStartVariation = newToken.GetProperty<DoubleProperty>(PropName.StartVariation).Value;
            paramEndOffset = newToken.GetProperty<DoubleProperty>(PropName.EndOffset).Value;
            paramEndVariation = newToken.GetProperty<DoubleProperty>(PropName.EndVariation).Value;

            paramCurveAway = newToken.GetProperty<BooleanProperty>(PropName.CurveAway).Value;
            paramTwist = newToken.GetProperty<DoubleProperty>(PropName.Twist).Value;
            paramTwistVariation = newToken.GetProperty<DoubleProperty>(PropName.TwistVariation).Value;
            paramCurve = newToken.GetProperty<DoubleProperty>(PropName.Curve).Value;
            paramCurveVariation = newToken.GetProperty<DoubleProperty>(PropName.CurveVariation).Value;

            paramRestrictAngle = newToken.GetProperty<DoubleProperty>(PropName.RestrictAngle).Value;

            paramTiltToFixedLine = newToken.GetProperty<BooleanProperty>(PropName.ParallelTiltToFixedLine).Value;
            paramTilt = newToken.GetProperty<DoubleProperty>(PropName.Tilt).Value;
            paramTiltVariation = newToken.GetProperty<DoubleProperty>(PropName.TiltVariation).Value;

            paramParallelCentred = newToken.GetProperty<BooleanProperty>(PropName.ParallelCentred).Value;
            // Slider value 15 on an 800 × 600 image gives 0.15 × 800 = 120 pixels per parallel
            // stroke.
            paramParallelSize = 0.01 * newToken.GetProperty<DoubleProperty>(PropName.ParallelSize).Value * Helper.Max(ImageWidth, ImageHeight); // percent of surface

            // Stored in radians for PathSet.GetLevel; 90 degrees becomes about 1.571.
            paramEmbossAngle = (Math.PI / 180.0) * newToken.GetProperty<DoubleProperty>(PropName.EmbossAngle).Value; // degrees

            // fine correction pixels
            int fine_x = newToken.GetProperty<Int32Property>(PropName.FineX).Value;
            int fine_y = newToken.GetProperty<Int32Property>(PropName.FineY).Value;
            // Recenter is scaled by half the image size, so on an 800-pixel-wide image 0.5 moves
            // points 200 pixels right, plus FineX pixels.
            Point recentrePoint =  new Point((int)(recentre.First * halfImageWidth) + fine_x, (int)(recentre.Second * halfImageHeight) + fine_y);

            // Maps -1..1 to 0..size: on width 800, -1 gives 0, 0 gives 400 and 1 gives 800.
            paramStartPoint =  new Point((int)(paramStartPointRaw.First * halfImageWidth + halfImageWidth), (int)(paramStartPointRaw.Second * halfImageHeight + halfImageHeight));
            paramEndPoint =  new Point((int)(paramEndPointRaw.First * halfImageWidth + halfImageWidth), (int)(paramEndPointRaw.Second * halfImageHeight + halfImageHeight));

            // recentre and fine tune positioning
            paramStartPoint.Add(recentrePoint);
            // Both points receive the same shift, so the line direction and length are unchanged.
            paramEndPoint.Add(recentrePoint);

            // The identity branch avoids building matrices when the settings are neutral.
            if (resize != 1.0 || rotate != 0.0)
            {
                // Radial layouts turn about their centre, the start point; the others turn about
                // the midpoint of start and end.
                Point pivotPoint =  (paramMethod == Method.Radial) ? paramStartPoint : paramStartPoint.Midpoint(paramEndPoint);
                Matrix2D transformA =  Matrix2D.TranslationMatrix(-pivotPoint.X,-pivotPoint.Y);
                Matrix2D transformB =  Matrix2D.TranslationMatrix(pivotPoint.X,pivotPoint.Y);
                Matrix2D transformC =  Matrix2D.RotationMatrix(rotate / 180.0 * Math.PI);
                Matrix2D transformD =  Matrix2D.ScaleMatrix(resize);
                // Composed as B·D·C·A: move the pivot to the origin, rotate, scale, then move
                // back, so the pivot stays fixed.
                finalTransform = transformB.Times(transformD).Times(transformC).Times(transformA);

                // Widths are scaled only when resizing is requested, and any result below 1.0 is
                // raised to 1.0, which keeps the 1..100 lower bound of the sliders.
                bool fineResizeSwitch = newToken.GetProperty<BooleanProperty>(PropName.ResizeWidth).Value;
                if (fineResizeSwitch)
                {
                    paramStartWidth *= resize;
                    paramEndWidth *= resize;
                    if (paramStartWidth< 1.0) paramStartWidth = 1.0;
                    if (paramEndWidth<1.0) paramEndWidth = 1.0;
                }
           
            }
            else
            {
                // A new token without rotate or resize must reset the matrix, because the field
                // keeps its value between calls.
                finalTransform = Matrix2D.IdentityMatrix();
            }
        }

        /// <summary>
        /// Runs whenever settings change: it rebuilds all lines into a new PathSet, so OnRender
        /// only queries per-pixel levels. Errors are shown through Debug.Assert and rethrown, so
        /// the host sees the failure.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {

            try
            {

            InitParameters(newToken, dstArgs, srcArgs);

            // Replaces any previous PathSet; lines from earlier settings are discarded.
            pathSet =  new PathSet(ImageWidth, ImageHeight);

            Point start;
            Point end;

            start = paramStartPoint;
            end = paramEndPoint;

            // Used as the radius in Radial mode: lines extend from the start point up to this
            // distance.
            double maxLength = paramStartPoint.Distance(paramEndPoint);
            // Divides the allowed arc among the lines, and the divisor is always at least 1.
            // Evenly spaced: 4 lines over the full circle give π/2. Random with a full circle:
            // divisor N-1, so 4 lines give 2π/3. Random with a partial arc: divisor N, so 4 lines
            // with RestrictAngle 0.5 give π/4.
            double angleSep = 2.0 * Math.PI * paramRestrictAngle / (double)(paramNumber - ((paramEvenlySpaced || paramNumber==1) ? 0 : 1) + ((paramEvenlySpaced || (paramRestrictAngle==1.0)) ? 0 : 1));

            // Coincident points have no direction, so 0 radians (pointing along +X) is used
            // instead of Atan2(0, 0).
            double lineDirection = paramStartPoint.SameAs(paramEndPoint) ? 0.0 : Math.Atan2(paramEndPoint.Y - paramStartPoint.Y, paramEndPoint.X - paramStartPoint.X);

            // A random base angle within the first sector; it is replaced at count 0 unless the
            // random initial direction is chosen.
            double currentAngle = angleSep * random.NextDouble();

            // The direction rotated back by a right angle, used by Parallel mode when tilting to a
            // fixed line.
            double lineDirectionOffset = lineDirection - 0.5 * Math.PI;

            // centered at lineDirection
            double centredAngle = -(paramRestrictAngle == 1.0 ? 0.0 : Math.PI * paramRestrictAngle);

            // One entry per line, indexed by count; Radial and Parallel multiply or offset their
            // placement by lotteries[count].
            int[] lotteries = Helper.CreateShuffledArray(random, paramNumber, MaxNumLines);

            // Shared seed for Identical mode; it is drawn once from trueRandom at the first line.
            int seed = 0;

            for (int count=0;count<paramNumber;count++)
            {
                // Re-creating random from the same seed gives every line the same shape and
                // twist/curve draws, while trueRandom keeps varying offsets, tilt and colour bias.
                if (paramIdentical)
                {
                    if (count==0) seed = trueRandom.Next();
                    random =  new Random(seed);
                }

                // Radial mode: each line is a spoke at an angle around paramStartPoint.
                if (paramMethod == Method.Radial)
                {
                    // The sector offset chosen for this line from its lottery entry.
                    double startSpecial = lotteries[count] * angleSep;
                    double angle = currentAngle + startSpecial;

                    // The first line fixes the reference angle that all later lines are placed
                    // relative to.
                    if (count == 0) 
                    {
                        if (paramRandomInitialRadial)
                        {
                            angle = currentAngle + startSpecial;
                        }
                        else
                        {
                            // Without a random start, the first spoke points straight at the end
                            // point, and currentAngle is moved back so later entries are measured
                            // from that direction.
                            currentAngle = lineDirection - startSpecial;
                            angle = lineDirection;
                        }

                        // For a partial arc, the centring offset is moved by this line's sector,
                        // plus half a sector when evenly spaced, so the arc centres on the
                        // end-point direction.
                        if (paramRestrictAngle != 1.0)
                        {
                            centredAngle += startSpecial + angleSep * (paramEvenlySpaced ? 0.5 : 0.0); // try not to duplicate end and start
                        }
                    }
                    else
                    {
                        // Random spacing adds up to one sector of jitter to each later line.
                        if (!paramEvenlySpaced) angle += random.NextDouble() * angleSep;
                    }

                    // spread them around the start direction
                    if (paramNumber != 1)  angle += centredAngle;


                    // The radii bound each spoke: with maxLength 200, start offset 0.1 and end
                    // offset 0.2, spokes run between 20 and 160 pixels out, leaving 140 for
                    // variation.
                    double startRadius = paramStartOffset * maxLength;
                    double endRadius = (1.0 - paramEndOffset) * maxLength;
                    double spaceAvailable = endRadius - startRadius;

                    // Variation moves the inner end outward and the outer end inward by up to the
                    // variation fraction of the free space, drawn from trueRandom.
                    double offsetLength = startRadius + paramStartVariation * spaceAvailable * trueRandom.NextDouble();
                    double endOffsetLength = endRadius - paramEndVariation * spaceAvailable * trueRandom.NextDouble();

                    // Both ends lie on the same ray from the start point, so each spoke points
                    // radially.
                    start = new Point(paramStartPoint.X + offsetLength * Math.Cos(angle), paramStartPoint.Y + offsetLength * Math.Sin(angle));
                    end = new Point(paramStartPoint.X + endOffsetLength * Math.Cos(angle), paramStartPoint.Y + endOffsetLength * Math.Sin(angle));

                    // Tilt rotates the spoke about its inner end, keeping its length.
                    if (paramTilt != 0.0 || paramTiltVariation != 0.0)
                    {
                        double tilt = paramTilt;
                        if (paramTiltVariation != 0.0)
                        {
                            // Variation adds a uniform value in -variation..+variation, and the
                            // total is clamped to -1..1.
                            tilt += paramTiltVariation * ((trueRandom.NextDouble() - 0.5) * 2.0);
                            Helper.Clamp(ref tilt, -1.0, 1.0);
                        }

                        // The -1..1 tilt maps to ±π, so 0.5 turns the spoke a right angle.
                        double tiltAngle = tilt * Math.PI;
                        double deltaAngle = Math.Atan2(end.Y - start.Y, end.X - start.X);
                        double length = Math.Abs(endOffsetLength - offsetLength);

                        // The end is rebuilt from the inner end at the spoke's angle plus the
                        // tilt, at the same distance.
                        end = new Point(start.X + length * Math.Cos(deltaAngle + tiltAngle), start.Y + length * Math.Sin(deltaAngle + tiltAngle));
                    }
  
                }
                else if (paramMethod == Method.Parallel)
                {

                    // Position along the start-to-end segment, 0..1. Evenly spaced with lottery
                    // entry 1 and 3 lines gives (1 + 1) / 4 = 0.5; random spacing adds a 0..1
                    // jitter and divides by N.
                    double proportion = ((lotteries[count] + (paramEvenlySpaced ? 1.0 : trueRandom.NextDouble())) / (paramNumber + (paramEvenlySpaced ? 1.0 : 0.0)));
                    // Linear interpolation between the two points gives the anchor for this
                    // stroke.
                    Point middle =  new Point(paramStartPoint.X * (1-proportion) + paramEndPoint.X * proportion, paramStartPoint.Y * (1-proportion) + paramEndPoint.Y * proportion);

                    // Direction of the stroke: along lineDirection plus any free tilt, or a fixed
                    // right-angle offset when tilting to a fixed line.
                    double perpendicularOffset = paramTiltToFixedLine ? lineDirectionOffset : lineDirection;

                    // The tilt is drawn only when tilt or its variation is non-zero, so trueRandom
                    // is consumed only in that case.
                    bool paramTiltActive = (paramTilt != 0.0 || paramTiltVariation != 0.0);
                    double paramTiltZF = 0d;
                    if (paramTiltActive) 
                    {
                        paramTiltZF = paramTilt;

                        if (paramTiltVariation != 0.0)
                        {
                            paramTiltZF += paramTiltVariation * ((trueRandom.NextDouble()-0.5) * 2.0);
                            Helper.Clamp(ref paramTiltZF, -1d, 1d);
                        }

                        // Without a fixed line, tilt rotates the whole stroke by tilt·π.
                        if (!paramTiltToFixedLine)
                        {
                            perpendicularOffset += paramTiltZF * Math.PI;
                        }
                    }

                    // Offsets are fractions of the stroke length: actualStartOffset and
                    // actualEndOffset both lie within 0..1 and mark where the stroke begins and
                    // ends along lineVector.
                    double availableOffset = (1.0 - paramEndOffset - paramStartOffset);
                    double actualStartOffset = paramStartOffset + paramStartVariation * availableOffset * trueRandom.NextDouble();
                    double actualEndOffset = (1.0 - paramEndOffset - paramEndVariation * availableOffset * trueRandom.NextDouble());
                    // A stroke of paramParallelSize pixels in the chosen direction, measured from
                    // the anchor.
                    Point lineVector =  new Point(paramParallelSize * Math.Cos(perpendicularOffset), paramParallelSize * Math.Sin(perpendicularOffset));

                    // With zero offsets, the stroke runs from the anchor to the anchor plus
                    // lineVector, so it lies on one side of the anchor.
                    start.X = middle.X + lineVector.X * actualStartOffset;
                    start.Y = middle.Y + lineVector.Y * actualStartOffset;
                    end.X = middle.X + lineVector.X * actualEndOffset;
                    end.Y = middle.Y + lineVector.Y * actualEndOffset;

                    // In fixed-line mode, tilt moves only the end, sideways by twice the tilt
                    // times the stroke length; for example, tilt 0.25 shifts it by half the
                    // length.
                    if (paramTiltActive && paramTiltToFixedLine)
                    {
                        // (Y, -X) is lineVector turned a right angle, so this shift is
                        // perpendicular to the stroke.
                        Point tiltOffset =  new Point(lineVector.Y * paramTiltZF * 2, -lineVector.X * paramTiltZF *2);
                        end.Add(tiltOffset);
                    }

                    // Centring moves both ends by the same amount so that the stroke's midpoint
                    // lands on the anchor; for a 120-pixel stroke starting at the anchor, both
                    // ends shift back 60 pixels.
                    if (paramParallelCentred)
                    {
                        Point newMiddle =  new Point((end.X + start.X) * 0.5, (end.Y + start.Y) * 0.5);
                        Point difference =  new Point(newMiddle.X - middle.X, newMiddle.Y - middle.Y);

                        start.X = start.X - difference.X;
                        start.Y = start.Y - difference.Y;
                        end.X = end.X - difference.X;
                        end.Y = end.Y - difference.Y;
                    }
                }

                // colour bias setting
                double factor = paramColourBias + paramColourBiasVariation * ((trueRandom.NextDouble() - 0.5) * ColourBiasFactor * 2.0);
                // Variation spreads the bias by up to ±4·variation around the slider value, and
                // the clamp keeps the exponent offset within ±4.
                Helper.Clamp(ref factor, -ColourBiasFactor, ColourBiasFactor);

                // twist and curve variation
                double twist = paramTwist + paramTwistVariation * ((random.NextDouble() - 0.5) * 2.0);
                // Twist and curve come from random, not trueRandom, so in Identical mode every
                // line receives the same values.
                Helper.Clamp(ref twist, -1.0, 1.0);
                double curve = paramCurve + paramCurveVariation * ((random.NextDouble() - 0.5) * 2.0);
                Helper.Clamp(ref curve, -1.0, 1.0);

                // Reset for every line before it is passed to AddPath.
                paramCoilActive = false;

                // Passed as zero to AddPath for every line.
                double circGauge = 0d;



                // Point-to-point mode reaches here with the unchanged start and end points, so its
                // lines differ only through the random shape; the transform is applied inside
                // PathSet.
                pathSet.AddPath(start, end, paramDisplacement, paramSmoothness, paramStartWidth, paramEndWidth, paramStartStyle, paramEndStyle, 
                    0,0,factor,curve,twist,circGauge,paramCoilActive, paramCurveAway, random, finalTransform );


            }
            }
            catch (Exception  e)
            {
                // The message is shown by Debug.Assert only in debug builds; the throw always
                // rethrows the original exception.
                string message = string.Format("Exception in OnSetRenderInfo(): {0}", e.Message);
                System.Diagnostics.Debug.Assert(false, message);
                throw;
            }

            // The base call runs only when layout succeeded, because an exception leaves this
            // method through the throw.
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);

        }

        /// <summary>
        /// Draws each rectangle in the given slice of rois; each call reads the shared pathSet and
        /// fields but writes only its own rectangles of the destination.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // Empty slices return before entering the try block.
            if (length == 0)
            {
                return;
            }

            try
            {

                // An exception ends this loop, so later rectangles in the slice stay unwritten; it
                // is reported only through Debug.Assert and is not rethrown.
                for (int i = startIndex; i < startIndex + length; i++)
                {
                    Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
                }

            }
            catch (Exception e)
            {
                // Includes the stack trace, because the exception is not rethrown and would
                // otherwise be lost.
                string message = string.Format("!!! while rendering: {0}:\nSTACK TRACE\n{1}", e.Message, e.StackTrace);
                System.Diagnostics.Debug.Assert(false, message);
            }
        }
        #endregion

        /// <summary>
        /// Built once per settings change and read by every Render call.
        /// </summary>
        PathSet pathSet;

        /// <summary>
        /// Per-thread generator for offsets, tilt and colour bias; it is set only on the thread
        /// that runs OnSetRenderInfo, and Render does not use it.
        /// </summary>
        [ThreadStatic]
        static Random trueRandom;

        /// <summary>
        /// Per-thread generator for shapes, twist and curve; in Identical mode OnSetRenderInfo
        /// replaces it with a freshly seeded instance for each line.
        /// </summary>
        [ThreadStatic]
        static Random random;

        /// <summary>
        /// For each pixel, asks the PathSet for the coverage level and position strength of the
        /// nearest lines, converts strength into a colour mix, and blends the result over the
        /// source pixel. Pixels with no coverage are copied unchanged.
        /// </summary>
        private void Render(Surface dst, Surface src, Rectangle rect)
        {
            // OnSetRenderInfo must have run first; it is the only place pathSet is assigned.
            System.Diagnostics.Debug.Assert(!(pathSet == null));
            
            double strength;
            double strength2;

            // col keeps its value between pixels: in FirstOnly mode it is never recomputed and
            // stays the first colour.
            ColorBgra col = paramFirstColour;
            ColorBgra col1 = paramFirstColour;
            ColorBgra col2 = paramSecondColour;
            // mix 0 gives the first colour and 1 gives the second.
            double mix = 0.0;

            Path currentPath;
            Path currentPath2;

            byte level;
            byte level2;

            // These mode flags change how GetLevel reports strength and the second path.
            bool interlaceOutlines = paramColourUse == ColourUseType.WidthWise;
            bool hillshadeOutlines = paramColourUse == ColourUseType.Emboss;

            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    // Starts from the source pixel, so uncovered pixels copy through unchanged.
                    ColorBgra currentPixel = src[x,y];

                    // GetLevel returns the coverage of the main path as a byte, and also fills in
                    // the strength and path of a second path for layering.
                    level = pathSet.GetLevel(x, y, interlaceOutlines, hillshadeOutlines, paramEmbossAngle, out strength, out currentPath, out strength2, out currentPath2, out level2);

                    // Scaling by the transparency fraction truncates: level 255 at 50% gives 127.
                    level = (byte)(level * paramTransparencyFraction);

                    // Zero coverage skips all colour work and writes the source pixel.
                    if (level != 0)
                    {

                        if (paramColourUse != ColourUseType.FirstOnly)
                        {
                            // FirstSecondFirst folds the strength into a triangle peaking at 0.5:
                            // 0.25 and 0.75 both give 0.5, and 0.5 gives 1.0.
                            if (paramColourUse==ColourUseType.FirstSecondFirst) mix = ((strength < 0.5) ? strength : (1.0 - strength)) * 2.0; else mix = strength;

                            if (currentPath.ColourBias != 0.0)
                            {
                                // A positive bias pushes the mix toward the second colour and a
                                // negative bias toward the first; with bias 1, mix 0.5 becomes 1 -
                                // 0.5² = 0.75, and with bias -1 it becomes 0.5² = 0.25.
                                if (currentPath.ColourBias > 0)        mix = 1.0 - Math.Pow(1.0 - mix, currentPath.ColourBias + 1.0);
                                else        mix = Math.Pow(mix, (-currentPath.ColourBias) + 1.0);
                            }

                            // Channels are interpolated and truncated to bytes; alpha is handled
                            // separately below.
                            col.R = (byte)(col1.R * (1.0 - mix) + col2.R * mix);
                            col.G = (byte)(col1.G * (1.0 - mix) + col2.G * mix);
                            col.B = (byte)(col1.B * (1.0 - mix) + col2.B * mix);
                        }

                        // Drawn opaque here; the overall transparency comes from the level in the
                        // final blend.
                        ColorBgra embossCol = col;
                        embossCol.A = 255;

                        // When a second path is reported, its colour is mixed by the same rules
                        // and layered on top with opacity level2.
                        if (currentPath2!=null && paramColourUse != ColourUseType.FirstOnly)
                        {
                            // Only R, G, B and A are set below; the new struct starts from zero
                            // values.
                            ColorBgra embossCol2 = new ColorBgra();
                            double mix2 = 0.0;
                            if (paramColourUse==ColourUseType.FirstSecondFirst) mix2 = ((strength2 < 0.5) ? strength2 : (1.0 - strength2)) * 2.0; else mix2 = strength2;

                            if (currentPath2.ColourBias != 0.0)
                            {
                                if (currentPath2.ColourBias > 0)        mix2 = 1.0 - Math.Pow(1.0 - mix2, currentPath2.ColourBias + 1.0);
                                else        mix2 = Math.Pow(mix2, (-currentPath2.ColourBias) + 1.0);
                            }

                            embossCol2.R = (byte)(col1.R * (1.0 - mix2) + col2.R * mix2);
                            embossCol2.G = (byte)(col1.G * (1.0 - mix2) + col2.G * mix2);
                            embossCol2.B = (byte)(col1.B * (1.0 - mix2) + col2.B * mix2);
                            // level2 acts as the opacity of the second path over the first.
                            embossCol2.A = level2;

                            // Normal blending puts embossCol2 over embossCol, weighted by level2.
                            embossCol = NormalBlendOp.ApplyStatic(embossCol, embossCol2);
                            embossCol.A = 255; // set to full alpha and use the level to control transparency (below)
                        }

                        // Full coverage replaces the pixel outright, including its alpha.
                        if (level == 255)
                        {
                            currentPixel = embossCol;
                        }
                        else
                        {
                            // Partial coverage becomes the alpha of the top colour, so the normal
                            // blend mixes it over the source in proportion to level.
                            embossCol.A = level;
                            byte alpha = currentPixel.A;
                            currentPixel = NormalBlendOp.ApplyStatic(currentPixel, embossCol);
                            // The original source alpha is saved before the blend and combined
                            // with the level to set the final alpha.
                            currentPixel.A = PixelOp.ComputeAlpha(alpha, level);
                        }
                    }

                    // Every pixel in the rectangle is written, whether covered or not.
                    dst[x, y] = currentPixel;
                }
            }
        }


        /// <summary>
        /// Rebuilds the host's primary colour from its B, G and R parts with alpha forced to 255,
        /// for use as the default colour value.
        /// </summary>
        private ColorBgra GetPrimaryColour()
        {
            return ColorBgra.FromBgra(EnvironmentParameters.PrimaryColor.B, EnvironmentParameters.PrimaryColor.G, EnvironmentParameters.PrimaryColor.R, 255);
        }

    }
}
