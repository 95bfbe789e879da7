/*
 * Paint.NET effect that blurs the layer, reshapes each pixel's transparency from the blurred alpha
 * against a Min/Max band, and recolours it by blending an "edge" and a "middle" colour. The weight
 * of the blend depends on how far the blurred alpha has moved from the original alpha. Settings
 * are declared in OnCreatePropertyCollection, labelled in OnCreateConfigUI, and copied into the
 * Amount fields by OnSetRenderInfo. OnRender then hands each rectangle to Render, which reads only
 * those fields, so OnSetRenderInfo must have run first. Render writes the blur into the
 * destination surface and then reads it back as the blurred image, while the source surface keeps
 * the original pixels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;

namespace Tweaktrans2Effect
{
    /// <summary>
    /// Effect class whose twelve settings travel from the property collection, through the config
    /// token, into private fields that the per-pixel renderer reads.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Tweaktrans2")]
    public class Tweaktrans2EffectPlugin
        : PropertyBasedEffect
    {
        /// <summary>
        /// Menu and base-effect name passed to the constructor below.
        /// </summary>
        public static string StaticName
        {
            get {return "Tweak transparency v2";}
        }

        /// <summary>
        /// Builds a new Bitmap on each call from the embedded resource "T16by16.png", looked up
        /// relative to this type's namespace.
        /// </summary>
        public static Image StaticIcon
        {
            get { return new Bitmap(typeof(Tweaktrans2EffectPlugin), "T16by16.png"); }
        }

        /// <summary>
        /// Keys that tie each property to its entry in the collection, the config token and the
        /// dialog controls; there is one per Amount field.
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
            Amount12
        }
 
        /// <summary>
        /// Working copies of the settings, overwritten by OnSetRenderInfo before each render. Their
        /// defaults match those given in OnCreatePropertyCollection. Amount1 is the blur radius
        /// (0..100), and Amount2/Amount3 are the alpha band limits (0..255).
        /// </summary>
        private int Amount1 = 10; // blur
        private int Amount2 = 0; // Min
        private int Amount3 = 255; // Max
        /// <summary>
        /// Choice settings are stored as the byte value of their enum member, so Render compares
        /// against enum values cast to byte.
        /// </summary>
        private byte Amount4 = (byte)Amount4Options.Amount4Option1;
        private double Amount5 = 0;
        private bool Amount6 = true;
        private bool Amount7 = true;
        private byte Amount8 = (byte)Amount8Options.Amount8Option1;
        private byte Amount9 = (byte)Amount9Options.Amount9Option1;
        private double Amount10 = 0;
        private bool Amount11 = false;
        private byte Amount12 = (byte)Amount12Options.Amount12Option1;

        /// <summary>
        /// Transparency modes handled by the Amount4 switch in Render. Member order fixes their
        /// stored values 0..6 and the order of the dropdown labels.
        /// </summary>
        public enum Amount4Options
        {
            Amount4Option1,
            Amount4Option2,
            Amount4Option3,
            Amount4Option4,
            Amount4Option5,
            Amount4Option6,
            Amount4Option7
        }

        /// <summary>
        /// Sixteen edge-colour choices; every member has its own case in the Amount8 switch, so B,
        /// G and R are always reassigned there.
        /// </summary>
        public enum Amount8Options
        {
            Amount8Option1,
            Amount8Option2,
            Amount8Option3,
            Amount8Option4,
            Amount8Option5,
            Amount8Option6,
            Amount8Option7,
            Amount8Option8,
            Amount8Option9,
            Amount8Option10,
            Amount8Option11,
            Amount8Option12,
            Amount8Option13,
            Amount8Option14,
            Amount8Option15,
            Amount8Option16
        }

        /// <summary>
        /// Sixteen middle-colour choices, each with a case in the Amount9 switch that sets the
        /// BTransparent/GTransparent/RTransparent values.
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
            Amount9Option10,
            Amount9Option11,
            Amount9Option12,
            Amount9Option13,
            Amount9Option14,
            Amount9Option15,
            Amount9Option16
        }

        /// <summary>
        /// Four curves that turn the alpha difference into the edge/middle blend weight, chosen by
        /// the Amount12 switch.
        /// </summary>
        public enum Amount12Options
        {
            Amount12Option1,
            Amount12Option2,
            Amount12Option3,
            Amount12Option4
        }

        /// <summary>
        /// Registers the effect under the "Transparency" submenu; Configurable makes Paint.NET show
        /// a settings dialog before rendering.
        /// </summary>
        public Tweaktrans2EffectPlugin()
            : base(StaticName, StaticIcon, "Transparency", EffectFlags.Configurable) 
        {
        }

        /// <summary>
        /// Declares the twelve settings with their defaults and ranges: blur radius 0..100, Min and
        /// Max 0..255, and the two sliders (Amount5 and Amount10) from -1 to 1.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            props.Add(new Int32Property(PropertyNames.Amount1, 10, 0, 100));
            props.Add(new Int32Property(PropertyNames.Amount2, 0, 0, 255));
            props.Add(new Int32Property(PropertyNames.Amount3, 255, 0, 255));
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount4Options>(PropertyNames.Amount4, Amount4Options.Amount4Option1, false));
            props.Add(new DoubleProperty(PropertyNames.Amount5, 0, -1, 1));
            props.Add(new BooleanProperty(PropertyNames.Amount6, true));
            props.Add(new BooleanProperty(PropertyNames.Amount7, true));
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount8Options>(PropertyNames.Amount8, Amount8Options.Amount8Option1, false));
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount9Options>(PropertyNames.Amount9, Amount9Options.Amount9Option1, false));
            props.Add(new DoubleProperty(PropertyNames.Amount10, 0, -1, 1));
            props.Add(new BooleanProperty(PropertyNames.Amount11, false));
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount12Options>(PropertyNames.Amount12, Amount12Options.Amount12Option1, false));

            return new PropertyCollection(props);
        }

        /// <summary>
        /// Starts from the default generated controls and only relabels them; control types come
        /// from the property types.
        /// </summary>
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "blur radius");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Min");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Max");

            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "transparency change type");
            // Each choice property is looked up as a control so its enum members can be given
            // readable dropdown text; the order matches the enum declarations.
            PropertyControlInfo Amount4Control = configUI.FindControlForPropertyName(PropertyNames.Amount4);
            Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option1, "full range between Min & Max (soft)");
            Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option2, "all opaque above Min (hard)");
            Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option3, "outline/halo/shadow (original clear)(soft)");
            Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option4, "opaque outline (hard)");
            Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option5, "transparent notch between min & max (so move them!)");
            Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option6, "constant transparency (from slider)");
            Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option7, "reversed transparency");

            // The padded spaces spread the label so its ends sit roughly under the slider's two
            // extremes, where -1 means clearer and 1 more opaque.
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "clear           (transparency change)             opaque");
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.UpDownIncrement, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.SliderSmallChange, 0.05); 
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.SliderLargeChange, 0.01); 

            // Checkboxes get an empty display name and carry their wording in the description
            // instead.
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.Description, "keep original outline"); 
 
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.Description, "aunty alien?"); 
  
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "edge colour");
            PropertyControlInfo Amount8Control = configUI.FindControlForPropertyName(PropertyNames.Amount8);
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option1, "dark gold");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option2, "dark copper");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option3, "primary");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option4, "dark primary");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option5, "inverted primary");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option6, "secondary");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option7, "inverted secondary");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option8, "black");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option9, "white");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option10, "blur");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option11, "dark blur");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option12, "inverted blur");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option13, "source");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option14, "dark source");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option15, "inverted source");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option16, "light source");

            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, "middle colour");
            PropertyControlInfo Amount9Control = configUI.FindControlForPropertyName(PropertyNames.Amount9);
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option1, "light gold");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option2, "light copper");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option3, "primary");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option4, "light primary");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option5, "inverted primary");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option6, "secondary");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option7, "inverted secondary");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option8, "black");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option9, "white");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option10, "blur");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option11, "light blur");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option12, "inverted blur");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option13, "source");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option14, "light source");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option15, "inverted source");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option16, "dark source");

            // Negative values shrink the divisor that decides when a pixel counts as "edge", and
            // positive values enlarge it; see how relthresh is derived in Render.
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.DisplayName, "edge                          blend                         middle");
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.UpDownIncrement, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.SliderLargeChange, 0.01);            
            
            configUI.SetPropertyControlValue(PropertyNames.Amount11, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount11, ControlInfoPropertyNames.Description, "swap colours"); 

            configUI.SetPropertyControlValue(PropertyNames.Amount12, ControlInfoPropertyNames.DisplayName, "'edge' into 'middle' blend type ");
            PropertyControlInfo Amount12Control = configUI.FindControlForPropertyName(PropertyNames.Amount12);
            Amount12Control.SetValueDisplayName(Amount12Options.Amount12Option1, "smooth");
            Amount12Control.SetValueDisplayName(Amount12Options.Amount12Option2, "abrupt");
            Amount12Control.SetValueDisplayName(Amount12Options.Amount12Option3, "stripey/metallic (use blend slider)");
            Amount12Control.SetValueDisplayName(Amount12Options.Amount12Option4, "more edge");

            return configUI;
        }
            /// <summary>
            /// Copies every token value into its field before rendering, which Render depends on
            /// because it reads only the fields.
            /// </summary>
            protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
            {
                Amount1 = (int)newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
                Amount2 = (int)newToken.GetProperty<Int32Property>(PropertyNames.Amount2).Value;
                Amount3 = (int)newToken.GetProperty<Int32Property>(PropertyNames.Amount3).Value;
                // The choice value is a boxed enum; it is unboxed through its underlying int and
                // narrowed to byte to match the byte fields.
                Amount4 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount4).Value;
                Amount5 = (double)newToken.GetProperty<DoubleProperty>(PropertyNames.Amount5).Value;
                Amount6 = (bool)newToken.GetProperty<BooleanProperty>(PropertyNames.Amount6).Value;
                Amount7 = (bool)newToken.GetProperty<BooleanProperty>(PropertyNames.Amount7).Value;
                Amount8 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount8).Value;
                Amount9 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount9).Value;
                Amount10 = (double)newToken.GetProperty<DoubleProperty>(PropertyNames.Amount10).Value;
                Amount11 = (bool)newToken.GetProperty<BooleanProperty>(PropertyNames.Amount11).Value;
                Amount12 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount12).Value;

                // Lets the base class finish its own render setup after the fields are filled.
                base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
            }

        /// <summary>
        /// Sets the dialog title text before the base class applies the remaining window
        /// properties.
        /// </summary>
        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Change the effect's window title
            props[ControlInfoPropertyNames.WindowTitle].Value = "Tweak transparency v2         Jane Doe            August 2011";

            base.OnCustomizeConfigUIWindowProperties(props);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // Nothing to draw for an empty batch.
            if (length == 0)
            {
                return;
            }

            // Renders only the slice of rectangles from startIndex to startIndex + length.
            for (int i = startIndex; i < startIndex + length; ++i) // for each rectangle of interest that we are asked to render
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }
            /// <summary>
            /// Renders one rectangle. It first blurs src into dst, then walks every pixel, using
            /// the blurred alpha (origglow) and original alpha (origline) to pick a blend weight,
            /// two colours and a new alpha. The result is written back into dst.
            /// </summary>
            private void Render(Surface dst, Surface src, Rectangle rect)
            {
                // A fresh Gaussian blur instance is configured with radius Amount1 for each
                // rectangle; its output lands in dst and becomes the "glow" read below.
                GaussianBlurEffect Effect1 = new GaussianBlurEffect();
                PropertyCollection Effect1Props = Effect1.CreatePropertyCollection();
                PropertyBasedEffectConfigToken Effect1Token = new PropertyBasedEffectConfigToken(Effect1Props);
                Effect1Token.SetPropertyValue(GaussianBlurEffect.PropertyNames.Radius, Amount1);
                // Blur reads from src and writes to dst, so after this line dst holds blurred
                // pixels while src is untouched.
                Effect1.SetRenderInfo(Effect1Token, new RenderArgs(dst), new RenderArgs(src));
                Effect1.Render(new Rectangle[1] { rect }, 0, 1);

                // Palette colours are read once per rectangle, so every pixel in the rectangle
                // uses the same primary and secondary colours.
                ColorBgra PrimaryColour = EnvironmentParameters.PrimaryColor;
                ColorBgra SecondaryColour = EnvironmentParameters.SecondaryColor;
                int B, G, R;
                int BTransparent = 0;
                int GTransparent = 0;
                int RTransparent = 0;
                int Btemp = 255;
                int Gtemp = 255;
                int Rtemp = 255;
                // Min and Max band for blurred alpha; pixels below it become clear and above it
                // opaque in most modes.
                int DownLimit = Amount2;
                int UpLimit = Amount3;
                if (DownLimit>UpLimit)
                {int tempvar = DownLimit;DownLimit = Amount3; UpLimit = tempvar;}   // in case Min & Max sliders are wrong way round
                // Amount5 in -1..1 scales or offsets opacity inside the band, depending on the
                // mode.
                double opacityboost = Amount5;
                double BrangeT;
                // Band width used to normalise blurred alpha to 0..1; for example, with Min 50 and
                // Max 150 it is 100.
                BrangeT = UpLimit-DownLimit;
                if (BrangeT==0)
                {BrangeT = 1;}  // so we don't get division by zero

                for (int y = rect.Top; y < rect.Bottom; y++)
                {
                    for (int x = rect.Left; x < rect.Right; x++)
                    {
                        // color is the blurred pixel; several colour choices and the starting
                        // alpha come from it.
                        ColorBgra color = dst[x, y];
                        int A = color.A;
                        B = color.B;
                        G = color.G;
                        R = color.R;

                        // Both alphas are read per pixel; their difference drives the edge/middle
                        // blend below.
                        int origglow = dst[x, y].A;
                        int origline = src[x, y].A;
                        // Maps Amount10 in -1..1 to a divisor in 1..255. For example, Amount10 = 0
                        // gives round(128) = 128, -1 gives 1 and 1 gives 255, so it is never zero.
                        int relthresh = (int)Math.Round(Amount10*127+128);
                        // Difference is largest where blurring moved alpha most, which is near the
                        // original shape's boundary.
                        int threshdiff = Math.Abs(origglow - origline);
                        double realthresh = (double)threshdiff / (double)relthresh;

                        // Converts the alpha difference into realthresh, the weight given to the
                        // edge colour (its complement weights the middle colour).
                        switch (Amount12)
                        {
                        case (byte)Amount12Options.Amount12Option1: // smooth
                            realthresh = (double)threshdiff / (double)relthresh;
                            break;
                        case (byte)Amount12Options.Amount12Option2: //abrupt
                            // Integer division makes the weight a step. With relthresh 128, a
                            // difference of 127 gives 0 and 128 gives 1, so colours switch
                            // abruptly.
                            realthresh = threshdiff / relthresh;
                            break;
                        case (byte)Amount12Options.Amount12Option3: // metallic
                            // Amount10 is a double, so this is floating division; when Amount1 is
                            // 0 or Amount10 is exactly -1 the divisor is zero and the smooth blend
                            // computed above is kept.
                            double metaldiv = Amount1*(1+Amount10);
                            if (metaldiv == 0)
                            {
                                break;
                            }
                            // Traced with Amount1 = 10 and Amount10 = 0: metaldiv = 10 and yyyy =
                            // 1. Equal alphas give sin(π) ≈ 0, and origline - origglow = -5 gives
                            // sin(0.5π) = 1, so the weight oscillates into stripes and can go
                            // negative.
                            double zzzz = (origline-origglow)/metaldiv;
                            double yyyy = relthresh/128.0;
                            double xxxx = (zzzz+yyyy)*Math.PI;
                            realthresh = Math.Sin(xxxx);
                            break;
                        // Signed difference over relthresh, scaled by π and passed through tanh.
                        // With relthresh 128 and origline - origglow = 64, zzz = 0.5 and the
                        // weight is tanh(1.571) ≈ 0.92; it turns negative where the glow alpha
                        // exceeds the original.
                        case (byte)Amount12Options.Amount12Option4: // tanh
                            double zzz = (double)(origline-origglow)/(double)relthresh;
                            double xxx = zzz*Math.PI;
                            realthresh = Math.Tanh(xxx);
                            break;
                        }

                        // Only the upper end is limited. Negative weights from the metallic and
                        // tanh curves pass through and push the blend past the middle colour, with
                        // channels bounded later by ClampToByte.
                        if (realthresh>1)
                        {
                            realthresh = 1; // useful for metallic so we can set limit >1: lets us keep blend between edge & middle or go to edge/back
                        }

                        // Complement weight for the middle colour; for a realthresh of 0.25 it is
                        // 0.75.
                        double oppothresh = 1 - realthresh;

                        // Edge colour goes into B, G and R. It comes from fixed values, the
                        // palette colours, or scaled or inverted versions of the blurred (color)
                        // or original (src) pixel.
                        switch (Amount8) // select colour for edge
                        {
                        case (byte)Amount8Options.Amount8Option1:
                            B = 25;
                            G = 75;
                            R = 150;
                            break;
                        case (byte)Amount8Options.Amount8Option2:
                            B = 58;
                            G = 48;
                            R = 153;
                            break;
                        case (byte)Amount8Options.Amount8Option3:
                            B = (int)(PrimaryColour.B);
                            G = (int)(PrimaryColour.G);
                            R = (int)(PrimaryColour.R);
                            break;
                       case (byte)Amount8Options.Amount8Option4:
                            // The 0.7 factor darkens; for example, a channel of 200 becomes
                            // (int)140.
                            B = (int)(PrimaryColour.B*0.7);
                            G = (int)(PrimaryColour.G*0.7);
                            R = (int)(PrimaryColour.R*0.7);
                            break;
                        case (byte)Amount8Options.Amount8Option5:
                            B = 255-PrimaryColour.B;
                            G = 255-PrimaryColour.G;
                            R = 255-PrimaryColour.R;
                            break;
                        case (byte)Amount8Options.Amount8Option6:
                            B = SecondaryColour.B;
                            G = SecondaryColour.G;
                            R = SecondaryColour.R;
                            break;
                        case (byte)Amount8Options.Amount8Option7:
                            B = 255-SecondaryColour.B;
                            G = 255-SecondaryColour.G;
                            R = 255-SecondaryColour.R;
                            break;
                        case (byte)Amount8Options.Amount8Option8:
                            B = 0;
                            G = 0;
                            R = 0;
                            break;
                        case (byte)Amount8Options.Amount8Option9:
                            B = 255;
                            G = 255;
                            R = 255;
                            break;
                        case (byte)Amount8Options.Amount8Option10:
                            B = (int)(color.B);
                            G = (int)(color.G);
                            R = (int)(color.R);
                            break;
                       case (byte)Amount8Options.Amount8Option11:
                            B = (int)(color.B*0.5);
                            G = (int)(color.G*0.5);
                            R = (int)(color.R*0.5);
                            break;
                        case (byte)Amount8Options.Amount8Option12:
                            B = 255-color.B;
                            G = 255-color.G;
                            R = 255-color.R;
                            break;
                        case (byte)Amount8Options.Amount8Option13:
                            B = src[x, y].B;
                            G = src[x, y].G;
                            R = src[x, y].R;
                            break;
                       case (byte)Amount8Options.Amount8Option14:
                            B = (int)(src[x, y].B*0.7);
                            G = (int)(src[x, y].G*0.7);
                            R = (int)(src[x, y].R*0.7);
                            break;
                        case (byte)Amount8Options.Amount8Option15:
                            B = 255-src[x, y].B;
                            G = 255-src[x, y].G;
                            R = 255-src[x, y].R;
                            break;
                       case (byte)Amount8Options.Amount8Option16:
                            // The 1.4 factor can exceed 255 (200 gives 280); such values stay
                            // unbounded through blending and are clamped only when the pixel is
                            // stored.
                            B = (int)(src[x, y].B*1.4);
                            G = (int)(src[x, y].G*1.4);
                            R = (int)(src[x, y].R*1.4);
                            break;
                        }

                        // Middle colour goes into the *Transparent variables, using the same
                        // sources as the edge colour. The scaled variants here use factors of 1.4,
                        // 1.5 and 0.7.
                        switch (Amount9) // select colour for middle of glow
                        {
                        case (byte)Amount9Options.Amount9Option1:
                            BTransparent = 100;
                            GTransparent = 200;
                            RTransparent = 255;
                            break;
                        case (byte)Amount9Options.Amount9Option2:
                            BTransparent = 102;
                            GTransparent = 153;
                            RTransparent = 255;
                            break;
                        case (byte)Amount9Options.Amount9Option3:
                            BTransparent = (int)(PrimaryColour.B);
                            GTransparent = (int)(PrimaryColour.G);
                            RTransparent = (int)(PrimaryColour.R);
                            break;
                        case (byte)Amount9Options.Amount9Option4:
                            // Brightening by 1.4 can push channels above 255, and these are
                            // clamped only at the final store.
                            BTransparent = (int)(PrimaryColour.B*1.4);
                            GTransparent = (int)(PrimaryColour.G*1.4);
                            RTransparent = (int)(PrimaryColour.R*1.4);
                            break;
                        case (byte)Amount9Options.Amount9Option5:
                            BTransparent = 255-PrimaryColour.B;
                            GTransparent = 255-PrimaryColour.G;
                            RTransparent = 255-PrimaryColour.R;
                            break;
                        case (byte)Amount9Options.Amount9Option6:
                            BTransparent = SecondaryColour.B;
                            GTransparent = SecondaryColour.G;
                            RTransparent = SecondaryColour.R;
                            break;
                        case (byte)Amount9Options.Amount9Option7:
                            BTransparent = 255-SecondaryColour.B;
                            GTransparent = 255-SecondaryColour.G;
                            RTransparent = 255-SecondaryColour.R;
                            break;
                        case (byte)Amount9Options.Amount9Option8:
                            BTransparent = 0;
                            GTransparent = 0;
                            RTransparent = 0;
                            break;
                        case (byte)Amount9Options.Amount9Option9:
                            BTransparent = 255;
                            GTransparent = 255;
                            RTransparent = 255;
                            break;
                        case (byte)Amount9Options.Amount9Option10:
                            BTransparent = (int)(color.B);
                            GTransparent = (int)(color.G);
                            RTransparent = (int)(color.R);
                            break;
                        case (byte)Amount9Options.Amount9Option11:
                            BTransparent = (int)(color.B*1.5);
                            GTransparent = (int)(color.G*1.5);
                            RTransparent = (int)(color.R*1.5);
                            break;
                        case (byte)Amount9Options.Amount9Option12:
                            BTransparent = 255-color.B;
                            GTransparent = 255-color.G;
                            RTransparent = 255-color.R;
                            break;
                        case (byte)Amount9Options.Amount9Option13:
                            BTransparent = src[x, y].B;
                            GTransparent = src[x, y].G;
                            RTransparent = src[x, y].R;
                            break;
                        case (byte)Amount9Options.Amount9Option14:
                            BTransparent = (int)(src[x, y].B*1.4);
                            GTransparent = (int)(src[x, y].G*1.4);
                            RTransparent = (int)(src[x, y].R*1.4);
                            break;
                        case (byte)Amount9Options.Amount9Option15:
                            BTransparent = 255-src[x, y].B;
                            GTransparent = 255-src[x, y].G;
                            RTransparent = 255-src[x, y].R;
                            break;
                        case (byte)Amount9Options.Amount9Option16:
                            BTransparent = (int)(src[x, y].B*0.7);
                            GTransparent = (int)(src[x, y].G*0.7);
                            RTransparent = (int)(src[x, y].R*0.7);
                            break;
                         }

                        // When Min equals Max and the blurred alpha sits exactly on them, the
                        // pixel starts fully opaque. No band exists then, and BrangeT was forced
                        // to 1.
                        if (DownLimit==UpLimit && UpLimit==origglow)
                        {
                            A = 255; // special case so we can use min=max as threshold & still get full smooth blur
                        }
                        // Position of blurred alpha within the band, normalised. With Min 0, Max
                        // 255 and origglow 128, FTransparent ≈ 0.502.
                        double tt = origglow-DownLimit;
                        double FTransparent = tt/BrangeT;

                        // Each mode sets A only under its own conditions. Otherwise A keeps the
                        // blurred alpha or the special-case value, and the checks after the switch
                        // can still override it.
                        switch (Amount4)
                        {
                        case (byte)Amount4Options.Amount4Option1:
                            // Soft ramp inside the band. With FTransparent ≈ 0.502 and Amount5 =
                            // 0, A = 128; with Amount5 = 0.5 it becomes (int)192.1 = 192.
                            if (origglow>DownLimit & origglow <=UpLimit)
                            {
                            A = (int)(FTransparent * 255 * (1+opacityboost));
                            }
                            break;
                        // Hard mode: fully clear blurred alpha becomes 0, and anything above Min
                        // becomes fully opaque.
                        case (byte)Amount4Options.Amount4Option2:
                            if (origglow==0)
                            {
                            A = 0;
                            }
                            if (origglow>DownLimit)
                            {
                            A = 255;
                            }
                            break;
                        // Soft ramp, but pixels where the original was at all opaque, or where the
                        // glow is empty, are made clear, leaving only what the blur spread outside
                        // the shape.
                        case (byte)Amount4Options.Amount4Option3:
                            if (origglow>DownLimit & origglow <=UpLimit)
                            {
                            A = (int)(FTransparent * 255 * (1+opacityboost));
                            }
                            if (origline>0)
                            {
                            A = 0;
                            }
                            if (origglow==0)
                            {
                            A = 0;
                            }
                            break;
                         // Hard version of the previous mode: opaque above Min, but clear wherever
                         // the original had any alpha.
                         case (byte)Amount4Options.Amount4Option4:
                             if (origglow==0)
                            {
                            A = 0;
                            }
                            if (origglow>DownLimit)
                            {
                            A = 255;
                            }
                            if (origline>0)
                            {
                            A = 0;
                            }
                            break;
                         // Inverts the band: inside (Min, Max] becomes clear, while non-zero alpha
                         // at or below Min, or any alpha above Max, becomes opaque.
                         case (byte)Amount4Options.Amount4Option5:
                             if (origglow>DownLimit & origglow <=UpLimit)
                             {
                             A = 0;
                             }
                             if (origglow<=DownLimit & origglow > 0 || origglow>UpLimit)
                             {
                             A = 255;
                             }
                            break;
                         // Flat alpha inside the band. Amount5 = -1 gives 0, 0 gives 128 and 1
                         // gives 256, which the final clamp stores as 255.
                         case (byte)Amount4Options.Amount4Option6:
                             if (origglow>DownLimit & origglow <=UpLimit)
                             {
                             A = 128 + (int)(opacityboost * 128);
                             }
                            break;
                         // Ramp runs from opaque at Min down toward clear at Max. The band
                         // condition guarantees Max > Min here, so the recomputed width is
                         // non-zero.
                         case (byte)Amount4Options.Amount4Option7:
                             if (origglow>DownLimit & origglow <=UpLimit)
                             {
                             BrangeT = UpLimit-DownLimit;
                             double uu = origglow-DownLimit;
                             double wTransparent = uu/BrangeT;
                             A = (int)(255 - wTransparent * 255 * (1-opacityboost));
                             }
                            break;
                        }

                         // For all modes except the two that set their own values outside the
                         // band, blurred alpha below Min forces clear and above Max forces opaque,
                         // overriding the mode's result.
                         if (Amount4!=(byte)Amount4Options.Amount4Option4 & Amount4!=(byte)Amount4Options.Amount4Option5 )
                         {
                             if (origglow<DownLimit)
                             {
                                 A = 0;
                             }
                             if (origglow>UpLimit)
                             {
                                 A = 255;
                             }
                         }

                            // By default the middle colour gets oppothresh and the edge colour
                            // gets realthresh. Amount11 swaps which colour receives which weight.
                            int BBeff = BTransparent;
                            int GGeff = GTransparent;
                            int RReff = RTransparent;
                            int BBef = B;
                            int GGef = G;
                            int RRef = R;
                            if (Amount11)
                            {
                                BBeff = B;
                                GGeff = G;
                                RReff = R;
                                BBef = BTransparent;
                                GGef = GTransparent;
                                RRef = RTransparent;
                            }
                        // Linear blend per channel. For example, a realthresh of 0.25 with edge 0
                        // and middle 200 gives 0.75*200 + 0.25*0 = 150.
                        B = (int)(((oppothresh)*BBeff)+((realthresh)*BBef));
                        G = (int)(((oppothresh)*GGeff)+((realthresh)*GGef));
                        R = (int)(((oppothresh)*RReff)+((realthresh)*RRef));

                        // Amount7 applies extra handling to pixels on the original's partly
                        // transparent rim.
                        if (Amount7)
                        {
                            // Where the original alpha is partial, the blend is replaced by the
                            // colour that carries the realthresh weight.
                            if (origline<255 & origline >0)
                            {
                            B = BBef;
                            G = GGef;
                            R = RRef;
                            }

                            // With Amount6 on (outside the two outline modes), alpha is scaled by
                            // the original's opacity. An original alpha of 51 gives a factor of
                            // 0.2, so A = 200 becomes 40.
                            if (Amount6 ==true && (Amount4!=(byte)Amount4Options.Amount4Option3 & Amount4!=(byte)Amount4Options.Amount4Option4) && origline<255)
                            {
                                double opa = ((double)origline /255);
                                A = (int)(opa *A);
                            }
                            // In the two outline modes, pixels covered by the original become
                            // clear. Partly covered ones keep only the glow in excess of the
                            // original alpha.
                            if (Amount4==(byte)Amount4Options.Amount4Option3 || Amount4==(byte)Amount4Options.Amount4Option4) 
                            {
                                if (origline > 0)
                                {
                                    A = 0;
                                    if (origline<255)
                                    {
                                    // The difference is negative where the original is more opaque
                                    // than the glow, and ClampToByte then stores 0.
                                    A = (int)(origglow - origline);
                                    }
                                }    
                            }
                        }
                     
                        // With Amount6 on, pixels where the original was fully clear end up clear,
                        // except in the two outline modes. This applies whether or not Amount7 is
                        // on.
                        if (Amount6 ==true && (Amount4!=(byte)Amount4Options.Amount4Option3 & Amount4!=(byte)Amount4Options.Amount4Option4) && origline==0)
                        {
                            A = 0; //optionally losing the edge original to reduce light halos
                        }
                            
                        // Each channel and alpha is clamped to 0..255 here, which bounds any
                        // overshoot from colour scaling, negative weights or alpha boosts, and the
                        // result replaces the blurred pixel in dst.
                        color = ColorBgra.FromBgra( Int32Util.ClampToByte(B), Int32Util.ClampToByte(G), Int32Util.ClampToByte(R), Int32Util.ClampToByte(A));
                        dst[x, y] = color;
                    }
                }
            }

    }
}
