/*
 * Covers the selection with a grid of square cells and draws each one as a four-sided pyramid,
 * filling its faces with gradients built from colors sampled in the source image and shaded
 * according to a light direction. OnCreatePropertyCollection and OnCreateConfigUI define the
 * settings and the dialog. OnSetRenderInfo copies the chosen values into private fields and calls
 * Render, which draws the whole result into destSurface in one pass. OnRender then only copies the
 * requested rectangles out of that surface. Render lays out the grid, measures each cell's
 * distance to a nadir point and paints cells from farthest to nearest, using edgeshades,
 * apexshades and nadishades for gray levels and mixcol or overlaymix to combine them with sampled
 * colors. The fields are shared state: OnSetRenderInfo must fill them before Render reads them,
 * and destSurface must be filled before OnRender copies from it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;
using PaintDotNet;

namespace FacetEffect
{
    /// <summary>
    /// The attribute names the PluginSupportInfo type as the source of the plugin's support details
    /// and sets the name Paint.NET shows for it.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Facet")]
    public class FacetPlugin : PropertyBasedEffect
    {
        /// <summary>
        /// Holds the complete rendered effect at the destination's size. It is created on the first
        /// OnSetRenderInfo call, filled by Render, read by OnRender and released in OnDispose.
        /// </summary>
        private Surface destSurface;

        /// <summary>
        /// Releases destSurface only on an explicit dispose and nulls the field, so a later
        /// OnSetRenderInfo call allocates a new surface instead of drawing into a disposed one.
        /// </summary>
        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                if (destSurface != null)
                {
                    destSurface.Dispose();
                    destSurface = null;
                }
            }
            // Base disposal runs after this class has released its own surface.
            base.OnDispose(disposing);
        }


        #region NameSetup
        /// <summary>
        /// One key per user setting. Each key names a property in OnCreatePropertyCollection,
        /// labels its control in OnCreateConfigUI and is read back in OnSetRenderInfo, so a new
        /// setting needs an entry here and in all three places.
        /// </summary>
        public enum PropertyNames
        {
            Lightsrc,
            Nadir,
            Paraperp,
            Shading,
            CrysNum,
            Cryssize,
            Sizebias,
            CrysRand,
            PosRand,
            ApexH,
            ApexRand,
            ApeOffObj,
            Trail2N,
            WithinS,
            ReSeed,
        }

        //Sets the name and icons for the effect
        public static string StaticName
        {
            get
            {
                return "Facet";
            }
        }
        public static Image StaticIcon
        {
            get
            {
                // The icon comes from the project's embedded resources.
                return Facet.Properties.Resources.FacetIcon2;
            }
        }

        #endregion


        public FacetPlugin()
        //Subname in effects menu, also marks the effect as configurable
            : base(StaticName, StaticIcon, "Iterative lines", EffectFlags.Configurable)
        {
            // The int cast keeps only the low 32 bits of the tick count. This gives each effect
            // instance its own base seed, so different instances generally produce different
            // layouts, while one instance repeats its layout across re-renders.
            instanceSeed = (int)DateTime.Now.Ticks;
        }


        #region Property List creation and defaults
        /// <summary>
        /// The default, minimum and maximum of each property bound what the user can enter, and
        /// Render's arithmetic relies on those bounds. A cell count of at least 1 keeps the
        /// per-cell area finite, and percentages within ±100 keep the ratios derived from them
        /// between 0 and 1.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            //Gets properties from config ui and sets up link to PaintDotNet library
            List<Property> props = new List<Property>();
            // The light position is given in selection-relative units: -1 and 1 are the
            // selection's edges, and the range out to ±2 lets the point sit beyond them. The
            // default (0, -1) is the center of the top edge, and Render treats a coordinate of
            // exactly ±2 as parallel light.
            props.Add(new DoubleVectorProperty(FacetPlugin.PropertyNames.Lightsrc, Pair.Create(0.0, -1.0), Pair.Create(-2.0, -2.0), Pair.Create(2.0, 2.0)));
            // The nadir defaults to (0, 1), the center of the bottom edge. Cells are sorted,
            // sized, shaded and given apex offsets according to their distance from this point.
            props.Add(new DoubleVectorProperty(FacetPlugin.PropertyNames.Nadir, Pair.Create(0.0, 1.0), Pair.Create(-2.0, -2.0), Pair.Create(2.0, 2.0)));
            // When true, every apex is offset in the same direction instead of away from the
            // nadir, and Render also switches off the trail.
            props.Add(new BooleanProperty(FacetPlugin.PropertyNames.Paraperp, false));
            // The sign selects the blend: zero or above uses mixcol, below zero uses overlaymix.
            // The magnitude divided by 100 is the weight of the shade, so 0 leaves the sampled
            // colors unchanged.
            props.Add(new DoubleProperty(FacetPlugin.PropertyNames.Shading, -50.0, -100.0, 100.0));
            // This is the requested cell count; Render replaces it with whole rows times whole
            // columns, which usually differs slightly.
            props.Add(new Int32Property(FacetPlugin.PropertyNames.CrysNum, 1250, 1, 5000));
            // At 100 a cell's side equals the grid pitch; at 200 it doubles, so neighboring cells
            // overlap.
            props.Add(new DoubleProperty(FacetPlugin.PropertyNames.Cryssize, 100.0, 0.0, 200.0));
            // Positive values enlarge cells near the nadir and negative values enlarge cells far
            // from it, up to five times the base size at ±100.
            props.Add(new DoubleProperty(FacetPlugin.PropertyNames.Sizebias, 0.0, -100.0, 100.0));
            // 0 gives every cell the same half-side; 100 scales each half-side by a random factor
            // from 0 to just under 2.
            props.Add(new DoubleProperty(FacetPlugin.PropertyNames.CrysRand, 0.0, 0.0, 100.0));
            // Blends each cell center from its regular grid spot toward a random point in the
            // selection; 100 uses only the random point.
            props.Add(new DoubleProperty(FacetPlugin.PropertyNames.PosRand, 0.0, 0.0, 100.0));
            // Apex offset scale in percent. It sets how far the pyramid tip moves from the cell
            // center and, through apexshades, how much the apex end of each face is brightened.
            props.Add(new DoubleProperty(FacetPlugin.PropertyNames.ApexH, 100.0, 0.0, 500.0));
            // Blends the apex offset toward a random multiple of itself, from 0 to just under 2.
            props.Add(new DoubleProperty(FacetPlugin.PropertyNames.ApexRand, 0.0, 0.0, 100.0));
            // When true, a cell is drawn even if the source is nearly transparent at its apex
            // point.
            props.Add(new BooleanProperty(FacetPlugin.PropertyNames.ApeOffObj, false));
            // Adds triangles from each cell's edges to the nadir; these are drawn before the
            // cell's faces, so the faces lie on top.
            props.Add(new BooleanProperty(FacetPlugin.PropertyNames.Trail2N, false));
            // When true, a cell is drawn only if its square and its apex lie strictly inside the
            // selection bounds.
            props.Add(new BooleanProperty(FacetPlugin.PropertyNames.WithinS, true));
            // The value only counts reseed clicks, and its 0 to 255 range fits the byte it is cast
            // to in OnSetRenderInfo.
            props.Add(new Int32Property(FacetPlugin.PropertyNames.ReSeed, 0, 0, 255));

            // The rule below makes the trail checkbox read-only or editable depending on the
            // boolean value of Paraperp.
            List<PropertyCollectionRule> propRules = new List<PropertyCollectionRule>();
            propRules.Add(new ReadOnlyBoundToBooleanRule(PropertyNames.Trail2N, PropertyNames.Paraperp, false));

            // The property list and the rules together form the collection that Paint.NET uses for
            // the dialog and the config token.
            return new PropertyCollection(props, propRules);
        }


        /// <summary>
        /// Starts from the default controls for the property list and then only changes labels,
        /// step sizes and control types; no property values are changed here.
        /// </summary>
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            //Makes a ControlInfo object to create the UI for the effect
            ControlInfo configUI = CreateDefaultConfigUI(props);


            #region Lightsrc
            // Vector controls take separate step sizes for X and Y, so each axis is set in turn.
            configUI.SetPropertyControlValue(PropertyNames.Lightsrc, ControlInfoPropertyNames.DisplayName, "Light source (parallel light at edge)");
            configUI.SetPropertyControlValue(PropertyNames.Lightsrc, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Lightsrc, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Lightsrc, ControlInfoPropertyNames.UpDownIncrementX, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Lightsrc, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Lightsrc, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Lightsrc, ControlInfoPropertyNames.UpDownIncrementY, 0.01);

            // The source image is placed under the light picker so that the point is chosen over
            // the picture itself.
            Surface cta = EnvironmentParameters.SourceSurface;
            // The bitmap is made over the source surface's pixels and wrapped as the ImageResource
            // that the control accepts.
            Bitmap ctb = cta.CreateAliasedBitmap();
            ImageResource ctc = ImageResource.FromImage(ctb);

            // The picker draws this image beneath its point marker.
            configUI.SetPropertyControlValue(PropertyNames.Lightsrc, ControlInfoPropertyNames.StaticImageUnderlay, ctc);
            #endregion

            #region Nadir
            configUI.SetPropertyControlValue(PropertyNames.Nadir, ControlInfoPropertyNames.DisplayName, "Nadir");
            configUI.SetPropertyControlValue(PropertyNames.Nadir, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Nadir, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Nadir, ControlInfoPropertyNames.UpDownIncrementX, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Nadir, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Nadir, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Nadir, ControlInfoPropertyNames.UpDownIncrementY, 0.01);

            // The nadir picker gets its own bitmap and resource built the same way.
            Surface ctd = EnvironmentParameters.SourceSurface;
            Bitmap cte = ctd.CreateAliasedBitmap();
            ImageResource ctf = ImageResource.FromImage(cte);

            configUI.SetPropertyControlValue(PropertyNames.Nadir, ControlInfoPropertyNames.StaticImageUnderlay, ctf);
            #endregion

            #region Paraperp
            // An empty display name leaves only the description, which appears as the checkbox's
            // own text.
            configUI.SetPropertyControlValue(PropertyNames.Paraperp, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Paraperp, ControlInfoPropertyNames.Description, "No vanishing point");
            #endregion

            #region Shading
            // The two ends of the label show the sign convention: negative values (left) use
            // overlay and positive values (right) use mix, as Render decides.
            configUI.SetPropertyControlValue(PropertyNames.Shading, ControlInfoPropertyNames.DisplayName, "overlay---------------Shading------------------mix");

            // These step sizes apply to the slider and the number box of a plain double property.
            configUI.SetPropertyControlValue(PropertyNames.Shading, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Shading, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Shading, ControlInfoPropertyNames.UpDownIncrement, 0.01);
            #endregion

            #region CrysNum
            // The integer cell count keeps its default control; only the label changes.
            configUI.SetPropertyControlValue(PropertyNames.CrysNum, ControlInfoPropertyNames.DisplayName, "Number of cells");
            #endregion

            #region Cryssize
            configUI.SetPropertyControlValue(PropertyNames.Cryssize, ControlInfoPropertyNames.DisplayName, "Size (overall cell size)");

            configUI.SetPropertyControlValue(PropertyNames.Cryssize, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Cryssize, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Cryssize, ControlInfoPropertyNames.UpDownIncrement, 0.01);
            #endregion

            #region Sizebias
            configUI.SetPropertyControlValue(PropertyNames.Sizebias, ControlInfoPropertyNames.DisplayName, "Size bias towards nadir");

            configUI.SetPropertyControlValue(PropertyNames.Sizebias, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Sizebias, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Sizebias, ControlInfoPropertyNames.UpDownIncrement, 0.01);
            #endregion

            #region CrysRand
            configUI.SetPropertyControlValue(PropertyNames.CrysRand, ControlInfoPropertyNames.DisplayName, "Size Randomness");

            configUI.SetPropertyControlValue(PropertyNames.CrysRand, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.CrysRand, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.CrysRand, ControlInfoPropertyNames.UpDownIncrement, 0.01);
            #endregion

            #region PosRand
            configUI.SetPropertyControlValue(PropertyNames.PosRand, ControlInfoPropertyNames.DisplayName, "Position Randomness");

            configUI.SetPropertyControlValue(PropertyNames.PosRand, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.PosRand, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.PosRand, ControlInfoPropertyNames.UpDownIncrement, 0.01);
            #endregion

            #region ApexH
            configUI.SetPropertyControlValue(PropertyNames.ApexH, ControlInfoPropertyNames.DisplayName, "Apex height");

            configUI.SetPropertyControlValue(PropertyNames.ApexH, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.ApexH, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.ApexH, ControlInfoPropertyNames.UpDownIncrement, 0.01);
            #endregion

            #region ApexRand
            configUI.SetPropertyControlValue(PropertyNames.ApexRand, ControlInfoPropertyNames.DisplayName, "Apex height Randomness");

            configUI.SetPropertyControlValue(PropertyNames.ApexRand, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.ApexRand, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.ApexRand, ControlInfoPropertyNames.UpDownIncrement, 0.01);
            #endregion

            #region ApeOffObj
            // Like the other checkboxes, this one is labeled through its description.
            configUI.SetPropertyControlValue(PropertyNames.ApeOffObj, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.ApeOffObj, ControlInfoPropertyNames.Description, "Allow apex outside object");
            #endregion

            #region Trail2Nadir
            configUI.SetPropertyControlValue(PropertyNames.Trail2N, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Trail2N, ControlInfoPropertyNames.Description, "Trail to Nadir");
            #endregion

            #region WithinSelection
            configUI.SetPropertyControlValue(PropertyNames.WithinS, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.WithinS, ControlInfoPropertyNames.Description, "Stay within selection");
            #endregion

            #region ReSeed
            configUI.SetPropertyControlValue(PropertyNames.ReSeed, ControlInfoPropertyNames.DisplayName, string.Empty);
            // With an IncrementButton control, each click raises the integer by one. That changes
            // the seed in Render and gives a new random layout while every other setting stays the
            // same.
            configUI.SetPropertyControlType(PropertyNames.ReSeed, PropertyControlType.IncrementButton);
            configUI.SetPropertyControlValue(PropertyNames.ReSeed, ControlInfoPropertyNames.ButtonText, "Reseed");
            #endregion

            // Paint.NET builds the dialog from this control description.
            return configUI;
        }
        #endregion


        #region Set all vars and haus output image
        /// <summary>
        /// Runs whenever the settings change, before OnRender is called for them. All drawing
        /// happens here, because Render fills destSurface completely in one call.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            //Get all values from UI

            #region GetPropertyVars
            lightpos = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Lightsrc).Value;
            // Each value is read with the property type it was declared with in
            // OnCreatePropertyCollection, so changing a property's type means changing its read
            // here.
            nadpos = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Nadir).Value;
            noVP = newToken.GetProperty<BooleanProperty>(PropertyNames.Paraperp).Value;
            shad = newToken.GetProperty<DoubleProperty>(PropertyNames.Shading).Value;
            cellnum = newToken.GetProperty<Int32Property>(PropertyNames.CrysNum).Value;
            size = newToken.GetProperty<DoubleProperty>(PropertyNames.Cryssize).Value;
            sizebias = newToken.GetProperty<DoubleProperty>(PropertyNames.Sizebias).Value;
            sizerand = newToken.GetProperty<DoubleProperty>(PropertyNames.CrysRand).Value;
            posrand = newToken.GetProperty<DoubleProperty>(PropertyNames.PosRand).Value;
            apexH = newToken.GetProperty<DoubleProperty>(PropertyNames.ApexH).Value;
            apexHrand = newToken.GetProperty<DoubleProperty>(PropertyNames.ApexRand).Value;
            apeoffobj = newToken.GetProperty<BooleanProperty>(PropertyNames.ApeOffObj).Value;
            trail2N = newToken.GetProperty<BooleanProperty>(PropertyNames.Trail2N).Value;
            withinS = newToken.GetProperty<BooleanProperty>(PropertyNames.WithinS).Value;
            // The value is already limited to 0 to 255, so the byte cast loses nothing.
            randomSeed = (byte)newToken.GetProperty<Int32Property>(PropertyNames.ReSeed).Value;
            #endregion


            // Create the surface the effect is drawn into
            if (destSurface == null)
                destSurface = new Surface(dstArgs.Surface.Width, dstArgs.Surface.Height);

            // Selection bounds, also used for seeding the random number generator.
            Rectangle sel = this.EnvironmentParameters.GetSelection(srcArgs.Surface.Bounds).GetBoundsInt();
            // The selection bounds passed here become Render's rect, which feeds the seed and
            // bounds both the clearing and the clipping.
            Render(destSurface, srcArgs.Surface, sel);

            // Call to base class
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }
        #endregion

        #region Customize UI
        /// <summary>
        /// Affects only the dialog window, not the rendered result.
        /// </summary>
        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Sets UI window properties
            props[ControlInfoPropertyNames.WindowTitle].Value = "Facet                                 Sample Author  Oct 2014";

            // Allows the dialog window to be resized
            props[ControlInfoPropertyNames.WindowIsSizable].Value = true;
            // The base implementation runs after the title and sizing flag are set.
            base.OnCustomizeConfigUIWindowProperties(props);
        }
        #endregion


        #region Seperate Vars
        /// <summary>
        /// OnSetRenderInfo overwrites these vector fields before its Render call, so their starting
        /// values are not what Render sees.
        /// </summary>
        private Pair<double, double> lightpos = Pair.Create(0.0, 0.0);
        private Pair<double, double> nadpos = Pair.Create(0.0, 0.0);

        /// <summary>
        /// Signed shading percent in -100..100; Render splits it into a sign and a weight.
        /// </summary>
        private double shad = -50;
        /// <summary>
        /// Requested cell count, later adjusted to the grid.
        /// </summary>
        private int cellnum = 1250;
        /// <summary>
        /// The field keeps the percentage; Render declares a local of the same name for the scaled
        /// half-side and reaches this field through this.size.
        /// </summary>
        private double size = 25;
        private double sizebias = 0;
        private double sizerand = 0;
        private double posrand = 0;
        /// <summary>
        /// Apex percentage, used both for the apex offset and by apexshades.
        /// </summary>
        private double apexH = 25;
        private double apexHrand = 0;
        /// <summary>
        /// Set from Paraperp.
        /// </summary>
        private bool noVP = false;
        /// <summary>
        /// Render sets this to false when noVP is true, and that value holds until the next
        /// OnSetRenderInfo rereads the property.
        /// </summary>
        private bool trail2N = false;
        private bool withinS = true;
        private bool apeoffobj = false;

        // Random number generator
        [ThreadStatic]  // ThreadStatic: Every thread will have its own copy of this variable.
        private static Random RandomNumber = null;


        private int instanceSeed = 0; // Tick count when effect is first initialized

        private byte randomSeed = 0; // Is added to seed, lets user reroll
        #endregion


        #region Output image maker
        /// <summary>
        /// Paint.NET may call this many times with batches of rectangles. Since destSurface already
        /// holds the finished image, each call only copies.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // An empty batch returns before any surface is touched.
            if (length == 0) return;
            // Copies exactly the listed rectangles, from startIndex for length entries, from
            // destSurface into the destination.
            DstArgs.Surface.CopySurface(destSurface, rois, startIndex, length);
        }
        #endregion


        #region Transparency manip
        /// <summary>
        /// A single overlay blend operation is created per instance and reused for every overlaymix
        /// call.
        /// </summary>
        private readonly UserBlendOp overlayOp = new UserBlendOps.OverlayBlendOp();

        /// <summary>
        /// Blends a gray shade onto a sampled color with Paint.NET's overlay blend. How strongly
        /// the shade shows depends only on icolrat, which becomes the shade's alpha, and the result
        /// is forced to be opaque.
        /// </summary>
        Color overlaymix(Color ltcol, Color imgcol, double colrat, double icolrat)
        {
            // Turns the 0..1 weight into an alpha byte; for example, 0.5 gives 127 after
            // truncation.
            byte icolai = (byte)(icolrat * 255);


            // The shade, passed as imgcol, carries the weight as its alpha so the blend applies
            // only that fraction of it.
            ColorBgra bgcar = ColorBgra.FromBgra(imgcol.B, imgcol.G, imgcol.R, icolai);
            // The sampled color, passed as ltcol, keeps its own channels and alpha.
            ColorBgra bgcia = ColorBgra.FromColor(ltcol);

            // Apply blends the partly transparent shade onto the sampled color using overlay.
            ColorBgra overcol = overlayOp.Apply(bgcia, bgcar);

            int tra = 255;

            // Only the blended RGB is kept; the alpha is set to 255 so faces never come out
            // translucent.
            Color test = Color.FromArgb(tra, overcol.R, overcol.G, overcol.B);
            return test;
        }

        /// <summary>
        /// Linear blend of two colors: each channel is imgcol times colrat plus ltcol times
        /// icolrat. Render passes the shade weight as icolrat and its complement as colrat, so with
        /// shad 50 a sampled 200 and a shade of 100 give 150.
        /// </summary>
        Color mixcol(Color imgcol, Color ltcol, double icolrat, double colrat)
        {
            // In every call here the two weights add up to 1, so each channel stays within 0..255
            // before the int cast truncates it.
            int b = (int)(imgcol.B * colrat + ltcol.B * icolrat);
            int g = (int)(imgcol.G * colrat + ltcol.G * icolrat);
            int r = (int)(imgcol.R * colrat + ltcol.R * icolrat);
            // The output is always opaque, whatever the alphas of the inputs.
            int a = 255;

            Color prod = Color.FromArgb(a, r, g, b);
            return prod;
        }
        #endregion


        #region shader
        /// <summary>
        /// Turns a light angle into four gray levels, one per face direction, placed a quarter turn
        /// apart on a cosine curve. They are packed into the B, G, R and A channels only as a
        /// carrier and are not a real color.
        /// </summary>
        ColorBgra edgeshades(double langle)
        {
            double pi = Math.PI;
            double piover = pi / 2;
            // With 127 as both midpoint and amplitude, each level falls between 0 and 254.
            byte colmax = 127;

            // Example: at an angle of 0 the first level is 254, the second about 127, the third 0
            // and the fourth about 127; the byte casts truncate the fractions.
            byte shade1 = (byte)(colmax + colmax * Math.Cos(langle));
            byte shade2 = (byte)(colmax + colmax * Math.Cos(langle + piover));
            byte shade3 = (byte)(colmax + colmax * Math.Cos(langle + pi));
            byte shade4 = (byte)(colmax + colmax * Math.Cos(langle + pi + piover));

            // Render reads each channel back as a separate gray: B for the top face, G for the
            // left, R for the bottom and A for the right.
            return ColorBgra.FromBgraClamped((int)shade1, (int)shade2, (int)shade3, (int)shade4);
        }
        /// <summary>
        /// Brightens all four packed gray levels for the apex end of the faces, in proportion to
        /// the apex height percentage, so taller apexes get lighter tips.
        /// </summary>
        ColorBgra apexshades(ColorBgra edgeshades, double apexH)
        {
            // Example: an apex height of 100 adds 127, and the maximum of 500 adds 635.
            int apadd = (int)(127 * (apexH / 100));

            // Each channel is capped at 255, so an edge level of 200 plus 127 becomes 255.
            int bApe = edgeshades.B + apadd;
            if (bApe > 255) bApe = 255;

            int gApe = edgeshades.G + apadd;
            if (gApe > 255) gApe = 255;

            int rApe = edgeshades.R + apadd;
            if (rApe > 255) rApe = 255;

            int aApe = edgeshades.A + apadd;
            if (aApe > 255) aApe = 255;

            // Repacks the capped levels in the same channel order.
            return ColorBgra.FromBgraClamped((int)bApe, (int)gApe, (int)rApe, (int)aApe);
        }

        /// <summary>
        /// Darkens the four packed levels for the nadir end of the trail in proportion to distrat,
        /// so farther cells start their trails darker.
        /// </summary>
        ColorBgra nadishades(ColorBgra edgeshades, double distrat)
        {
            // distrat is the cell's distance divided by the largest distance, between 0 and 1, so
            // the amount subtracted is 0..127; for example, 0.5 gives 63.
            byte nadsub = (byte)(127 * distrat);

            // Each channel is held at no less than 0, so a level of 40 minus 63 becomes 0.
            int bNad = edgeshades.B - nadsub;
            if (bNad < 0) bNad = 0;

            int gNad = edgeshades.G - nadsub;
            if (gNad < 0) gNad = 0;

            int rNad = edgeshades.R - nadsub;
            if (rNad < 0) rNad = 0;

            int aNad = edgeshades.A - nadsub;
            if (aNad < 0) aNad = 0;

            // The repacked levels keep the same B, G, R, A face mapping.
            return ColorBgra.FromBgraClamped((int)bNad, (int)gNad, (int)rNad, (int)aNad);
        }
        #endregion



        // Heart of the whole deal. Does all processing here.
        #region Render loop

        void Render(Surface dest, Surface src, Rectangle rect)
        {
            // The generator is rebuilt on every render, so the same settings give the same layout.
            // The seed mixes the instance ticks, the reseed count shifted into bits 16..23, and the
            // selection origin.
            RandomNumber = new Random(instanceSeed ^ (randomSeed << 16) ^ (rect.X << 8) ^ rect.Y);

            // The grid layout and the nadir and light points use the bounding box of the current
            // selection, while rect is used for the seed, the clearing and the clipping.
            Rectangle sel = this.EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            int top = sel.Top;
            int bot = sel.Bottom;
            int left = sel.Left;
            int right = sel.Right;

            // Height and width of the selection box in pixels; every cell-count and mapping
            // calculation below derives from them.
            int hei = bot - top;
            int wid = right - left;
            // wid / 2 is integer division before the conversion to double, so an odd extent of 401
            // gives 200.
            double halwid = wid / 2;
            // Like halwid, this is truncated before conversion, so odd extents lose half a pixel.
            double halhei = hei / 2;

            // The selection area in square pixels is divided among the requested cells to find the
            // grid pitch.
            double selarea = hei * wid;
            // shadaba is the shade weight, 0..1, and shadabb is its complement; shad -50 gives 0.5
            // and 0.5.
            double shadaba = Math.Abs(shad / 100);
            double shadabb = 1 - shadaba;

            //ASSIGN VARIABLES
            double posranratio = posrand / 100;
            // Each randomness setting becomes a weight and its complement, so a result blends a
            // regular value with a random one; posrand 25 gives 0.25 random and 0.75 regular.
            double posranrati = 1 - posranratio;

            double sizeranratio = sizerand / 100;
            double sizeranrati = 1 - sizeranratio;

            double aperanratio = apexHrand / 100;
            double aperanrati = 1 - aperanratio;

            // The apex percentage as a fraction; 100 gives 1.
            float apeH = (float)(apexH / 100);

            //create box grid
            int uncount = cellnum; // Requested number of cells, replaced below by the number that fits the grid
            // Area per requested cell; for a 400 by 300 selection and 1200 cells this is 100.
            double canceleqgrid = selarea / uncount; // This, along with the next two, are used to find what the size of each cell should originally be
            // The side of a square with that area gives the grid pitch, 10 in that example.
            double gwidth = Math.Sqrt(canceleqgrid); // Width and height are computed for every cell
            // The rounded pitch places the cell centers, while the unrounded pitch sets the counts
            // and the cell size.
            int width = (int)(gwidth + 0.5); // This is now the cell width

            // Adding one before truncating gives an extra column; in the example 400 / 10 + 1
            // gives 41 columns.
            int boxnumw = (int)(wid / gwidth + 1);  // boxnumw is number of cells across
            int boxnumh = (int)(hei / gwidth + 1);  // boxnumh is number of cells down
            // In the example, 41 columns times 31 rows gives 1271 cells instead of the 1200
            // requested.
            uncount = boxnumw * boxnumh; // This now is the adjusted number of cells

            // The half-side of a cell: size 100 with pitch 10 gives 5, so the square's side equals
            // the pitch.
            float size = (float)((this.size * gwidth) / 200); // Overall scaling up of cell size

            // Cleared pixels are fully transparent, so areas with no cell show nothing over the
            // original.
            ColorBgra picblack = ColorBgra.Transparent;

            // Set up the drawing layer and start drawing
            dest.Clear(rect, picblack); // Clear drawing area (destination surface)

            #region Find Nadir and Light Pos
            // Maps the light vector onto the selection: with left 0 and halwid 200, an X of -1
            // gives 0, 0 gives 200 and 1 gives 400.
            float lX = (float)lightpos.First;
            float lY = (float)lightpos.Second;
            float lightrefX = (float)(left + ((lX + 1) * halwid));
            float lightrefY = (float)(top + ((lY + 1) * halhei));
            PointF lightref = new PointF(lightrefX, lightrefY);

            bool lightoffim = false;

            // Only a coordinate at exactly ±2, the edge of the property range, counts as light
            // from outside the image; any other value is treated as a point light.
            if (Math.Abs(lX) == 2 || Math.Abs(lY) == 2)
            {
                lightoffim = true;
            }

            // Despite the names, piover holds π and pi holds π/2. The code below uses pi as a
            // quarter-turn offset.
            double piover = Math.PI;
            double pi = piover / 2;

            // Angle of the light vector plus a quarter turn. When lightoffim is true every cell
            // uses this one angle, which gives parallel light; otherwise it is replaced for each
            // cell.
            double langle = Math.Atan2(lightpos.Second, lightpos.First) + pi;

            // The nadir vector is mapped onto the selection in the same way as the light.
            float nadX = (float)nadpos.First;
            float nadY = (float)nadpos.Second;
            float nadirrefX = (float)(left + ((nadX + 1) * halwid));
            float nadirrefY = (float)(top + ((nadY + 1) * halhei));
            // Direction of the nadir vector, used as the apex direction for every cell when noVP
            // is true.
            double nangle = Math.Atan2(nadpos.Second, nadpos.First);

            // At the exact center atan2 gives 0, so the direction is set to a quarter turn
            // instead. That points the offset straight down, which moves each apex up.
            if (nadX == 0 && nadY == 0) // If at dead center
            {
                nangle = pi;
            }

            PointF nadirref = new PointF(nadirrefX, nadirrefY);

            // Trail triangles are drawn toward the nadir point; with parallel apex offsets that
            // point is not used, so the trail is turned off.
            if (noVP == true)
            {
                trail2N = false; // Can't force trail to nadir without a direction
            }
            #endregion

            #region Crystal grid generator
            // A cell is drawn only where the sampled alphas are above this value, so faces stay
            // off transparent or feathered parts of the image.
            int alpcutoff = 240; // Only cells whose sampled colors are more opaque than this are drawn

            //Initialize randoms
            int[,] randmap = new int[uncount, 4];
            // One row per cell with four random values, drawn in the same order every time, so a
            // given seed always gives the same cells the same values.
            int rm;
            for (rm = 0; rm < uncount; rm++)
            {
                // Column 0 lies in 0..hei-1 and is used as a Y offset; column 1 lies in 0..wid-1
                // and is used as an X offset.
                randmap[rm, 0] = RandomNumber.Next(hei); // Random Y movement
                // Column 1 is a random X offset within the selection width.
                randmap[rm, 1] = RandomNumber.Next(wid); // Random X movement
                // Random values from 0 to 999 are later divided by 500, giving factors from 0 to
                // just under 2.
                randmap[rm, 2] = RandomNumber.Next(1000); // Random size value
                randmap[rm, 3] = RandomNumber.Next(1000); // Random apex height value
            }

            //initialize array for storage
            float[,] memout = new float[uncount, 3];
            // Cells are numbered row by row, and the same index links a cell's random values in
            // randmap to its stored distance and center in memout.
            int memo = 0; // For use as unique identifier in memout array

            // Any real distance replaces this starting minimum on the first cell.
            float mincen = 10000f; // Starting value which will probably never be reached
            float maxcen = 0f;

            //create grid and track distances
            int ichor, machisme;
            float vlar, clus, vgert, capicolo, thisdist;

            // Rows and columns count from 1, so with no position randomness the first center lies
            // one pitch in from the top-left corner, at left + 10 and top + 10 in the example.
            for (ichor = 1; ichor < boxnumh + 1; ichor++)
            {
                for (machisme = 1; machisme < boxnumw + 1; machisme++)
                {
                    // The random Y and X offsets for this cell, which are blended in according to
                    // position randomness.
                    vlar = randmap[memo, 0];
                    clus = randmap[memo, 1];

                    //temp values to perform location randomization
                    vgert = (float)(top + ((ichor * width) * posranrati + vlar * posranratio)); // First half of statement creates normal grid, second half adds randomness

                    // X counterpart of the row position; with posrand 50, column 3 at pitch 10 and
                    // a random X of 120 the center is left + 15 + 60.
                    capicolo = (float)(left + ((machisme * width) * posranrati + clus * posranratio)); // ^^

                    // distance from the cell center to the nadir
                    thisdist = (float)Math.Sqrt(((vgert - nadirref.Y) * (vgert - nadirref.Y) + (capicolo - nadirref.X) * (capicolo - nadirref.X)));

                    // The smallest and largest distances bound the drawing loop and scale the size
                    // bias, apex height and nadir shading.
                    if (thisdist < mincen) mincen = thisdist; // Find min distance from any point in grid to nadir
                    if (thisdist > maxcen) maxcen = thisdist; // Find max distance

                    // Column 0 holds the distance, and columns 1 and 2 hold the center's X and Y.
                    memout[memo, 0] = thisdist; // Store in array
                    memout[memo, 1] = capicolo; // Also store the cell center
                    memout[memo, 2] = vgert;

                    // Advancing the index here keeps it in step with the randmap rows filled
                    // earlier.
                    memo++;
                }
            }
            #endregion

            #region Painting time

            //Create drawing area on the destination surface, clipped to the selection bounds
            RenderArgs ra = new RenderArgs(dest);
            // A GDI+ Graphics object drawing onto the destination surface.
            Graphics pictime = ra.Graphics;
            // Clipping keeps every fill inside the selection's bounding box, even when withinS is
            // false and cells extend past it.
            pictime.SetClip(rect);
            // Anti-aliasing smooths the diagonal edges where faces meet.
            pictime.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            // Colors sampled from the source and the gradient colors of each face
            Color nillcol = System.Drawing.Color.Red;
            // Each color starts as red but is overwritten for every cell before it is read.
            Color abacus = nillcol;
            Color bacchus = nillcol;
            Color cassandra = nillcol;
            Color donnabob = nillcol;
            Color ebenezerrr = nillcol;

            // Gradient end colors: the first four are for the apex end of each face, the last four
            // for the edge end.
            Color frusgrad = nillcol;
            Color wordlegrad = nillcol;
            Color quenyagrad = nillcol;
            Color adgebragrad = nillcol;
            Color nillcolgrad = nillcol;
            Color abacusgrad = nillcol;
            Color bacchusgrad = nillcol;
            Color cassandragrad = nillcol;

            // Point pairs
            PointF centmid = new PointF(0f, 0f);
            // Holds the apex point of the current cell.
            PointF celclock = new PointF(0f, 0f);

            // Corners of the cell
            PointF frus = new PointF(0f, 0f);
            // These are reassigned for each drawn cell: frus is top-left, adgebra top-right,
            // wordle bottom-left and quenya bottom-right, with Y increasing downward.
            PointF adgebra = new PointF(0f, 0f);
            PointF wordle = new PointF(0f, 0f);
            PointF quenya = new PointF(0f, 0f);

            // Edge midpoints toward the apex
            PointF handerson = new PointF(0f, 0f);
            // These lie one pixel outside each edge, aligned with the apex, and serve as the far
            // ends of the face gradients.
            PointF igloopasaurus = new PointF(0f, 0f);
            PointF jackross = new PointF(0f, 0f);
            PointF kangaloodar = new PointF(0f, 0f);

            // Edge points toward the nadir
            PointF lxyxylaaaaax = new PointF(0f, 0f);
            // These lie one pixel inside each edge, aligned with the nadir, and serve as the far
            // ends of the trail gradients.
            PointF mangopenx = new PointF(0f, 0f);
            PointF noshoshosho = new PointF(0f, 0f);
            PointF oklahomacilee = new PointF(0f, 0f);

            // Faces of the facet
            PointF[] plaque = new PointF[3];
            // Each triangle is the apex plus two corners of one edge; the arrays are reused for
            // every cell.
            PointF[] decca = new PointF[3];
            PointF[] bangladesh = new PointF[3];
            PointF[] smart = new PointF[3];

            //For the Nadir
            PointF[] nounours = new PointF[3];
            // Each trail triangle is the nadir plus two corners of one edge.
            PointF[] firkin = new PointF[3];
            PointF[] kilkin = new PointF[3];
            PointF[] squirkin = new PointF[3];
            #endregion


            #region Drawing Loop

            // Despite the names, condensedmax is the truncated smallest distance and condensedmin
            // the truncated largest; with 3.7 and 250.2 the loop runs from 250 down to 3.
            int condensedmax = (int)mincen;
            int condensedmin = (int)maxcen;

            // Draw from the farthest cells to the nearest ones
            for (int dist = condensedmin; dist > condensedmax - 1; dist--)
            {
                // Cancellation is checked once per distance step; on cancel the render arguments
                // are released and whatever has been drawn so far stays in destSurface.
                if (IsCancelRequested) { ra.Dispose(); return; }

                // Every step scans all cells, so the work grows with the number of distance steps
                // times the number of cells.
                for (memo = 0; memo < uncount; memo++)
                {
                    // Per-cell size and apex factors from 0 to just under 2.
                    float tgfish = randmap[memo, 2] / 500f;
                    float polish = randmap[memo, 3] / 500f;

                    float celldist = memout[memo, 0];

                    // Half-open one-pixel bands give each cell exactly one step; a distance of
                    // 12.4 is drawn when dist is 12.
                    if (celldist >= dist && celldist < dist + 1)
                    {
                        //centmid is the cell center
                        centmid = new PointF(memout[memo, 1], memout[memo, 2]);

                        //half side of the cell
                        float germ = (float)((size * sizeranrati) + (tgfish * size * sizeranratio));
                        // Example: a half-side of 5 with size randomness 50 and a factor of 1.5
                        // gives 2.5 + 3.75 = 6.25.
                        float radius = germ;

                        // With a positive bias the growth is largest at distance 0; at bias 100 a
                        // cell at the nadir reaches five times germ, and a cell at the largest
                        // distance keeps germ.
                        if (sizebias > 0)
                        {
                            radius = (float)(germ + (4 * germ) * (sizebias / 100) * ((double)(maxcen - dist) / maxcen));
                        }
                        if (sizebias < 0)
                        {
                            // A negative bias reverses this: growth rises with distance, so at
                            // bias -100 the farthest cell reaches five times germ.
                            radius = (float)(germ + (4 * germ) * (sizebias / -100) * ((double)dist / maxcen));
                        }
                        if (radius < 0) // To stop crazy cells
                        {
                            radius = 0;
                        }


                        // The apex offset before distance scaling; a half-side of 5 at apex height
                        // 100 gives 15.
                        float hgt = radius * apeH * 3;

                        // If there is a vanishing point
                        if (noVP == false)
                        {
                            // With a vanishing point, each cell's direction points from its center
                            // toward the nadir.
                            nangle = Math.Atan2(nadirref.Y - centmid.Y, nadirref.X - centmid.X);
                            // Scaling by the distance ratio gives cells near the nadir shorter
                            // offsets; 15 at half the largest distance becomes 7.5.
                            hgt = (float)(hgt * ((double)dist / maxcen));
                        }

                        //apex offset with some randomness
                        float apexlen = (float)((hgt * aperanrati) + polish * hgt * aperanratio);

                        // The offset vector has length apexlen along nangle.
                        float curarcx = (float)(Math.Cos(nangle) * apexlen);
                        float curarcy = (float)(Math.Sin(nangle) * apexlen);

                        // Subtracting the vector moves the apex away from the nadir; with the
                        // nadir directly below, an offset of 7.5 puts the apex 7.5 pixels above
                        // the center.
                        celclock = new PointF(centmid.X - curarcx, centmid.Y - curarcy);

                        //check to make sure that the center, radius and apex are all within selection
                        bool keepall = false;
                        // All comparisons are strict, so a square or apex touching the selection's
                        // bounding edge counts as outside.
                        if (centmid.X - radius > left && centmid.X + radius < right && centmid.Y - radius > top && centmid.Y + radius < bot
                      && celclock.X > left && celclock.X < right && celclock.Y > top && celclock.Y < bot)
                        {
                            keepall = true;
                        }
                        // With withinS off every cell is kept; clipping still confines the drawing
                        // to the selection bounds.
                        if (withinS == false)
                        {
                            keepall = true;
                        }



                        //BEGIN DRAWING

                        if (keepall == true)
                        {
                            //Corners of the cell
                            frus = new PointF(centmid.X - radius, centmid.Y - radius);
                            // The square spans radius on each side of the center.
                            wordle = new PointF(centmid.X - radius, centmid.Y + radius);
                            quenya = new PointF(centmid.X + radius, centmid.Y + radius);
                            adgebra = new PointF(centmid.X + radius, centmid.Y - radius);

                            //Colors in each of 4 compass directions, plus center and apex
                            //we use bilinear to avoid bad color errors
                            nillcol = src.GetBilinearSampleClamped(centmid.X, frus.Y).ToColor(); // Eg. colors at north
                            // Samples at the west, south and east edge midpoints, to go with the
                            // north one just above; bilinear sampling accepts fractional
                            // coordinates and clamps at the surface border.
                            abacus = src.GetBilinearSampleClamped(frus.X, centmid.Y).ToColor();
                            bacchus = src.GetBilinearSampleClamped(centmid.X, wordle.Y).ToColor();
                            cassandra = src.GetBilinearSampleClamped(adgebra.X, centmid.Y).ToColor();

                            // The center and apex samples feed the apex end of every face
                            // gradient.
                            donnabob = src.GetBilinearSampleClamped(centmid.X, centmid.Y).ToColor(); // Colors at center
                            ebenezerrr = src.GetBilinearSampleClamped(celclock.X, celclock.Y).ToColor(); // Colors at the apex
                            // An apex sample that is fully transparent falls back to the center
                            // color.
                            if (ebenezerrr.A == 0)
                            {
                                ebenezerrr = Color.FromArgb((int)donnabob.R, (int)donnabob.G, (int)donnabob.B); // If at absoluetly border, need center color but can't have alpha be affected
                            }

                            bool buildup = false;
                            // The apex must be over nearly opaque pixels unless apexes are allowed
                            // outside the object.
                            if (ebenezerrr.A > alpcutoff || apeoffobj == true)
                            {
                                buildup = true;
                            }

                            // All four edge samples must also pass the cutoff, so cells
                            // overlapping transparent areas are skipped completely.
                            if (nillcol.A > alpcutoff && abacus.A > alpcutoff && bacchus.A > alpcutoff && cassandra.A > alpcutoff)
                            {
                                if (buildup == true)
                                {
                                    //Find 4 edge midpoints
                                    handerson = new PointF(celclock.X, frus.Y - 1);
                                    // Together with handerson above, these lie one pixel outside
                                    // the left, bottom and right edges, aligned with the apex.
                                    igloopasaurus = new PointF(frus.X - 1, celclock.Y);
                                    jackross = new PointF(celclock.X, wordle.Y + 1);
                                    kangaloodar = new PointF(quenya.X + 1, celclock.Y);

                                    //point pairs for the facet's faces
                                    plaque[0] = celclock;
                                    // Top face: apex, top-right and top-left corners; decca, smart
                                    // and bangladesh below are the left, bottom and right faces.
                                    plaque[1] = adgebra;
                                    plaque[2] = frus;

                                    decca[0] = celclock;
                                    decca[1] = frus;
                                    decca[2] = wordle;

                                    smart[0] = celclock;
                                    smart[1] = wordle;
                                    smart[2] = quenya;

                                    bangladesh[0] = celclock;
                                    bangladesh[1] = quenya;
                                    bangladesh[2] = adgebra;

                                    //Edge points for the trails to nadir
                                    lxyxylaaaaax = new PointF(nadirref.X, frus.Y + 1);
                                    // Together with the top-edge point above, these are one pixel
                                    // inside the left, bottom and right edges, aligned with the
                                    // nadir.
                                    mangopenx = new PointF(frus.X + 1, nadirref.Y);
                                    noshoshosho = new PointF(nadirref.X, wordle.Y - 1);
                                    oklahomacilee = new PointF(quenya.X - 1, nadirref.Y);

                                    // Trail triangles pair the nadir with the top edge here;
                                    // firkin, squirkin and kilkin take the left, bottom and right
                                    // edges.
                                    nounours[0] = nadirref;
                                    nounours[1] = frus;
                                    nounours[2] = adgebra;

                                    firkin[0] = nadirref;
                                    firkin[1] = wordle;
                                    firkin[2] = frus;

                                    squirkin[0] = nadirref;
                                    squirkin[1] = quenya;
                                    squirkin[2] = wordle;

                                    kilkin[0] = nadirref;
                                    kilkin[1] = adgebra;
                                    kilkin[2] = quenya;

                                    // For a point light, each cell takes its own angle toward the
                                    // light plus a quarter turn, so faces turned toward the light
                                    // differ from cell to cell.
                                    if (lightoffim == false)
                                    {
                                        langle = Math.Atan2(lightref.Y - centmid.Y, lightref.X - centmid.X) + pi;
                                    }

                                    // Create shading values
                                    ColorBgra cBGRa = edgeshades(langle);

                                    // Each packed channel becomes an opaque gray: B for the top
                                    // face, G for the left, R for the bottom, A for the right.
                                    var wallshades = System.Drawing.Color.FromArgb(255, cBGRa.B, cBGRa.B, cBGRa.B);
                                    var floorshades = System.Drawing.Color.FromArgb(255, cBGRa.G, cBGRa.G, cBGRa.G);
                                    var roofshades = System.Drawing.Color.FromArgb(255, cBGRa.R, cBGRa.R, cBGRa.R);
                                    var ceilshades = System.Drawing.Color.FromArgb(255, cBGRa.A, cBGRa.A, cBGRa.A);

                                    ColorBgra aBGRa = apexshades(cBGRa, apexH);

                                    // Brightened grays for the apex end of each face, in the same
                                    // channel order.
                                    var lapexresh = System.Drawing.Color.FromArgb(255, aBGRa.B, aBGRa.B, aBGRa.B);
                                    var rapexresg = System.Drawing.Color.FromArgb(255, aBGRa.G, aBGRa.G, aBGRa.G);
                                    var topexresr = System.Drawing.Color.FromArgb(255, aBGRa.R, aBGRa.R, aBGRa.R);
                                    var sapexresa = System.Drawing.Color.FromArgb(255, aBGRa.A, aBGRa.A, aBGRa.A);

                                    // The cell's distance as a fraction of the largest distance;
                                    // the farthest cell gets 1 and so the strongest darkening.
                                    double frhr = celldist / maxcen;
                                    ColorBgra nBGRa = nadishades(cBGRa, frhr);
                                    // Darkened grays for the nadir end of each trail triangle,
                                    // again B top, G left, R bottom, A right.
                                    var lnadre = System.Drawing.Color.FromArgb(255, nBGRa.B, nBGRa.B, nBGRa.B);
                                    var rnadre = System.Drawing.Color.FromArgb(255, nBGRa.G, nBGRa.G, nBGRa.G);
                                    var snadre = System.Drawing.Color.FromArgb(255, nBGRa.R, nBGRa.R, nBGRa.R);
                                    var anadre = System.Drawing.Color.FromArgb(255, nBGRa.A, nBGRa.A, nBGRa.A);

                                    // Decide which blend mode to use for shading
                                    if (shad >= 0)
                                    {
                                        //mixcol mixes the source color with the shade
                                        frusgrad = mixcol(ebenezerrr, lapexresh, shadaba, shadabb);
                                        // Apex-end colors mix the apex sample with the brightened
                                        // gray; with shad 0 the shade weight is 0 and the sample
                                        // passes through unchanged.
                                        wordlegrad = mixcol(ebenezerrr, rapexresg, shadaba, shadabb);
                                        quenyagrad = mixcol(ebenezerrr, topexresr, shadaba, shadabb);
                                        adgebragrad = mixcol(ebenezerrr, sapexresa, shadaba, shadabb);

                                        //nillcol is the color selected from the north position, etc
                                        nillcolgrad = mixcol(nillcol, wallshades, shadaba, shadabb);
                                        // Edge-end colors mix each edge's sample with that
                                        // direction's gray, so west goes with G and the left face.
                                        abacusgrad = mixcol(abacus, floorshades, shadaba, shadabb);
                                        bacchusgrad = mixcol(bacchus, roofshades, shadaba, shadabb);
                                        cassandragrad = mixcol(cassandra, ceilshades, shadaba, shadabb);
                                    }
                                    else if (shad < 0)
                                    {
                                        //overlaymix uses the Overlay blend mode to mix true color with the shade
                                        frusgrad = overlaymix(ebenezerrr, lapexresh, shadabb, shadaba);
                                        // The arguments follow overlaymix's order, so the shade
                                        // weight lands in icolrat and becomes the shade's alpha.
                                        wordlegrad = overlaymix(ebenezerrr, rapexresg, shadabb, shadaba);
                                        quenyagrad = overlaymix(ebenezerrr, topexresr, shadabb, shadaba);
                                        adgebragrad = overlaymix(ebenezerrr, sapexresa, shadabb, shadaba);

                                        // Edge-end colors for the overlay path, pairing samples
                                        // and grays as in the mix path.
                                        nillcolgrad = overlaymix(nillcol, wallshades, shadabb, shadaba);
                                        abacusgrad = overlaymix(abacus, floorshades, shadabb, shadaba);
                                        bacchusgrad = overlaymix(bacchus, roofshades, shadabb, shadaba);
                                        cassandragrad = overlaymix(cassandra, ceilshades, shadabb, shadaba);
                                    }

                                    #region Nadir Trail
                                    //nadtrail code, just 4 triangles from the cell edges to nadir with gradients
                                    if (trail2N == true)
                                    {
                                        //nadir above the cell
                                        if (nadirref.Y < frus.Y && Math.Abs(lxyxylaaaaax.Y - nadirref.Y) > 1)
                                        {
                                            // Top trail: triangle from the nadir to the top edge,
                                            // shaded from the darkened gray at the nadir to the
                                            // north edge color. It is drawn only when the nadir is
                                            // above the cell and more than a pixel from the
                                            // gradient's far point, so the two gradient points
                                            // never coincide.
                                            using (System.Drawing.Drawing2D.GraphicsPath nachos =
                                            new System.Drawing.Drawing2D.GraphicsPath())
                                            {
                                                nachos.StartFigure();
                                                nachos.AddLines(nounours);
                                                nachos.CloseFigure();

                                                using (System.Drawing.Drawing2D.LinearGradientBrush tequila
                                                     = new System.Drawing.Drawing2D.LinearGradientBrush(nadirref, lxyxylaaaaax,
                                                                                                     lnadre,
                                                                                                     nillcolgrad))
                                                {

                                                    pictime.FillPath(tequila, nachos);
                                                    // Strokes the triangle's outline with the same
                                                    // gradient after the fill.
                                                    pictime.DrawPath(new Pen(tequila), nachos);
                                                }
                                            }
                                        }

                                        //nadir left of the cell
                                        if (nadirref.X < frus.X && Math.Abs(mangopenx.X - nadirref.X) > 1)
                                        {
                                            // Left trail: drawn when the nadir is left of the
                                            // cell, running from the nadir to the west edge color.
                                            using (System.Drawing.Drawing2D.GraphicsPath naug =
                                            new System.Drawing.Drawing2D.GraphicsPath())
                                            {
                                                naug.StartFigure();
                                                naug.AddLines(firkin);
                                                naug.CloseFigure();

                                                using (System.Drawing.Drawing2D.LinearGradientBrush aegis
                                                     = new System.Drawing.Drawing2D.LinearGradientBrush(nadirref, mangopenx,
                                                                                                     rnadre,
                                                                                                     abacusgrad))
                                                {

                                                    pictime.FillPath(aegis, naug);
                                                    pictime.DrawPath(new Pen(aegis), naug);

                                                }
                                            }
                                        }

                                        //nadir below the cell
                                        if (nadirref.Y > wordle.Y && Math.Abs(noshoshosho.Y - nadirref.Y) > 1)
                                        {
                                            // Bottom trail: drawn when the nadir is below the
                                            // cell, ending at the south edge color.
                                            using (System.Drawing.Drawing2D.GraphicsPath harry =
                                            new System.Drawing.Drawing2D.GraphicsPath())
                                            {
                                                harry.StartFigure();
                                                harry.AddLines(squirkin);
                                                harry.CloseFigure();

                                                using (System.Drawing.Drawing2D.LinearGradientBrush horserace
                                                     = new System.Drawing.Drawing2D.LinearGradientBrush(nadirref, noshoshosho,
                                                                                                     snadre,
                                                                                                     bacchusgrad))
                                                {

                                                    pictime.FillPath(horserace, harry);
                                                    pictime.DrawPath(new Pen(horserace), harry);

                                                }
                                            }
                                        }

                                        //nadir right of the cell
                                        if (nadirref.X > adgebra.X && Math.Abs(oklahomacilee.X - nadirref.X) > 1)
                                        {
                                            // Right trail: drawn when the nadir is right of the
                                            // cell, ending at the east edge color.
                                            using (System.Drawing.Drawing2D.GraphicsPath tricorn =
                                            new System.Drawing.Drawing2D.GraphicsPath())
                                            {
                                                tricorn.StartFigure();
                                                tricorn.AddLines(kilkin);
                                                tricorn.CloseFigure();

                                                using (System.Drawing.Drawing2D.LinearGradientBrush taken
                                                     = new System.Drawing.Drawing2D.LinearGradientBrush(nadirref, oklahomacilee,
                                                                                                     anadre,
                                                                                                     cassandragrad))
                                                {

                                                    pictime.FillPath(taken, tricorn);
                                                    pictime.DrawPath(new Pen(taken), tricorn);

                                                }
                                            }
                                        }
                                    }

                                    #endregion

                                    #region CrystalCore

                                    //This draws the faces of our facet


                                    //top face
                                    if (celclock.Y > frus.Y && Math.Abs(handerson.Y - celclock.Y) > 1)
                                    {
                                        // The top face is drawn only while the apex lies below the
                                        // top edge; the gradient runs from the apex color at the
                                        // apex to the north edge color just outside the edge, so
                                        // an apex pushed above the top edge hides this face.
                                        using (System.Drawing.Drawing2D.GraphicsPath beans =
                                            new System.Drawing.Drawing2D.GraphicsPath())
                                        {
                                            beans.StartFigure();
                                            beans.AddLines(plaque);
                                            beans.CloseFigure();

                                            using (System.Drawing.Drawing2D.LinearGradientBrush barclaycuzla
                                                 = new System.Drawing.Drawing2D.LinearGradientBrush(celclock, handerson,
                                                                                                 frusgrad, nillcolgrad))
                                            {

                                                pictime.FillPath(barclaycuzla, beans);
                                                // Stroking the outline with the same gradient also
                                                // colors the rim of the face.
                                                pictime.DrawPath(new Pen(barclaycuzla), beans);
                                            }
                                        }
                                    }

                                    //left face
                                    if (celclock.X > frus.X && Math.Abs(igloopasaurus.X - celclock.X) > 1)
                                    {
                                        // The left face needs the apex to the right of the left
                                        // edge and runs to the west edge color.
                                        using (System.Drawing.Drawing2D.GraphicsPath trucks =
                                            new System.Drawing.Drawing2D.GraphicsPath())
                                        {
                                            trucks.StartFigure();
                                            trucks.AddLines(decca);
                                            trucks.CloseFigure();

                                            using (System.Drawing.Drawing2D.LinearGradientBrush oriole
                                                 = new System.Drawing.Drawing2D.LinearGradientBrush(celclock, igloopasaurus,
                                                                                                 wordlegrad, abacusgrad))
                                            {

                                                pictime.FillPath(oriole, trucks);
                                                pictime.DrawPath(new Pen(oriole), trucks);

                                            }
                                        }
                                    }

                                    //bottom face
                                    if (celclock.Y < wordle.Y && Math.Abs(jackross.Y - celclock.Y) > 1)
                                    {
                                        // The bottom face needs the apex above the bottom edge and
                                        // runs to the south edge color.
                                        using (System.Drawing.Drawing2D.GraphicsPath goosetail =
                                            new System.Drawing.Drawing2D.GraphicsPath())
                                        {
                                            goosetail.StartFigure();
                                            goosetail.AddLines(smart);
                                            goosetail.CloseFigure();

                                            using (System.Drawing.Drawing2D.LinearGradientBrush goose
                                                 = new System.Drawing.Drawing2D.LinearGradientBrush(celclock, jackross,
                                                                                                 quenyagrad, bacchusgrad))
                                            {

                                                pictime.FillPath(goose, goosetail);
                                                pictime.DrawPath(new Pen(goose), goosetail);

                                            }
                                        }
                                    }

                                    //right face
                                    if (celclock.X < adgebra.X && Math.Abs(kangaloodar.X - celclock.X) > 1)
                                    {
                                        // The right face needs the apex to the left of the right
                                        // edge and runs to the east edge color.
                                        using (System.Drawing.Drawing2D.GraphicsPath nkron =
                                            new System.Drawing.Drawing2D.GraphicsPath())
                                        {
                                            nkron.StartFigure();
                                            nkron.AddLines(bangladesh);
                                            nkron.CloseFigure();

                                            using (System.Drawing.Drawing2D.LinearGradientBrush minijupe
                                                 = new System.Drawing.Drawing2D.LinearGradientBrush(celclock, kangaloodar,
                                                                                                 adgebragrad, cassandragrad))
                                            {

                                                pictime.FillPath(minijupe, nkron);
                                                pictime.DrawPath(new Pen(minijupe), nkron);

                                            }
                                        }
                                    }
                                    #endregion
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region Cleanup
            // The Graphics object is released before the render arguments it was taken from.
            pictime.Dispose();
            ra.Dispose();
            #endregion
        }
        #endregion
    }
}
