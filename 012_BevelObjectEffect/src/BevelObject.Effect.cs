/*
 * Adds a coloured bevel along the edges of opaque objects on a mostly transparent layer, as a
 * configurable Paint.NET effect. OnCreatePropertyCollection and OnCreateConfigUI define the
 * options. OnSetRenderInfo copies the options into the Amount fields and calls Render once for the
 * whole selection, which writes into the cached destSurface; OnRender then only copies tiles out
 * of that surface. For each object pixel, Render uses Dist to measure how far the object extends
 * toward the light point and away from it. shape turns those distances into light-side and
 * dark-side weights, and the chosen colours are blended by those weights. A work budget derived
 * from the time-limit option can stop processing early and draw a notice on the output.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;

using System.Drawing.Drawing2D;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;

namespace BevelObjectEffect
{
    /// <summary>
    /// The effect class keeps every option in private fields copied from the property token.
    /// Render, Dist and Aa read those fields directly, so OnSetRenderInfo must assign them before
    /// Render runs.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Bevel Objects")]
    public class BevelObjectEffectPlugin
        : PropertyBasedEffect
    {

        // This region contains the code that Paint.NET uses to identify this adjustment layer
		#region StaticName
		public static string StaticName
		{
		    // The name shown in the menu, also passed to the base constructor.
		    get
				{
		            return "Bevel Objects";
				}
		}
		#endregion

        #region StaticIcon
        /// <summary>
        /// The icon comes from the project's resources and is passed to the base constructor
        /// together with StaticName.
        /// </summary>
        public static Image StaticIcon
        {
            get
            {
                return BevelObject.Properties.Resources.BevelObjectIcon;
            }
        }
        #endregion

        /// <summary>
        /// Holds the full-size rendered result. It is created on the first OnSetRenderInfo with the
        /// destination surface's size, refilled by each Render call, read by OnRender and released
        /// in OnDispose.
        /// </summary>
        private Surface destSurface;
        /// <summary>
        /// Parallel-light flag. When true, Render uses one fixed angle from the selection centre
        /// toward the light point, and Dist no longer stops at the light point.
        /// </summary>
        private bool Amount2;
        /// <summary>
        /// Index of the light-side shape, passed to shape as its choice; it follows the order of
        /// Amount6Options.
        /// </summary>
        private byte Amount6;
        /// <summary>
        /// Index of the dark-side shape, passed to shape as its choice; it follows the order of
        /// Amount9Options.
        /// </summary>
        private byte Amount9;
        /// <summary>
        /// When true, only the bevel colours are output, each with an alpha taken from its bevel
        /// weight, and the rest of the object becomes transparent.
        /// </summary>
        private bool Amount11;

        /// <summary>
        /// Releases the cached result surface on explicit disposal, then lets the base class clean
        /// up.
        /// </summary>
        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                if (destSurface != null)
                {
                    destSurface.Dispose();
                    // Cleared so that a later OnSetRenderInfo call would allocate a fresh surface.
                    destSurface = null;
                }
            }
            base.OnDispose(disposing);
        }

        // The following members contain the renamed types that we want to store
        // the effect property values in.  We'll copy them out of the
        // property collection in OnSetRenderInfo().
		private Pair<double, double> Amount1 = Pair.Create(0.0, -1.0);
        private double Amount3 = 0.5; // tone bias
        private int Amount4 = 20; // depth of bevels
        private ColorBgra Amount5 = ColorBgra.FromBgr(255, 255, 255); // bevel custom colour
        private double Amount7 = 1.0; // bevel colour mix
        private ColorBgra Amount8 = ColorBgra.FromBgr(0, 0, 0);  // bevel custom colour 
        private double Amount10 = 1.0; // mix
        private bool Amount12 = true; // antialias - on by default
        private int Amount13 = 30; // time limit


        /// <summary>
        /// These keys tie each property in the collection to its control and to the value read back
        /// in OnSetRenderInfo, so the same name must be used in all three methods.
        /// </summary>
        public enum PropertyNames
        {
            Amount1, // Position of light source
            Amount2,
            Amount3,
            Amount4,
            Amount5, // light bevel colour
            Amount6, // light bevel shape
            Amount7, // light bevel mix
            Amount8, // dark bevel colours
            Amount9, // bevel shapes
            Amount10, // dark bevel mix
            Amount11,
            Amount12,
            Amount13
        }


        public BevelObjectEffectPlugin()
           : base(StaticName, StaticIcon, "Object", EffectFlags.Configurable)
        {
        }

        /// <summary>
        /// Declares every option with its default, minimum and maximum; these ranges are the only
        /// limits on the values Render later receives.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

			// Light position as a pair from -2 to 2 on each axis. Render maps -1 and 1 to the
			// selection's left/top and right/bottom edges, so the default (0, -1) puts the light
			// at the top middle, and values beyond ±1 place it outside the selection.
			props.Add(new DoubleVectorProperty(PropertyNames.Amount1, Pair.Create(0.0, -1.0), Pair.Create(-2.0, -2.0), Pair.Create(2.0, 2.0)));
			
			props.Add(new BooleanProperty(PropertyNames.Amount2, false));

			// The bias splits the bevel depth between the two sides: the light side gets 1 - value
			// and the dark side gets value. For example, 0.25 with a depth of 20 gives 15 and 5
			// pixels.
			props.Add(new DoubleProperty(PropertyNames.Amount3, 0.5, 0.0, 1.0));

            // Depth in pixels. Zero is a special case in Render that uses the object's full
            // measured width instead.
            props.Add(new Int32Property(PropertyNames.Amount4, 20, 0, 200));

			// Colours are stored as opaque 24-bit integers from 0 to 0xffffff so they can use an
			// Int32 property with a colour wheel. The light side defaults to the current secondary
			// colour with alpha forced to 255.
			props.Add(new Int32Property(PropertyNames.Amount5, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(EnvironmentParameters.SecondaryColor.B,
                                                                                                    EnvironmentParameters.SecondaryColor.G,
                                                                                                    EnvironmentParameters.SecondaryColor.R, 255)), 0, 0xffffff));

			// The enum's order must match the case numbers in shape, because OnSetRenderInfo
			// converts the chosen value to its index.
			props.Add(StaticListChoiceProperty.CreateForEnum<Amount6Options>(PropertyNames.Amount6, Amount6Options.Amount6Option1, false)); // light shape

			props.Add(new DoubleProperty(PropertyNames.Amount7, 1.0, 0.0, 1.0)); // light mix

			// The dark side defaults to the current primary colour, stored the same way.
			props.Add(new Int32Property(PropertyNames.Amount8, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(EnvironmentParameters.PrimaryColor.B,
			                                                                                                    EnvironmentParameters.PrimaryColor.G,
			                                                                                                    EnvironmentParameters.PrimaryColor.R, 255)), 0, 0xffffff)); // dark bevel colour
			
			props.Add(StaticListChoiceProperty.CreateForEnum<Amount9Options>(PropertyNames.Amount9, Amount9Options.Amount9Option1, false)); // dark shape
			
			props.Add(new DoubleProperty(PropertyNames.Amount10, 1.0, 0.0, 1.0)); // dark mix

            props.Add(new BooleanProperty(PropertyNames.Amount11, false));

            props.Add(new BooleanProperty(PropertyNames.Amount12, true));
            // Multiplier for the work budget in Render. The minimum equals the default, so the
            // value can only be raised.
            props.Add(new Int32Property(PropertyNames.Amount13, 30, 30, 500));

            return new PropertyCollection(props);
        }

        /// <summary>
        /// Builds the default controls, then sets labels, step sizes, control types and the names
        /// shown for list entries.
        /// </summary>
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Position of light source");
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementY, 0.01);

            // image of the source layer for the pan control
            Surface image1 = this.EnvironmentParameters.SourceSurface;
            // The source layer is turned into a bitmap and used as the pan control's underlay, so
            // the light point can be placed over the image itself.
            Bitmap testimage = image1.CreateAliasedBitmap();
            ImageResource image = ImageResource.FromImage(testimage);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.StaticImageUnderlay, image); // image for the pan control

            // With an empty display name, the checkbox shows only its description text.
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.Description, "parallel light");
            
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Lightside....................BIAS.....................Darkside");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.UpDownIncrement, 0.01);
            
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "overall depth - if zero uses object's full width");

            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "Light-side colour");
            // The colour wheel edits the integer colour property declared in
            // OnCreatePropertyCollection.
            configUI.SetPropertyControlType(PropertyNames.Amount5, PropertyControlType.ColorWheel);
            
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "Light-side shape");

            // Entry names are set per enum value; they do not change the index that shape
            // receives.
            PropertyControlInfo Control6 = configUI.FindControlForPropertyName(PropertyNames.Amount6);
            Control6.SetValueDisplayName(Amount6Options.Amount6Option1, "convex round");
            Control6.SetValueDisplayName(Amount6Options.Amount6Option2, "inset convex");
            Control6.SetValueDisplayName(Amount6Options.Amount6Option3, "convex bevel");
            Control6.SetValueDisplayName(Amount6Options.Amount6Option4, "convex chamfer");
            Control6.SetValueDisplayName(Amount6Options.Amount6Option5, "double convex");
            Control6.SetValueDisplayName(Amount6Options.Amount6Option6, "convex linear-flat");
            Control6.SetValueDisplayName(Amount6Options.Amount6Option7, "convex flat-linear");
            Control6.SetValueDisplayName(Amount6Options.Amount6Option8, "concave round");
            Control6.SetValueDisplayName(Amount6Options.Amount6Option9, "inset concave");
            Control6.SetValueDisplayName(Amount6Options.Amount6Option10, "flat");

            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, "Light-side mix");
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.UpDownIncrement, 0.01);
            
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "Dark-side colour");
            configUI.SetPropertyControlType(PropertyNames.Amount8, PropertyControlType.ColorWheel);
            
            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, "Dark-side shape");

            PropertyControlInfo Control9 = configUI.FindControlForPropertyName(PropertyNames.Amount9);
            Control9.SetValueDisplayName(Amount9Options.Amount9Option1, "convex round");
            Control9.SetValueDisplayName(Amount9Options.Amount9Option2, "inset convex");
            Control9.SetValueDisplayName(Amount9Options.Amount9Option3, "convex bevel");
            Control9.SetValueDisplayName(Amount9Options.Amount9Option4, "convex chamfer");
            Control9.SetValueDisplayName(Amount9Options.Amount9Option5, "double convex");
            Control9.SetValueDisplayName(Amount9Options.Amount9Option6, "convex linear-flat");
            Control9.SetValueDisplayName(Amount9Options.Amount9Option7, "convex flat-linear");
            Control9.SetValueDisplayName(Amount9Options.Amount9Option8, "concave round");
            Control9.SetValueDisplayName(Amount9Options.Amount9Option9, "inset concave");
            Control9.SetValueDisplayName(Amount9Options.Amount9Option10, "flat");

            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.DisplayName, "Dark-side mix");
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount11, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount11, ControlInfoPropertyNames.Description, "keep only added bevel colours");

            configUI.SetPropertyControlValue(PropertyNames.Amount12, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount12, ControlInfoPropertyNames.Description, "Anti-alias");

            configUI.SetPropertyControlValue(PropertyNames.Amount13, ControlInfoPropertyNames.DisplayName, "maximum time limit - be sure to reset if increased");

            return configUI;
        }

        /// <summary>
        /// Runs whenever the settings change. It copies the token's values into the fields, makes
        /// sure the result surface exists, then renders the whole selection in one pass so that
        /// OnRender only has to copy.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // Get the current property values

            Amount1 = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Amount1).Value;
            Amount2 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount2).Value;
            Amount3 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount3).Value;
            Amount4 = newToken.GetProperty<Int32Property>(PropertyNames.Amount4).Value;
            // FromOpaqueInt32 turns the stored 24-bit integer back into a colour with full alpha.
            Amount5 = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(PropertyNames.Amount5).Value);
            // The enum value is converted to its integer index and narrowed to a byte for shape;
            // the ten options, 0 to 9, fit in a byte.
            Amount6 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount6).Value;
            Amount7 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount7).Value;
            Amount8 = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(PropertyNames.Amount8).Value);
            Amount9 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount9).Value;
            Amount10 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount10).Value;
            Amount11 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount11).Value;
            Amount12 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount12).Value;
            Amount13 = newToken.GetProperty<Int32Property>(PropertyNames.Amount13).Value;

            // need to check the surface is initialised but only need to do it once
            if (destSurface == null)
               {
               // Sized to the destination surface so that Render can write any pixel of the
               // selection at its own image coordinates.
               destSurface = new Surface(dstArgs.Surface.Width, dstArgs.Surface.Height);
               }
            
            // The selection's bounding rectangle limits both the pixels that are processed and the
            // distance walks in Dist.
            Rectangle selection = this.EnvironmentParameters.GetSelection(srcArgs.Surface.Bounds).GetBoundsInt();

            // Render must come after the field assignments above, because it reads those fields
            // directly.
            Render(destSurface, srcArgs.Surface, selection);

            // Call the base implementation. This is required.
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);

        }

        /// <summary>
        /// Sets the dialog's window title text before the base implementation runs.
        /// </summary>
        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Change the effect's window title
            props[ControlInfoPropertyNames.WindowTitle].Value = "Bevel Object"
                               + "                   " + "July 2013"
                    + "     " + "Sample Author";

            base.OnCustomizeConfigUIWindowProperties(props);
        }

        /// <summary>
        /// Copies the already rendered result into the destination tiles.
        /// </summary>
        /// <param name="rois">Array of regions to render as tiles.</param>
        /// <param name="startIndex">Start index of rectangles in the array to render.</param>
        /// <param name="length">Number of rectangles to render.</param>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // Do nothing for 0-length ROIs
            if (length == 0)
            {
                return;
            }

            // Tiles are copied from the surface that Render filled in OnSetRenderInfo; no pixel
            // computation happens here.
            DstArgs.Surface.CopySurface(destSurface, rois);

        }
        /// <summary>
        /// Walks from (x, y) along the given angle one step at a time and returns how far the
        /// object extends that way. Each opaque step adds its alpha, so fully opaque pixels add one
        /// unit per step. At the first pixel with alpha 0x10 or less, it returns that sum over 255
        /// plus the edge pixel's alpha over 255, which gives a fractional edge. For example, two
        /// steps of alpha 255 then one of alpha 0 give 510/255 + 0 = 2.0.
        /// </summary>
        private double Dist(Surface src, Rectangle rect, int x, int y, double angle, int MaxP, int iCx, int iCy, double toneR)
        {
            Rectangle selection = this.EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();

            double dist = 0;
            // MaxP is the selection's diagonal, passed in from Render, so a walk can cross the
            // whole selection.
            for (int i = 1; i < MaxP; i++) // skip the current pixel
            {
                // Offsets are truncated toward zero, so several steps can land on the same pixel.
                // At 45 degrees, step 1 gives an offset of 0.707, which becomes 0, and so samples
                // the starting pixel itself.
                int sx = (int)(Math.Cos(angle) * i) + x;
                int sy = (int)(Math.Sin(angle) * i) + y;

                // Leaving the rectangle counts as reaching the object's edge and returns the whole
                // step count.
                if ((sx < rect.Left) || (sx >= rect.Right) || (sy < rect.Top) || (sy >= rect.Bottom))
                {
                    return i;
                }

                // Except with parallel light, passing within one pixel of the light point ends the
                // walk. With zero depth it returns the steps taken so far; otherwise it returns
                // MaxP, the longest possible walk.
                if ((sx >= iCx - 1) && (sx <= iCx + 1) && (sy >= iCy - 1) && (sy <= iCy + 1) && (!Amount2))
                {
                    if (Amount4 == 0) return i;
                    return MaxP;
                }

                ColorBgra sp = src[sx, sy];
                // Alpha of 0x10 or below counts as background, the same threshold Render uses to
                // select object pixels.
                if (sp.A <= 0x10)
                {
                    return dist / 255.0 + sp.A / 255.0;
                }
                dist = dist + sp.A;
            }
            // When no edge is found within MaxP steps, the caller's fallback value is returned
            // instead of a measured distance.
            return toneR;
        }

        /// <summary>
        /// Samples the pixel Pdist steps along the angle and returns its alpha. It returns 0 for
        /// points outside rect and also for fully opaque pixels, so only partly transparent pixels
        /// reduce the bevel. Render multiplies the weight by (255 - result) / 255: alpha 128 gives
        /// about 0.5, while alpha 0 or 255 leaves the weight unchanged.
        /// </summary>
        private int Aa(Surface src, Rectangle rect, int x, int y, double angle, int Pdist)
        {
            int sx = (int)(Math.Cos(angle) * Pdist) + x;
            int sy = (int)(Math.Sin(angle) * Pdist) + y;
            if ((sx < rect.Left) || (sx >= rect.Right) || (sy < rect.Top) || (sy >= rect.Bottom))
            {
                return 0;
            }
            ColorBgra sp = src[sx, sy];
          
          int Bias = (sp.A); // surface's alpha
            if (Bias == 255)
            {
               Bias = 0;
            };
            return Bias;
        }

        /// <summary>
        /// Reshapes the linear bevel weight, which lies between 0 and 1 and is 1 at the object's
        /// edge, according to the chosen index. For an input of 0.25: 0 keeps 0.25, 1 gives about
        /// 0.707, 2 gives 0.5, 3 gives 0.0625, 4 gives 1, 5 gives 0.5, 6 gives 1, 7 gives 0.75, 8
        /// gives about 0.707 and 9 gives 1. Any other index returns the input unchanged.
        /// </summary>
        private double shape(double shapeF, byte choice)
         {
            double PI = Math.PI;
            switch (choice)
            {
                case 0:
                      break;
                case 1:
					shapeF = Math.Abs(Math.Sin(shapeF * PI));
                      break;
                case 2:
                      shapeF = Math.Sqrt(shapeF);
                      break;
                case 3:
                      shapeF = shapeF * shapeF;
                      break;
                case 4:
                    shapeF = Math.Abs(Math.Sin((2 * shapeF) * PI));           
                      break;
                case 5:
                      shapeF = Math.Min(2*shapeF, 1.0);
                      break;
                case 6:
                      shapeF = (1.0 / Math.Max(2*shapeF, 1.0));
                      break;
                case 7:
                      shapeF = (1.0 - (shapeF));
                      break;
                case 8:
                    shapeF = Math.Cos(shapeF * PI);
                      break;

                case 9:
                      shapeF = 1.0;
                      break;
              }
return shapeF;
        }

        // options for light side
        public enum Amount6Options
        {
            /// <summary>
            /// The position of each member gives the index, 0 to 9, that shape switches on.
            /// </summary>
            Amount6Option1,
            Amount6Option2,
            Amount6Option3,
            Amount6Option4,
            Amount6Option5,
            Amount6Option6,
            Amount6Option7,
            Amount6Option8,
            Amount6Option9,
            Amount6Option10
        }
        /// <summary>
        /// The same ten entries for the dark side; their order must also match shape's cases.
        /// </summary>
        public enum Amount9Options
        {
            Amount9Option1,
            Amount9Option2,
            Amount9Option3,
            Amount9Option4,
            Amount9Option5,
            Amount9Option6,
            Amount9Option7,
            Amount9Option8,
            Amount9Option9,
            Amount9Option10
        }

        /// <summary>
        /// Renders the bevels of the whole selection into dest.
        /// </summary>
        /// <param name="dest"></param>
        /// <param name="src"></param>
        /// <param name="rect"></param>
        private unsafe void Render(Surface dest, Surface src, Rectangle rect)
        {
            // Render works on local copies of the option fields. Pixel coordinates are absolute,
            // while the centre and light point are first worked out relative to rect.
            bool Pf = Amount11;  // keep only the added bevel colours
            // Adding pi to an angle reverses it, so the dark-side walk goes directly away from the
            // light.
            double lengthF2 = Math.PI; // offset to the opposite direction for the dark side
            // AF and BF are the light and dark shares of the depth, and they always sum to 1.
            double AF = 1.0 - Amount3;
            double BF = Amount3;
            int LdepthF = Amount4;
            ColorBgra LcolourF = Amount5;
            int LblueF = 255;
            int LredF=LblueF;
            int LgreenF=LblueF;

            byte LshapeF = Amount6;
            double LmixF= Amount7;
            ColorBgra Col2 = Amount8;

            int DblueF=0;
            int DredF = DblueF;
            int DgreenF = DblueF;
            byte DshapeF = Amount9;
            double DmixF = Amount10;

            // These are the selection's width and height, used for the centre, the walk limit and
            // the budget. MaxDist is their diagonal: for example, 300 by 400 gives 500 steps.
            int bottom = rect.Bottom - rect.Top;
            int right = rect.Right - rect.Left;

            // use the max distance across the whole selection for the angle given
            int MaxDist = (Int32)Math.Sqrt((right) * (right) + (bottom) * (bottom));

            // The integer division happens before the conversion to double, so an odd width of 301
            // gives a centre of 150, not 150.5.
            double centreX2 = right / 2;
            double centreY2 = bottom / 2;

            // The light point relative to rect is the centre times (1 + option), so -1 gives 0, 0
            // gives the centre and 1 gives the full width. iCx and iCy hold the same point in
            // image coordinates for Dist.
            double changePX = centreX2 + (Amount1.First * centreX2);
            int iCx = (Int32)changePX + rect.Left;
            double changePY = centreY2 + (Amount1.Second * centreY2);
            int iCy = (Int32)changePY + rect.Top;
            // This is the direction from the centre to the light point, and parallel light uses
            // this one angle for every pixel. The default (0, -1) gives atan2(-centreY, 0) =
            // -pi/2, which points up the image because Dist adds the sine to y.
            double angleX = Math.Atan2((changePY - centreY2), (changePX - centreX2));
            double angleY = angleX + lengthF2;
            // Starting depths, recomputed for each pixel below. Their current values are also the
            // fallback that Dist returns when it finds no edge.
            double LAF = AF * LdepthF;
            double LBF = BF * LdepthF;
            // The work budget is width times height times the time-limit option. It is held in a
            // long because, for example, 4000 by 4000 by 500 is 8 billion, past the Int32 range.
            long TotalC = (long)right * bottom * Amount13;
            long PixelC = 0;
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                // The row's output pointer advances once per pixel whether or not that pixel
                // changes, so only pixels inside rect are written.
                ColorBgra* dstPtr = dest.GetPointAddressUnchecked(rect.Left, y);
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    ColorBgra srcPixel = src[x, y];
                    int alpha0 = srcPixel.A; ;
                    // Only object pixels, with alpha above 0x10, get a bevel, and only while
                    // budget remains. All other pixels, and every pixel after the budget is spent,
                    // are copied unchanged.
                    if (alpha0 > 0x10 && PixelC < TotalC)
                    {
                        int bluef = srcPixel.B;
                        int greenf = srcPixel.G;
                        int redf = srcPixel.R;

                        if (!Amount2)
                        {
                            // With a point light, the angle is recomputed for each pixel so the
                            // walk aims from this pixel at the light point.
                            angleX = Math.Atan2((changePY - (y - rect.Top)), (changePX - (x - rect.Left)));
                            angleY = angleX + lengthF2;
                        }

                        // boxF2 is the distance to the object's edge toward the light and boxG2
                        // the distance away from it; their sum is the object's width along that
                        // line.
                        double boxF2 = Dist(src, rect, x, y, angleX, MaxDist, iCx, iCy, LAF);
                        double boxG2 = Dist(src, rect, x, y, angleY, MaxDist, iCx, iCy, LBF);
                        double TotalF = boxF2 + boxG2;
                        // The effective depth is the option capped at the object's width, then
                        // split by the bias. For example, a depth of 20, a width of 12 and a bias
                        // of 0.5 give 6 per side.
                        LAF = AF * Math.Min(Amount4, TotalF);
                        LBF = BF * Math.Min(Amount4, TotalF);
                        if (Amount4 == 0)
                        {
                            // The width is truncated to an integer here, so a width of 12.6 gives
                            // a Depth3 of 12.
                            int Depth3 = (int)(boxF2 + boxG2);
                            LAF = AF * Depth3;
                            LBF = BF * Depth3; // if amount4 is zero - use full containing object width as maximum distance
                        }
                      
                        // This linear weight is 1 at the light-side edge and 0 at LAF; for
                        // example, LAF 15 and boxF2 3 give 0.8. The keep-colours pass below reuses
                        // it for alpha.
                        double boxD = 1.0 - (double)boxF2 / (LAF);
                        // use this one for the dark side
                        double boxE = 1.0 - (double)boxG2 / (LBF);
                        // The dark bevel applies only inside its depth and inside its bias share
                        // of the object's width.
                        if (boxG2 < (int)LBF && boxG2 < TotalF * BF)
                        {
                            boxE = shape(boxE, DshapeF);
                            // Antialiasing only acts on pixels within 5 steps of the bevel's inner
                            // end, and it samples the pixel lying LBF steps away along the dark
                            // direction.
                            if (Amount12 && boxG2 >= (int)(LBF - 5))
                            {
                                int bias3 = Aa(src, rect, x, y, angleY, (int)(LBF));
                                boxE = boxE * ((255 - bias3) / 255.0);
                            }
                            // The cosine shape can return negative values, so the weight is
                            // clamped to the range 0 to 1.
                            if (boxE > 1)
                            {
                                boxE = 1;
                            }
                            if (boxE < 0)
                            {
                                boxE = 0;
                            }

                            // The bevel colour is first mixed with the source by the mix option,
                            // then blended into the source by the weight. For example, black with
                            // mix 1 and weight 0.5 on a channel of 200 gives 100.
                            double boxE2 = (1 - boxE);
                            double Colour2 = 1 - DmixF;
                            DblueF = (Int32)(Col2.B * DmixF + srcPixel.B * Colour2);
                            DgreenF = (Int32)(Col2.G * DmixF + srcPixel.G * Colour2);
                            DredF = (Int32)(Col2.R * DmixF + srcPixel.R * Colour2);

                            bluef = (Int32)(boxE * DblueF + boxE2 * srcPixel.B);
                            greenf = (Int32)(boxE * DgreenF + boxE2 * srcPixel.G);
                            redf = (Int32)(boxE * DredF + boxE2 * srcPixel.R);
                        }
                        // The light side is handled after the dark side, so where both tests pass,
                        // the light colour overwrites the dark result.
                        if (boxF2 < (int)LAF && boxF2 < TotalF * AF)
                        {
                            boxD = shape(boxD, LshapeF);

                            // Like the dark side, this only acts within 5 steps of LAF, sampling
                            // the pixel LAF steps toward the light.
                            if (Amount12 && boxF2 >= (int)(LAF - 5))
                            {
                                int bias2 = Aa(src, rect, x, y, angleX, (int)(LAF));
                                boxD = boxD * ((255 - bias2) / 255.0);
                            }
                            if (boxD > 1)
                            {
                                boxD = 1;
                            }
                            if (boxD < 0)
                            {
                                boxD = 0;
                            }
                            double boxD2 = (1 - boxD);

                            double Colour1 = 1 - LmixF;
                            LblueF = (Int32)(LcolourF.B * LmixF + srcPixel.B * Colour1);
                            LgreenF = (Int32)(LcolourF.G * LmixF + srcPixel.G * Colour1);
                            LredF = (Int32)(LcolourF.R * LmixF + srcPixel.R * Colour1);
                            bluef = (Int32)(boxD * LblueF + boxD2 * srcPixel.B);
                            greenf = (Int32)(boxD * LgreenF + boxD2 * srcPixel.G);
                            redf = (Int32)(boxD * LredF + boxD2 * srcPixel.R);
                        }

                        // the area around the light source point
                        if (x >= (iCx - 1) && x <= (iCx + 1) && y >= (iCy - 1) && y <= (iCy + 1) && Amount4 == 0 && !Amount2)
                        {
                            bluef = LcolourF.B; greenf = LcolourF.G; redf = LcolourF.R; alpha0 = srcPixel.A;
                        }                           
                        // In keep-colours mode the object is cleared, and only bevel pixels keep a
                        // colour, with alpha equal to the source alpha times the weight times the
                        // mix. Here the dark side is checked last, so it wins where both sides
                        // apply.
                        if (Pf)
                    {
                        alpha0 = 0;
                            
                        
                        if (boxF2 < (int)LAF && boxF2 < TotalF * AF)
                        {
                            bluef = LcolourF.B; greenf = LcolourF.G; redf = LcolourF.R;
                            alpha0 = (Int32)(srcPixel.A * boxD*LmixF);
                        }
                        
                        if (boxG2 < (int)LBF && boxG2 < TotalF * BF)
                        {
                            bluef = Col2.B; greenf = Col2.G; redf = Col2.R;
                            alpha0 = (Int32)(srcPixel.A * boxE *DmixF);
                        }
                       
                    }
                        // Each processed pixel spends its object width, truncated, from the
                        // budget, so wide objects use the budget up faster.
                        PixelC = PixelC + (int)TotalF;
                        // Each channel is clamped to the range 0 to 255 before packing.
                        srcPixel = ColorBgra.FromBgra(Int32Util.ClampToByte(bluef), Int32Util.ClampToByte(greenf), Int32Util.ClampToByte(redf), Int32Util.ClampToByte(alpha0));
                    }
                    *dstPtr = srcPixel;
                    ++dstPtr;
                }
                // This check runs after each row. Once the budget is spent, red notice text is
                // drawn on dest at the selection's top-left, and this repeats after every
                // remaining row, whose pixels are copied unchanged.
                if (PixelC >= TotalC)
                { // write message
                    Rectangle selection = this.EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();

                    Brush aBrush = new SolidBrush(System.Drawing.Color.Red);
                 
             
                    // A RenderArgs over dest supplies the Graphics used to draw the text; the
                    // brush, graphics and args are disposed once all lines are drawn.
                    RenderArgs arg = new RenderArgs(dest);
                    Graphics g = arg.Graphics;
                     // Clipping to rect keeps the text inside the selection's bounds.
                     g.SetClip(rect);
                    g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
                    Font aFont = new System.Drawing.Font("Arial", 16);
                    String Arker = "Bevel object not completed!!!";
                    g.DrawString(Arker, aFont, aBrush, selection.Left, selection.Top);
                    Arker = "Is this an object layer? - (opaque pixels on a mostly transparent layer)";
                    g.DrawString(Arker, aFont, aBrush, selection.Left, selection.Top+40);
                    Arker = "If not press cancel.";
                    g.DrawString(Arker, aFont, aBrush, selection.Left, selection.Top + 60 );
                    Arker = "If the layer is mostly object,";
                    g.DrawString(Arker, aFont, aBrush, selection.Left, selection.Top + 100 );
                    Arker = "save all the open files,";
                    g.DrawString(Arker, aFont, aBrush, selection.Left, selection.Top + 120 );
                    Arker = "then increase the time limit slider.";
                    g.DrawString(Arker, aFont, aBrush, selection.Left, selection.Top + 140);
                    Arker = "Go off and make a cup of tea!";
                    g.DrawString(Arker, aFont, aBrush, selection.Left, selection.Top + 160);
                    Arker = "- it can be slow on some settings - it's doing a lot of calculations.";
                    g.DrawString(Arker, aFont, aBrush, selection.Left, selection.Top + 180 );
                    Arker = "REMEMBER - to reset the time limit slider (on a transparent layer).";
                    g.DrawString(Arker, aFont, aBrush, selection.Left, selection.Top + 220);
                    aBrush.Dispose();
                    g.Dispose();
                    arg.Dispose();
                }
            }

        }

    } // end effect
} // end namespace
