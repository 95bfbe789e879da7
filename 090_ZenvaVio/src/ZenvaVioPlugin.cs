/*
 * Implements a Paint.NET color-replacement effect. OnCreatePropertyCollection declares seven
 * settings keyed by PropertyNames, and OnCreateConfigUI labels them and picks their controls.
 * Before rendering, OnSetRenderInfo copies the chosen values into the Amount fields. OnRender then
 * passes each rectangle to Render. Render tests every source pixel against a per-channel tolerance
 * window around the target color. It writes either a replaced pixel or the untouched pixel to the
 * destination surface. Render reads only those fields, so the field initializers matter only until
 * the first token is applied.
 */
using System.Collections.Generic;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace ZenvaVio
{
    /// <summary>
    /// Ties the metadata class above to this effect.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "TelleNo")]
    public class ZenvaVioPlugin : PropertyBasedEffect
    {
        public static string StaticName 
        {
            get { return "Color Replacer"; }
        }

        /// <summary>
        /// Loads the embedded resource "icon16.png" relative to this type, creating a new Bitmap on
        /// every access.
        /// </summary>
        public static Image StaticIcon
        {
            get { return new Bitmap(typeof(ZenvaVioPlugin), "icon16.png"); }
        }

        /// <summary>
        /// Holds the settings copied from the config token by OnSetRenderInfo. Render reads these
        /// fields, so they must be filled before any rectangle is drawn.
        /// </summary>
        private ColorBgra Amount1 = ColorBgra.FromBgr(255, 255, 0);
        private int Amount2;
        private byte Amount3;
        private ColorBgra Amount4 = ColorBgra.FromBgr(0, 0, 0);
        private bool Amount5;
        private bool Amount6;
        private int Amount7 = 255;

        // Define Effect Option enums
        public enum Amount3Options
        {
            Amount3Option1,
            Amount3Option2,
            Amount3Option3,
            Amount3Option4
        }

        /// <summary>
        /// Keys shared by the property collection, the UI controls and the token lookups. A name
        /// must stay the same in all three methods or the lookups will not find it.
        /// </summary>
        public enum PropertyNames
        {
            Amount1, 
            Amount2,		
            Amount3,		
            Amount4,		
            Amount5,
            Amount6,
            Amount7
        }



        /// <summary>
        /// Configurable makes the host show the dialog built by OnCreateConfigUI. "Color" is the
        /// submenu the effect is listed under.
        /// </summary>
        public ZenvaVioPlugin()
            : base(StaticName, StaticIcon, "Color", EffectFlags.Configurable)
        {
                    }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            // The target color defaults to the current primary color with alpha forced to 255. It
            // is packed as an opaque RGB integer, which fits the 0x000000–0xffffff bounds.
            props.Add(new Int32Property(PropertyNames.Amount1, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(base.EnvironmentParameters.PrimaryColor.B, base.EnvironmentParameters.PrimaryColor.G, base.EnvironmentParameters.PrimaryColor.R, 255)), 0x000000, 0xffffff));
            props.Add(new Int32Property(PropertyNames.Amount2, 0, 0, 100));
            // The choice is stored by enum position. Option1 through Option4 are 0 through 3, and
            // Render compares against these numbers.
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount3Options>(PropertyNames.Amount3, 0, false));
            // The "other color" defaults to the current secondary color, packed the same way as
            // the target color.
            props.Add(new Int32Property(PropertyNames.Amount4, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(base.EnvironmentParameters.SecondaryColor.B, base.EnvironmentParameters.SecondaryColor.G, base.EnvironmentParameters.SecondaryColor.R, 255)), 0x000000, 0xffffff));
            props.Add(new BooleanProperty(PropertyNames.Amount5, false));
            props.Add(new BooleanProperty(PropertyNames.Amount6, false));
            props.Add(new Int32Property(PropertyNames.Amount7, 255, 0, 255));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = PropertyBasedEffect.CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Color to replace:");
            configUI.SetPropertyControlType(PropertyNames.Amount1, PropertyControlType.ColorWheel);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Tolerance (percentage):");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Replace color with:");
            configUI.SetPropertyControlType(PropertyNames.Amount3, PropertyControlType.RadioButton);
            PropertyControlInfo Amount3Control = configUI.FindControlForPropertyName(PropertyNames.Amount3);
            Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option1, "make transparent");
            Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option2, "primary color"); 
            Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option3, "secondary color");
            Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option4, "other color");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Other color:");
            configUI.SetPropertyControlType(PropertyNames.Amount4, PropertyControlType.ColorWheel);
            // With an empty display name, the Description text becomes the only caption shown for
            // the checkbox.
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.Description, "Keep color distance (off = change into one single color)?");
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.Description, "Use transparency (with primary/secondary/other color)?");
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, "Transparency:");

            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // Unpacks the integer back into an opaque color. Only its R, G and B take part in
            // matching.
            Amount1 = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value);
            Amount2 = newToken.GetProperty<Int32Property>(PropertyNames.Amount2).Value;
            // Stores the selected option's position, 0 to 3, as a byte.
            Amount3 = (byte)Utility.ClampToByte((int)(newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount3).Value));
            Amount4 = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(PropertyNames.Amount4).Value);
            Amount5 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount5).Value;
            Amount6 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount6).Value;
            Amount7 = newToken.GetProperty<Int32Property>(PropertyNames.Amount7).Value;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // Nothing to draw when the host hands over an empty slice of rectangles.
            if (length == 0) return;
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                // Each rectangle reads from the source and writes to the destination, so
                // already-processed pixels never feed back into matching.
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        private void Render(Surface dst, Surface src, Rectangle rect)
        {
            ColorBgra CurrentPixel;
            // The primary and secondary colors come from the palette at render time, not from a
            // property. Only the target color's default was seeded from the primary color.
            ColorBgra PrimaryColor = base.EnvironmentParameters.PrimaryColor;
            ColorBgra SecondaryColor = base.EnvironmentParameters.SecondaryColor;

            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    // CurrentPixel is a struct copy, so changing it leaves the source untouched.
                    CurrentPixel = src[x, y];

                    // The window extends Amount2 percent of the way from the target toward 0 below
                    // and toward 255 above, using integer division. For a target R of 200 and a
                    // tolerance of 10, it runs from 200 − 20 = 180 to 200 + 55·10/100 = 205. A
                    // tolerance of 0 needs an exact match, and 100 matches every value. Source
                    // alpha is never tested. The unbraced if governs the whole if/else that
                    // follows.
                    if (Amount1.R - (Amount1.R * Amount2 / 100) <= CurrentPixel.R && CurrentPixel.R <= Amount1.R + ((255 - Amount1.R) * Amount2 / 100) &&
						Amount1.G - (Amount1.G * Amount2 / 100) <= CurrentPixel.G && CurrentPixel.G <= Amount1.G + ((255 - Amount1.G) * Amount2 / 100) &&
						Amount1.B - (Amount1.B * Amount2 / 100) <= CurrentPixel.B && CurrentPixel.B <= Amount1.B + ((255 - Amount1.B) * Amount2 / 100))

                        if (Amount3 == 1)
						{
                            // Keeping distance shifts the replacement by the pixel's offset from
                            // the target, then clamps to 0–255. For a target R of 200, a pixel R
                            // of 190 and a primary R of 100, the result is 100 − 10 = 90. With a
                            // primary R of 5, it is −15, which clamps to 0.
                            if (Amount5)
                            {
                                int R = PrimaryColor.R - (Amount1.R - CurrentPixel.R);
                                R = R < 0 ? 0 : (R > 255 ? 255 : R);
                                int G = PrimaryColor.G - (Amount1.G - CurrentPixel.G);
                                G = G < 0 ? 0 : (G > 255 ? 255 : G);
                                int B = PrimaryColor.B - (Amount1.B - CurrentPixel.B);
                                B = B < 0 ? 0 : (B > 255 ? 255 : B);

                                CurrentPixel.R = (byte)R;
                                CurrentPixel.G = (byte)G;
                                CurrentPixel.B = (byte)B;
                            }
                            else
                            {
                                CurrentPixel.R = PrimaryColor.R;
                                CurrentPixel.G = PrimaryColor.G;
                                CurrentPixel.B = PrimaryColor.B;
                            }

                            // Without this toggle the pixel keeps its source alpha. Amount7 is
                            // bounded to 0–255 by its property, so the byte cast cannot wrap.
                            if (Amount6)
                            {
                                CurrentPixel.A = (byte)Amount7;
                            }
                        }
						else
						{
							// Option 3 uses Amount4. Every remaining case, 2 and also 0, falls
							// through to the secondary-color branch.
							if (Amount3 == 3)
							{
                                if (Amount5)
                                {
                                    int R = Amount4.R - (Amount1.R - CurrentPixel.R);
                                    R = R < 0 ? 0 : (R > 255 ? 255 : R);
                                    int G = Amount4.G - (Amount1.G - CurrentPixel.G);
                                    G = G < 0 ? 0 : (G > 255 ? 255 : G);
                                    int B = Amount4.B - (Amount1.B - CurrentPixel.B);
                                    B = B < 0 ? 0 : (B > 255 ? 255 : B);

                                    CurrentPixel.R = (byte)R;
                                    CurrentPixel.G = (byte)G;
                                    CurrentPixel.B = (byte)B;
                                }
                                else
                                {
                                    CurrentPixel.R = Amount4.R;
                                    CurrentPixel.G = Amount4.G;
                                    CurrentPixel.B = Amount4.B;
                                }
                            }
                            else
                            {
                                if (Amount5)
                                {
                                    int R = SecondaryColor.R - (Amount1.R - CurrentPixel.R);
                                    R = R < 0 ? 0 : (R > 255 ? 255 : R);
                                    int G = SecondaryColor.G - (Amount1.G - CurrentPixel.G);
                                    G = G < 0 ? 0 : (G > 255 ? 255 : G);
                                    int B = SecondaryColor.B - (Amount1.B - CurrentPixel.B);
                                    B = B < 0 ? 0 : (B > 255 ? 255 : B);

                                    CurrentPixel.R = (byte)R;
                                    CurrentPixel.G = (byte)G;
                                    CurrentPixel.B = (byte)B;
                                }
                                else
                                {
                                    CurrentPixel.R = SecondaryColor.R;
                                    CurrentPixel.G = SecondaryColor.G;
                                    CurrentPixel.B = SecondaryColor.B;
                                }
                            }

                            // This applies to options 0, 2 and 3. For 0 it is overridden just
                            // below.
                            if (Amount6)
                            {
                                CurrentPixel.A = (byte)Amount7;
                            }

                            // For option 0, RGB has already been set from the secondary color, and
                            // alpha is then forced to zero.
                            if (Amount3 == 0)
                            {
                                CurrentPixel.A = 0;
                            }

						}
	
                    // Every pixel in the rectangle is written, so non-matching pixels are copied
                    // unchanged.
                    dst[x, y] = CurrentPixel;
                }
            }
        }
    }
} 
