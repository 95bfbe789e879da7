using StarGlowEffect;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace StarGlowEffect
{
	/// <summary>
	/// Supplies plugin metadata, most of it read from the attributes and version of the assembly
	/// that holds this type, so changing those assembly attributes changes what the host shows.
	/// </summary>
	public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get { return "Effect Author"; }
        }

        /// <summary>
        /// Takes the first AssemblyCopyrightAttribute on the assembly; the [0] index requires the
        /// assembly to declare that attribute.
        /// </summary>
        public string Copyright
        {
            get { return ((System.Reflection.AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false)[0]).Copyright; }
        }

        public string DisplayName
        {
            get { return ((System.Reflection.AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false)[0]).Product; }
        }

        /// <summary>
        /// Read from the assembly name, so it follows whatever assembly version the build sets.
        /// </summary>
        public Version Version
        {
            get { return GetType().Assembly.GetName().Version; }
        }

        /// <summary>
        /// Returns a new Uri built from a fixed string on every read.
        /// </summary>
        public Uri WebsiteUri
        {
            get { return new Uri("http://www.getpaint.net/redirect/plugins.html"); }
        }
    }
    
    /// <summary>
    /// Links the effect to PluginSupportInfo so the host can show that metadata; this DisplayName
    /// is separate from StaticName, which is the name passed to the base constructor.
    /// </summary>
    [PluginSupportInfo(typeof(StarGlowEffect.PluginSupportInfo), DisplayName = "StarGlow")]
	public class StarGlowEffectPlugin : PropertyBasedEffect
	{
        /// <summary>
        /// Effect name passed to the base constructor; the help content set in
        /// OnCustomizeConfigUIWindowProperties uses the same text as a separate literal.
        /// </summary>
        public static string StaticName
		{
		    get
		    {
		        return "Star Glow";
            }
		}
		
		/// <summary>
		/// Loads the embedded resource "StarGlow.png" looked up relative to this type's namespace,
		/// creating a new Bitmap on each read; the image must be embedded under that name for the
		/// constructor call to succeed.
		/// </summary>
		public static Image StaticIcon
		{
		    get
		    {
		        return new Bitmap(typeof(StarGlowEffectPlugin), "StarGlow.png");
		    }
		}

        /// <summary>
        /// Keys that tie each property to its UI control and to the token lookup in
        /// OnSetRenderInfo; Amount1 to Amount3 are integers and the rest booleans, and each key
        /// must be used with the same property class in all three places.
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
                Amount11,
                Amount12,
                Amount13,
                Amount14,
                Amount15
            }

        /// <summary>
        /// Registers the effect under the Stylize submenu; EffectFlags.Configurable makes the host
        /// open the settings dialog built from the property collection.
        /// </summary>
        public StarGlowEffectPlugin() : base(StaticName, StaticIcon, SubmenuNames.Stylize, EffectFlags.Configurable)
		{		
		}

        /// <summary>
        /// Declares every setting with its default and, for integers, its inclusive range; the
        /// defaults match the field initializers below, so the fields hold the same values before
        /// the first token is applied.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {   
            List<Property> props = new List<Property>();
            // Amount1 and Amount2 bound the channel average, 0 to 255, that a pixel must have to
            // count; Render swaps them when Amount1 is larger, so either order gives the same
            // range.
            props.Add(new Int32Property(PropertyNames.Amount1, 220, 0, 255));
            props.Add(new Int32Property(PropertyNames.Amount2, 255, 0, 255));
            // Amount3 is both the ray length and the weight of the centre pixel; at its default of
            // 40 the rays reach 39 pixels out and the diagonals 31.
            props.Add(new Int32Property(PropertyNames.Amount3, 40, 0, 100));
            // Amount4, Amount5 and Amount6 select red, green and blue for the average; with all
            // three off Render copies every pixel unchanged.
            props.Add(new BooleanProperty(PropertyNames.Amount4, true));
            props.Add(new BooleanProperty(PropertyNames.Amount5, true));
            props.Add(new BooleanProperty(PropertyNames.Amount6, true));
            props.Add(new BooleanProperty(PropertyNames.Amount7, true));
            // Amount8, Amount10, Amount12 and Amount14 are the diagonals and all start off, so by
            // default only the four straight rays are sampled.
            props.Add(new BooleanProperty(PropertyNames.Amount8, false));
            props.Add(new BooleanProperty(PropertyNames.Amount9, true));
            props.Add(new BooleanProperty(PropertyNames.Amount10, false));
            props.Add(new BooleanProperty(PropertyNames.Amount11, true));
            props.Add(new BooleanProperty(PropertyNames.Amount12, false));
            props.Add(new BooleanProperty(PropertyNames.Amount13, true));
            props.Add(new BooleanProperty(PropertyNames.Amount14, false));
            // Amount15 negates the total adjustment, so matching neighbours darken the pixel
            // instead of lightening it.
            props.Add(new BooleanProperty(PropertyNames.Amount15, false));
            return new PropertyCollection(props);
        }

        /// <summary>
        /// Working copies of the settings, overwritten by OnSetRenderInfo before rendering; Render
        /// reads them but never writes them.
        /// </summary>
        int Amount1 = 220;
        int Amount2 = 255;
        int Amount3 = 40;
        bool Amount4 = true;
        bool Amount5 = true;
        bool Amount6 = true;
        bool Amount7 = true;
        bool Amount8;
        bool Amount9 = true;
        bool Amount10;
        bool Amount11 = true;
        bool Amount12;
        bool Amount13 = true;
        bool Amount14;
        bool Amount15;

        /// <summary>
        /// Starts from the default generated controls and only changes their text; the check boxes
        /// get an empty display name and their label in Description, which is the caption shown
        /// beside each box.
        /// </summary>
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = PropertyBasedEffect.CreateDefaultConfigUI(props);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Mini");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Maxi");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Radius");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.Description, "Red");
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.Description, "Green");
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.Description, "Blue");
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.Description, "Ray Right");
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.Description, "Diag Up-Right");
            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.Description, "Ray Up");
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.Description, "Diag Up-Left");
            configUI.SetPropertyControlValue(PropertyNames.Amount11, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount11, ControlInfoPropertyNames.Description, "Ray Left");
            configUI.SetPropertyControlValue(PropertyNames.Amount12, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount12, ControlInfoPropertyNames.Description, "Diag Down-Left");
            configUI.SetPropertyControlValue(PropertyNames.Amount13, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount13, ControlInfoPropertyNames.Description, "Ray Down");
            configUI.SetPropertyControlValue(PropertyNames.Amount14, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount14, ControlInfoPropertyNames.Description, "Diag Down-Right");
            configUI.SetPropertyControlValue(PropertyNames.Amount15, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount15, ControlInfoPropertyNames.Description, "Black");
            return configUI;
        }

        /// <summary>
        /// Copies every value from the new token into the fields; each GetProperty call must name
        /// the same property class that OnCreatePropertyCollection used for that key. The Mini and
        /// Maxi values are stored in whatever order they arrive, because the swap happens in
        /// Render.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
             Amount1 = newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
            Amount2 = newToken.GetProperty<Int32Property>(PropertyNames.Amount2).Value;
            Amount3 = newToken.GetProperty<Int32Property>(PropertyNames.Amount3).Value;
            Amount4 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount4).Value;
            Amount5 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount5).Value;
            Amount6 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount6).Value;
            Amount7 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount7).Value;
            Amount8 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount8).Value;
            Amount9 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount9).Value;
            Amount10 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount10).Value;
            Amount11 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount11).Value;
            Amount12 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount12).Value;
            Amount13 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount13).Value;
            Amount14 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount14).Value;
            Amount15 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount15).Value;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Add help button to Effect UI
            props[ControlInfoPropertyNames.WindowHelpContent].Value = "Star Glow";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        /// <summary>
        /// Walks the slice of rois from startIndex for length entries and renders each rectangle on
        /// its own; a zero length returns at once.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0) return;
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                // No state is carried from one rectangle to the next, since Render keeps all its
                // working values in locals and reads settings only from the fields.
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        /// <summary>
        /// For each pixel in rect, sums weights from matching pixels. The pixel itself adds
        /// Amount3, and each matching neighbour at distance r adds Amount3 - r along an enabled ray
        /// or (int)(Amount3 * 0.8) - r along an enabled diagonal. Neighbours outside the
        /// selection's bounding rectangle are skipped. The sum, negated when Amount15 is on, is
        /// added to B, G and R. Example: with all channels, range 220..255, radius 40 and all rays
        /// on, a left neighbour at r = 3 averaging 230 adds 37.
        /// </summary>
        void Render(Surface dst, Surface src, Rectangle rect)
        {
            // Distinct zone
            Rectangle selection = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();

            // Fit to 'mini' & max range. Allow inversed range1 & range2
            int iMini = Amount1;
            int iMaxi = Amount2;

            // Example: Mini 250 and Maxi 10 become iMini 10 and iMaxi 250, so the range tests
            // below never see an empty interval because of input order.
            if (iMini > iMaxi) // inversed range
            {
                iMini = Amount2;
                iMaxi = Amount1;
            }

            // Selection bounds
            int left = selection.Left;
            // Rectangle.Right and Bottom are one past the last column and row, which is why the
            // checks below compare with < for them and with >= for left and top.
            int rigth = selection.Right;
            int top = selection.Top;
            int bottom = selection.Bottom;

            // Three components check
            int rgbComp = 0;
            // Assigned separately for rays and diagonals inside the pixel loop; it is never read
            // unless some direction is enabled.
            int radius;

            // Orientations filters
            bool _pureVert = false;
            // These flags pick the sampling path once per call rather than per pixel. _pureVert is
            // set when all four rays are on and _orthoVert when only some are, so at most one of
            // the two holds; _pureHoriz and _orthoHoriz do the same for the diagonals. The all-on
            // paths skip the per-direction flag checks.
            bool _pureHoriz = false;
            bool _orthoVert = false;
            bool _orthoHoriz = false;

            // rgbComp is the divisor for the channel average. When no channel is ticked it stays 0
            // and the whole test block is skipped, leaving adj at 0 so the pixel is copied
            // unchanged.
            if (Amount4)
                rgbComp++;
             // After these three tests rgbComp is 0 to 3, the number of ticked channels, and it
             // serves as the divisor in every average below.
             if (Amount5)
                rgbComp++;
            if (Amount6)
                rgbComp++;

            // All four rays
            if (Amount7 && Amount9 && Amount11 && Amount13)
                _pureVert = true;
            // All four diagonals
            if (Amount8 && Amount10 && Amount12 && Amount14)
                _pureHoriz = true;

            // Some of the rays
            if (!_pureVert)
                if (Amount7 || Amount9 || Amount11 || Amount13)
                    _orthoVert = true;
            // Some of the diagonals
            if (!_pureHoriz)
                if (Amount8 || Amount10 || Amount12 || Amount14)
                    _orthoHoriz = true;

            // Only pixels inside rect are written, but neighbours are read anywhere inside the
            // selection bounds from src, so the output is the same however the work is split into
            // rectangles.
            for (int y = rect.Top; y < rect.Bottom; ++y)
            {
                // Every pixel of rect gets a write, including those left at adj 0 when no channel
                // is ticked.
                for (int x = rect.Left; x < rect.Right; ++x)
                {
                    // In place result var
                    int adj = 0;

                    #region Test That Point
                        // Check all colores around that point for the condition within selected range
                        // Make a loop and make brighter the center point depending on the amount of
                        // these color pixels in the given radius.

                    // Init State
                    if (rgbComp > 0)
                    {
                        // Three base variables
                        int bVal;
                        int gVal;
                        int rVal;

                        int testPt;
                        ColorBgra evalPt;

                        // curRad starts as Amount3 so the centre pixel gets the largest weight;
                        // the loops below overwrite it with smaller tapered weights.
                        int curRad = Amount3;
                        // Always test point
                        evalPt = src[x, y];
                        // The sum is at most three bytes, 765, so it cannot overflow before the
                        // division.
                        testPt = 0;
                        bVal = evalPt.B;
                        gVal = evalPt.G;
                        rVal = evalPt.R;

                        // Example: R 230, G 220, B 210 with all channels ticked gives 660 / 3 =
                        // 220, inside the default 220..255; integer division truncates, so a sum
                        // of 659 gives 219 and fails the test.
                        if (Amount6) // Blue
                            testPt += bVal;
                        if (Amount5) // Green
                            testPt += gVal;
                        if (Amount4) // Red
                            testPt += rVal;

                        // Average , rgbComp always > 0 in here
                        testPt = (testPt / rgbComp); 

                        // Is the condition respected
                        if ((testPt >= iMini) && (testPt <= iMaxi))
                            adj += curRad;

                        // Ray Filters
                        #region Rays

                        if (_pureVert)
                        {
                            // Rays use the full Amount3; with a radius of 0 or 1 the loop below
                            // does not run, and only the centre weight can apply.
                            radius = Amount3;
                            // r runs from 1 to radius - 1, so the farthest neighbour examined is
                            // radius - 1 pixels away.
                            for (int r = 1; r < radius; r++)
                            {
                                // The weight drops by one per pixel of distance: at radius 40 it
                                // is 39 at r = 1 and 1 at r = 39, so one direction can add at most
                                // 39 * 40 / 2 = 780.
                                curRad = (radius - r);

                                // Left
                                if ((x - r) >= left)
                                {
                                    // Get Pixel in Selection
                                    evalPt = src[x - r, y];

                                    // Apply bias for radius (tapered
                                    int curPt = 0;

                                    // Three Component Check
                                    bVal = evalPt.B;
                                    gVal = evalPt.G;
                                    rVal = evalPt.R;

                                    // Only the ticked channels enter the sum, just as for the
                                    // centre, so the centre and its neighbours are compared on the
                                    // same kind of average.
                                    if (Amount6) // Blue
                                        curPt += bVal;
                                    if (Amount5) // Green
                                        curPt += gVal;
                                    if (Amount4) // Red
                                        curPt += rVal;

                                    // Average
                                    curPt = curPt / rgbComp; // rgbComp always > 0 in here

                                    // Is the condition respected
                                    if ((curPt >= iMini) && (curPt <= iMaxi))
                                        adj += curRad;
                                }

                                // Right
                                if ((x + r) < rigth)
                                {
                                    // Get Pixel in Selection
                                    evalPt = src[x + r, y];

                                    // Apply bias for radius (tapered
                                    int curPt = 0;

                                    // Three Component Check
                                    bVal = evalPt.B;
                                    // Because rigth is one past the last column, a pixel at x =
                                    // rigth - 1 takes no right-hand sample for any r.
                                    gVal = evalPt.G;
                                    rVal = evalPt.R;

                                    if (Amount6) // Blue
                                        curPt += bVal;
                                    if (Amount5) // Green
                                        curPt += gVal;
                                    if (Amount4) // Red
                                        curPt += rVal;

                                    // Average
                                    curPt = curPt / rgbComp; // rgbComp always > 0 in here

                                    // Is the condition respected
                                    if ((curPt >= iMini) && (curPt <= iMaxi))
                                        adj += curRad;
                                }

                                // Top
                                if ((y - r) >= top)
                                {
                                    // Get Pixel in Selection
                                    evalPt = src[x, y - r];

                                    // Apply bias for radius (tapered
                                    int curPt = 0;

                                    // Three Component Check
                                    bVal = evalPt.B;
                                    // Vertical samples keep column x and move only the row, so
                                    // only the top bound is checked; rows past the edge are
                                    // skipped rather than clamped, so pixels near the edge gain
                                    // less.
                                    gVal = evalPt.G;
                                    rVal = evalPt.R;

                                    if (Amount6) // Blue
                                        curPt += bVal;
                                    if (Amount5) // Green
                                        curPt += gVal;
                                    if (Amount4) // Red
                                        curPt += rVal;

                                    // Average
                                    curPt = curPt / rgbComp; // rgbComp always > 0 in here

                                    // Is the condition respected
                                    if ((curPt >= iMini) && (curPt <= iMaxi))
                                        adj += curRad;
                                }

                                // Bottom
                                if ((y + r) < bottom)
                                {
                                    // Get Pixel in Selection
                                    evalPt = src[x, y + r];

                                    // Apply bias for radius (tapered
                                    int curPt = 0;

                                    // Three Component Check
                                    bVal = evalPt.B;
                                    // With all four rays at radius 40 the rays alone can add 4 *
                                    // 780 = 3120, plus 40 for the centre, well past 255; the clamp
                                    // in the final write saturates the channels.
                                    gVal = evalPt.G;
                                    rVal = evalPt.R;

                                    if (Amount6) // Blue
                                        curPt += bVal;
                                    if (Amount5) // Green
                                        curPt += gVal;
                                    if (Amount4) // Red
                                        curPt += rVal;

                                    // Average
                                    curPt = curPt / rgbComp; // rgbComp always > 0 in here

                                    // Is the condition respected
                                    if ((curPt >= iMini) && (curPt <= iMaxi))
                                        adj += curRad;
                                }
                            }
                        }
                        else if (_orthoVert)
                        {
                            // Used when only some rays are ticked; each block also tests its own
                            // flag, so an unticked direction costs one flag check per r and never
                            // reads src.
                            radius = Amount3;
                            for (int r = 1; r < radius; r++)
                            {
                                // The weights match the all-rays path, so the two paths differ
                                // only in which directions they examine.
                                curRad = (radius - r);

                                // Ray Right: sample to the left
                                if ((Amount7) && ((x - r) >= left))
                                {
                                    // Get Pixel in Selection
                                    evalPt = src[x - r, y];

                                    // Apply bias for radius (tapered
                                    int curPt = 0;

                                    // Three Component Check
                                    bVal = evalPt.B;
                                    // Because the pixel takes light from a matching pixel on its
                                    // left, a bright spot's streak extends to its right; each
                                    // direction below likewise samples opposite to the way its ray
                                    // points.
                                    gVal = evalPt.G;
                                    rVal = evalPt.R;

                                    if (Amount6) // Blue
                                        curPt += bVal;
                                    if (Amount5) // Green
                                        curPt += gVal;
                                    if (Amount4) // Red
                                        curPt += rVal;

                                    // Average
                                    curPt = curPt / rgbComp; // rgbComp always > 0 in here

                                    // Is the condition respected
                                    if ((curPt >= iMini) && (curPt <= iMaxi))
                                        adj += curRad;
                                }

                                // Ray Left: sample to the right
                                if ((Amount11) && ((x + r) < rigth))
                                {
                                    // Get Pixel in Selection
                                    evalPt = src[x + r, y];

                                    // Apply bias for radius (tapered
                                    int curPt = 0;

                                    // Three Component Check
                                    bVal = evalPt.B;
                                    // Ray Left takes from the right-hand neighbour, so the streak
                                    // grows leftward from the bright source.
                                    gVal = evalPt.G;
                                    rVal = evalPt.R;

                                    if (Amount6) // Blue
                                        curPt += bVal;
                                    if (Amount5) // Green
                                        curPt += gVal;
                                    if (Amount4) // Red
                                        curPt += rVal;

                                    // Average
                                    curPt = curPt / rgbComp; // rgbComp always > 0 in here

                                    // Is the condition respected
                                    if ((curPt >= iMini) && (curPt <= iMaxi))
                                        adj += curRad;
                                }
  
                                // Ray Down: sample above
                                if ((Amount13) && ((y - r) >= top))
                                {
                                    // Get Pixel in Selection
                                    evalPt = src[x, y - r];

                                    // Apply bias for radius (tapered
                                    int curPt = 0;

                                    // Three Component Check
                                    bVal = evalPt.B;
                                    // Ray Down takes from above, so the streak hangs below the
                                    // source.
                                    gVal = evalPt.G;
                                    rVal = evalPt.R;

                                    if (Amount6) // Blue
                                        curPt += bVal;
                                    if (Amount5) // Green
                                        curPt += gVal;
                                    if (Amount4) // Red
                                        curPt += rVal;

                                    // Average
                                    curPt = curPt / rgbComp; // rgbComp always > 0 in here

                                    // Is the condition respected
                                    if ((curPt >= iMini) && (curPt <= iMaxi))
                                        adj += curRad;
                                }

                                // Ray Up: sample below
                                if ((Amount9) && ((y + r) < bottom))
                                {
                                    // Get Pixel in Selection
                                    evalPt = src[x, y + r];

                                    // Apply bias for radius (tapered
                                    int curPt = 0;

                                    // Three Component Check
                                    bVal = evalPt.B;
                                    // Ray Up takes from below; with only Amount9 and Amount13
                                    // ticked, each bright spot gets a vertical line through it.
                                    gVal = evalPt.G;
                                    rVal = evalPt.R;

                                    if (Amount6) // Blue
                                        curPt += bVal;
                                    if (Amount5) // Green
                                        curPt += gVal;
                                    if (Amount4) // Red
                                        curPt += rVal;

                                    // Average
                                    curPt = curPt / rgbComp; // rgbComp always > 0 in here

                                    // Is the condition respected
                                    if ((curPt >= iMini) && (curPt <= iMaxi))
                                        adj += curRad;
                                }
                            }
                        }

                        #endregion

                        #region Diagonals

                        // This is a separate if and not an else of the ray block, so diagonal
                        // weights add on top of the ray weights for the same pixel.
                        if (_pureHoriz)
                        {
                            // The diagonal reach is 80 percent of Amount3, truncated: 40 gives 32,
                            // 5 gives 4, and 1 gives 0, which turns the diagonals off.
                            radius = (int)(Amount3 * 0.8);
                            // With radius 32 the loop covers r = 1..31, and each step of r moves r
                            // pixels along both axes.
                            for (int r = 1; r < radius; r++)
                            {
                                // At radius 32 the weights run from 31 down to 1, so one diagonal
                                // adds at most 496 and all four together 1984.
                                curRad = (radius - r);

                                // Top-Left
                                if (((x - r) >= left) && ((y - r) >= top))
                                {
                                    // Get Pixel in Selection
                                    evalPt = src[x - r, y - r];

                                    // Apply bias for radius (tapered
                                    int curPt = 0;

                                    // Three Component Check
                                    bVal = evalPt.B;
                                    // The read above passed both bounds checks, because a diagonal
                                    // step moves x and y together and either axis can leave the
                                    // selection first.
                                    gVal = evalPt.G;
                                    rVal = evalPt.R;

                                    if (Amount6) // Blue
                                        curPt += bVal;
                                    if (Amount5) // Green
                                        curPt += gVal;
                                    if (Amount4) // Red
                                        curPt += rVal;

                                    // Average
                                    curPt = curPt / rgbComp; // rgbComp always > 0 in here

                                    // Is the condition respected
                                    if ((curPt >= iMini) && (curPt <= iMaxi))
                                        adj += curRad;
                                }

                                // Bottom-Right
                                if (((x + r) < rigth) && ((y + r) < bottom))
                                {
                                    // Get Pixel in Selection
                                    evalPt = src[x + r, y + r];

                                    // Apply bias for radius (tapered
                                    int curPt = 0;

                                    // Three Component Check
                                    bVal = evalPt.B;
                                    gVal = evalPt.G;
                                    rVal = evalPt.R;

                                    if (Amount6) // Blue
                                        curPt += bVal;
                                    if (Amount5) // Green
                                        curPt += gVal;
                                    if (Amount4) // Red
                                        curPt += rVal;

                                    // Average
                                    curPt = curPt / rgbComp; // rgbComp always > 0 in here

                                    // Is the condition respected
                                    if ((curPt >= iMini) && (curPt <= iMaxi))
                                        adj += curRad;
                                }

                                // Top-Right
                                if (((x + r) < rigth) && ((y - r) >= top))
                                {
                                    // Get Pixel in Selection
                                    evalPt = src[x + r, y - r];

                                    // Apply bias for radius (tapered
                                    int curPt = 0;

                                    // Three Component Check
                                    bVal = evalPt.B;
                                    gVal = evalPt.G;
                                    rVal = evalPt.R;

                                    if (Amount6) // Blue
                                        curPt += bVal;
                                    if (Amount5) // Green
                                        curPt += gVal;
                                    if (Amount4) // Red
                                        curPt += rVal;

                                    // Average
                                    curPt = curPt / rgbComp; // rgbComp always > 0 in here

                                    // Is the condition respected
                                    if ((curPt >= iMini) && (curPt <= iMaxi))
                                        adj += curRad;
                                }

                                // Bottom-Left
                                if (((x - r) >= left) && ((y + r) < bottom))
                                {
                                    // Get Pixel in Selection
                                    evalPt = src[x - r, y + r];

                                    // Apply bias for radius (tapered
                                    int curPt = 0;

                                    // Three Component Check
                                    bVal = evalPt.B;
                                    // With every direction on at radius 40, the total can reach 40
                                    // + 3120 + 1984 = 5144, which the clamp in the final write
                                    // caps at 255 for each channel.
                                    gVal = evalPt.G;
                                    rVal = evalPt.R;

                                    if (Amount6) // Blue
                                        curPt += bVal;
                                    if (Amount5) // Green
                                        curPt += gVal;
                                    if (Amount4) // Red
                                        curPt += rVal;

                                    // Average
                                    curPt = curPt / rgbComp; // rgbComp always > 0 in here

                                    // Is the condition respected
                                    if ((curPt >= iMini) && (curPt <= iMaxi))
                                        adj += curRad;
                                }
                            }
                        }
                        else if (_orthoHoriz)
                        {
                            // Used when only some diagonals are ticked; the radius is derived
                            // exactly as in the all-diagonals path.
                            radius = (int)(Amount3 * 0.8);
                            for (int r = 1; r < radius; r++)
                            {
                                curRad = (radius - r);

                                // Diag Down-Right: sample top-left
                                if ((Amount14) && ((x - r) >= left) && ((y - r) >= top))
                                {
                                    // Get Pixel in Selection
                                    evalPt = src[x - r, y - r];

                                    // Apply bias for radius (tapered
                                    int curPt = 0;

                                    // Three Component Check
                                    bVal = evalPt.B;
                                    // Diag Down-Right takes light from the top-left, so the streak
                                    // runs down and to the right from the bright source.
                                    gVal = evalPt.G;
                                    rVal = evalPt.R;

                                    if (Amount6) // Blue
                                        curPt += bVal;
                                    if (Amount5) // Green
                                        curPt += gVal;
                                    if (Amount4) // Red
                                        curPt += rVal;

                                    // Average
                                    curPt = curPt / rgbComp; // rgbComp always > 0 in here

                                    // Is the condition respected
                                    if ((curPt >= iMini) && (curPt <= iMaxi))
                                        adj += curRad;
                                }

                                // Diag Up-Left: sample bottom-right
                                if ((Amount10) && ((x + r) < rigth) && ((y + r) < bottom))
                                {
                                    // Get Pixel in Selection
                                    evalPt = src[x + r, y + r];

                                    // Apply bias for radius (tapered
                                    int curPt = 0;

                                    // Three Component Check
                                    bVal = evalPt.B;
                                    // Diag Up-Left reads the pixel to the lower right, so its
                                    // streak climbs up and to the left.
                                    gVal = evalPt.G;
                                    rVal = evalPt.R;

                                    if (Amount6) // Blue
                                        curPt += bVal;
                                    if (Amount5) // Green
                                        curPt += gVal;
                                    if (Amount4) // Red
                                        curPt += rVal;

                                    // Average
                                    curPt = curPt / rgbComp; // rgbComp always > 0 in here

                                    // Is the condition respected
                                    if ((curPt >= iMini) && (curPt <= iMaxi))
                                        adj += curRad;
                                }

                                // Diag Down-Left: sample top-right
                                if ((Amount12) && ((x + r) < rigth) && ((y - r) >= top))
                                {
                                    // Get Pixel in Selection
                                    evalPt = src[x + r, y - r];

                                    // Apply bias for radius (tapered
                                    int curPt = 0;

                                    // Three Component Check
                                    bVal = evalPt.B;
                                    // Diag Down-Left reads up and to the right; a matching pixel
                                    // at (x + r, y - r) adds radius - r.
                                    gVal = evalPt.G;
                                    rVal = evalPt.R;

                                    if (Amount6) // Blue
                                        curPt += bVal;
                                    if (Amount5) // Green
                                        curPt += gVal;
                                    if (Amount4) // Red
                                        curPt += rVal;

                                    // Average
                                    curPt = curPt / rgbComp; // rgbComp always > 0 in here

                                    // Is the condition respected
                                    if ((curPt >= iMini) && (curPt <= iMaxi))
                                        adj += curRad;
                                }

                                // Diag Up-Right: sample bottom-left
                                if ((Amount8) && ((x - r) >= left) && ((y + r) < bottom))
                                {
                                    // Get Pixel in Selection
                                    evalPt = src[x - r, y + r];

                                    // Apply bias for radius (tapered
                                    int curPt = 0;

                                    // Three Component Check
                                    bVal = evalPt.B;
                                    // Each direction flag is tested before the bounds, so an
                                    // unticked diagonal never reads src.
                                    gVal = evalPt.G;
                                    rVal = evalPt.R;

                                    // This is the last direction sampled. When the loop ends, adj
                                    // holds the pixel's full total, which the following code
                                    // negates if Amount15 is on and then adds to each colour
                                    // channel.
                                    if (Amount6) // Blue
                                        curPt += bVal;
                                    if (Amount5) // Green
                                        curPt += gVal;
                                    if (Amount4) // Red
                                        curPt += rVal;

                                    // Average
                                    curPt = curPt / rgbComp; // rgbComp always > 0 in here

                                    // Is the condition respected
                                    if ((curPt >= iMini) && (curPt <= iMaxi))
                                        adj += curRad;
                                }
                            }
                        }

                        #endregion
                    }
                    #endregion

                    // In place result order & pixel access

                    // RGB model

                    ColorBgra pt = src[x, y];

                    // Invert shift (black shift)

                    if (Amount15)
                        adj = -adj;

                    // Alpha is carried over from the source pixel. Each channel is clamped to
                    // 0..255, so a large adj saturates to white (or black when inverted) rather
                    // than wrapping.
                    dst[x, y] = ColorBgra.FromBgra(
                        Int32Util.ClampToByte(pt.B + adj),
                        Int32Util.ClampToByte(pt.G + adj),
                        Int32Util.ClampToByte(pt.R + adj), pt.A);
                }
            }
        }
    }
}
