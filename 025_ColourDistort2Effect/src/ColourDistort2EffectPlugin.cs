/*
 * Paint.NET Distort effect that lowers each pixel's red, blue and green channels by an amount
 * computed from the pixel's own coordinates, leaving alpha unchanged. The host first gets a
 * property collection of three pattern choices and three divisors, each choice followed by its
 * divisor, and a config dialog that labels them per channel. When settings change, OnSetRenderInfo
 * copies the token's values into the private fields. OnRender then walks the requested rectangles,
 * and Render reads each source pixel and writes the result to the same position in the
 * destination. No pixel depends on its neighbours, so rectangles can be processed in any order.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace ColourDistort2Effect
{
    public class PluginSupportInfo : IPluginSupportInfo
    {
        /// <summary>
        /// Gets the stated author of this effect.
        /// </summary>
        public string Author
        {
            get
            {
                return "Alex Sample";
            }
        }

        /// <summary>
        /// Gets the stated copyright information for this effect.
        /// </summary>
        public string Copyright
        {
            get
            {
                // Takes the first AssemblyCopyrightAttribute on the assembly; if none is declared,
                // indexing [0] on the empty array throws.
                return ((AssemblyCopyrightAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }

        /// <summary>
        /// Gets the name of the effect.
        /// </summary>
        public string DisplayName
        {
            get
            {
                // Same lookup for AssemblyProductAttribute, so the name returned here follows the
                // assembly's product setting rather than StaticName.
                return ((AssemblyProductAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
            }
        }

        /// <summary>
        /// Gets the version of the effect.
        /// </summary>
        public Version Version
        {
            get
            {
                // The version is the assembly version, not a value kept in this class.
                return this.GetType().Assembly.GetName().Version;
            }
        }

        /// <summary>
        /// The URL that the website name in the Effect List should link to.
        /// </summary>
        public Uri WebsiteUri
        {
            get
            {
                return new Uri("http://paintdotnet.forumer.com/viewtopic.php?f=16&t=31853");
            }
        }
    }
    /// <summary>
    /// Attaches the support-info class above to this effect so the host can find its metadata.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Colour Distort2")]
    public class ColourDistort2EffectPlugin : PropertyBasedEffect
    {
        /// <summary>
        /// Channel settings come in pairs: the byte fields hold the chosen pattern (0, 1 or 2) and
        /// the int fields the divisor. Amount1/2 drive red, Amount3/4 blue and Amount5/6 green. The
        /// initial values match the property defaults and are replaced in OnSetRenderInfo.
        /// </summary>
        private byte Amount1 = 0;
        private int Amount2 = 1;
        private byte Amount3 = 0;
        private int Amount4 = 1;
        private byte Amount5 = 0;
        private int Amount6 = 1;

        /// <summary>
        /// The option values 0, 1 and 2 are the numbers Render switches on, so renumbering or
        /// reordering members changes which pattern a choice picks.
        /// </summary>
        public enum Amount1Options
        {
            Amount1Option1 = 0,
            Amount1Option2 = 1,
            Amount1Option3 = 2
        }
        public enum Amount3Options
        {
            Amount3Option1 = 0,
            Amount3Option2 = 1,
            Amount3Option3 = 2
        }
        public enum Amount5Options
        {
            Amount5Option1 = 0,
            Amount5Option2 = 1,
            Amount5Option3 = 2
        }

        /// <summary>
        /// These member names are the keys that tie each property to its control and to the value
        /// read back in OnSetRenderInfo.
        /// </summary>
        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3,
            Amount4,
            Amount5,
            Amount6
        }


        public static string StaticName
        {
            get
            {
                return "Colour Distort";
            }
        }

        /// <summary>
        /// Loads the icon from an embedded resource located relative to this type's namespace; a
        /// new Bitmap is created on every access.
        /// </summary>
        public static Image StaticIcon
        {
            get
            {
                return new Bitmap(typeof(ColourDistort2EffectPlugin), "Colour Distort.png");
            }
        }

        /// <summary>
        /// Registers under the Distort submenu and marks the effect configurable, which makes the
        /// host ask for the property collection and dialog below.
        /// </summary>
        public ColourDistort2EffectPlugin()
            : base(StaticName, StaticIcon, SubmenuNames.Distort, EffectFlags.Configurable)
        {
        }
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            props.Add(StaticListChoiceProperty.CreateForEnum<Amount1Options>(PropertyNames.Amount1, Amount1Options.Amount1Option1, false));
            // Divisor from 1 to 100, default 1; the lower bound of 1 keeps the divisions in Render
            // away from zero.
            props.Add(new Int32Property(PropertyNames.Amount2, 1, 1, 100));
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount3Options>(PropertyNames.Amount3, Amount3Options.Amount3Option1, false));
            props.Add(new Int32Property(PropertyNames.Amount4, 1, 1, 100));
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount5Options>(PropertyNames.Amount5, Amount5Options.Amount5Option1, false));
            props.Add(new Int32Property(PropertyNames.Amount6, 1, 1, 100));

            return new PropertyCollection(props);
        }

        /// <summary>
        /// Starts from the default dialog built from the properties, then only renames controls and
        /// turns the three choices into radio buttons with per-value captions.
        /// </summary>
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Red Operation");
            configUI.SetPropertyControlType(PropertyNames.Amount1, PropertyControlType.RadioButton);
            PropertyControlInfo Amount1Control = configUI.FindControlForPropertyName(PropertyNames.Amount1);
            // Captions are bound to enum values, so each label stays attached to 0, 1 or 2
            // regardless of display order.
            Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option1, "Plus");
            Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option2, "Minus");
            Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option3, "Times");

            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Divide Red By");

            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Blue Operation");
            configUI.SetPropertyControlType(PropertyNames.Amount3, PropertyControlType.RadioButton);
            PropertyControlInfo Amount3Control = configUI.FindControlForPropertyName(PropertyNames.Amount3);
            Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option1, "Plus");
            Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option2, "Minus");
            Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option3, "Times");

            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Divide Blue By");

            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "Green Operation");
            configUI.SetPropertyControlType(PropertyNames.Amount5, PropertyControlType.RadioButton);
            PropertyControlInfo Amount5Control = configUI.FindControlForPropertyName(PropertyNames.Amount5);
            Amount5Control.SetValueDisplayName(Amount5Options.Amount5Option1, "Plus");
            Amount5Control.SetValueDisplayName(Amount5Options.Amount5Option2, "Minus");
            Amount5Control.SetValueDisplayName(Amount5Options.Amount5Option3, "Times");

            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "Divide Green By");

            return configUI;
        }

        /// <summary>
        /// Called with the current settings before rendering; it caches them in fields so the
        /// per-pixel loop does not query the token.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // The choice's enum value is cast to int and clamped into a byte; values 0 to 2 pass
            // through unchanged.
            Amount1 = Utility.ClampToByte((int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount1).Value);
            Amount2 = newToken.GetProperty<Int32Property>(PropertyNames.Amount2).Value;
            Amount3 = Utility.ClampToByte((int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount3).Value);
            Amount4 = newToken.GetProperty<Int32Property>(PropertyNames.Amount4).Value;
            Amount5 = Utility.ClampToByte((int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount5).Value);
            Amount6 = newToken.GetProperty<Int32Property>(PropertyNames.Amount6).Value;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        /// <summary>
        /// Renders the rectangles at indices startIndex through startIndex + length - 1; with
        /// length 0 it returns at once.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0) return;
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }
        /// <summary>
        /// Processes one rectangle, covering columns Left to Right - 1 and rows Top to Bottom - 1,
        /// with the three channel adjustments applied independently per pixel.
        /// </summary>
        void Render(Surface dst, Surface src, Rectangle rect)
        {
            for (int y = rect.Top; y < rect.Bottom; ++y)
            {
                for (int x = rect.Left; x < rect.Right; ++x)
                {
                    // Copies the source pixel into a local value, so changes affect only what is
                    // written to dst and the source surface is left as is.
                    ColorBgra current = src[x, y];

                    // The stored choice selects the pattern: 0 subtracts (x + y), 1 subtracts (x -
                    // y), and any other value, including 2, subtracts x * y. Each pattern is
                    // divided by the channel's divisor before subtracting. Only the low 8 bits of
                    // the quotient are kept, and the difference wraps modulo 256 rather than
                    // clamping. For example, with x = 300, y = 2 and divisor 1, x * y = 600
                    // becomes 88, so R = 50 ends up as 218.
                    switch (Amount1)
                        {
                            case 0:
                                current.R = (byte)(current.R - (byte)((x + y) / Amount2));
                                break;
                            case 1:
                                // For the (x - y) pattern the difference is negative whenever y >
                                // x, and C# integer division truncates toward zero. The negative
                                // quotient then wraps in the byte cast: x = 0, y = 3, divisor 1
                                // gives -3, read as 253, so R = 10 becomes 13.
                                current.R = (byte)(current.R - (byte)((x - y) / Amount2));
                                break;
                            default:
                                // x * y grows quickly away from the top-left corner, so only the
                                // low byte of the quotient matters; with divisor 2 at x = 20, y =
                                // 30 the quotient 300 keeps 44.
                                current.R = (byte)(current.R - (byte)(x * y / Amount2));
                                break;
                        }
                    // Blue follows the same three patterns as red, but with its own choice Amount3
                    // and divisor Amount4.
                    switch (Amount3)
                        {
                            case 0:
                                current.B = (byte)(current.B - (byte)((x + y) / Amount4));
                                break;
                            case 1:
                                current.B = (byte)(current.B - (byte)((x - y) / Amount4));
                                break;
                            default:
                                current.B = (byte)(current.B - (byte)(x * y / Amount4));
                                break;
                        }
                    // Green uses Amount5 and Amount6. Each switch reads and writes only its own
                    // component, so the red, blue, green order does not affect the result.
                    switch (Amount5)
                        {
                            case 0:
                                current.G = (byte)(current.G - (byte)((x + y) / Amount6));
                                break;
                            case 1:
                                current.G = (byte)(current.G - (byte)((x - y) / Amount6));
                                break;
                            default:
                                current.G = (byte)(current.G - (byte)(x * y / Amount6));
                                break;
                        }
                    // Alpha is never touched, so it is copied unchanged along with the adjusted
                    // channels.
                    dst[x, y] = current;
                }
            }
        }
    }
}
