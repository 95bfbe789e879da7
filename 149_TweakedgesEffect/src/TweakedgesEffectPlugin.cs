/*
 * Adds a configurable Artistic effect to Paint.NET that draws edges by comparing each source pixel
 * with a Gaussian-blurred copy of the image. OnCreatePropertyCollection defines seven settings,
 * OnCreateConfigUI labels them, and OnSetRenderInfo copies the chosen values into instance fields.
 * Render then reads those fields. OnRender passes each region of interest to Render. Render first
 * blurs the source into the destination, then walks the same rectangle and writes either an
 * outline colour or a background colour to each pixel, based on brightness tests between the
 * source and blurred values.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;

namespace TweakedgesEffect
{
    /// <summary>
    /// Links the metadata class above to this effect and sets the name shown in the menu.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Tweakedges")]
    public class TweakedgesEffectPlugin : PropertyBasedEffect
    {
        /// <summary>
        /// Holds the ordinal 0–11 of the chosen outline option. Render's first switch uses it as
        /// its case value.
        /// </summary>
        private byte Amount3;
        /// <summary>
        /// Holds the ordinal 0–11 of the chosen background option, which picks the case in Render's
        /// second switch.
        /// </summary>
        private byte Amount4;
        /// <summary>
        /// Lower tone limit, where tone is the sum of blue, green and red (0–765). A pixel can be
        /// outline only when its tone is strictly above this value.
        /// </summary>
        private int Amount6;
        /// <summary>
        /// When true, Render applies the light-outline test instead of the dark-outline test.
        /// </summary>
        private bool Amount7;

        public static string StaticName
        {
            get
            {
                return "Tweak edges";
            }
        }

        public static Image StaticIcon
        {
//
//            For this static icon to work, the icon.png file must be
//           compiled as an embedded resource
//
            get
            {
                // Loads the embedded image by this type's namespace plus the file name, creating a
                // new Bitmap on every get.
                return new Bitmap(typeof(TweakedgesEffectPlugin), "Tweak edges icon.png");
            }
        }

        /// <summary>
        /// These keys tie each property in the collection to its dialog control and to the lookups
        /// in OnSetRenderInfo.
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
        }
        // default values
        int Amount1 = 5;	// Blur radius
        /// <summary>
        /// These initializers match the property defaults, but OnSetRenderInfo overwrites every
        /// field from the token.
        /// </summary>
        int Amount2 = -10;	// 3bw threshold
        /// <summary>
        /// Render switches on the ordinal of the selected member, so a member's position, not its
        /// name, picks the outline colour. Reordering the members changes the output.
        /// </summary>
        public enum Amount3Options	// Outline colours
        {
            Amount3Option1,
            Amount3Option2,
            Amount3Option3,
            Amount3Option4,
            Amount3Option5,
            Amount3Option6,
            Amount3Option7,
            Amount3Option8,
            Amount3Option9,
            Amount3Option10,
            Amount3Option11,
            Amount3Option12
        }
        /// <summary>
        /// As with the outline options, the position in this list decides which background case in
        /// Render is used.
        /// </summary>
        public enum Amount4Options	// Background
        {
            Amount4Option1,
            Amount4Option2,
            Amount4Option3,
            Amount4Option4,
            Amount4Option5,
            Amount4Option6,
            Amount4Option7,
            Amount4Option8,
            Amount4Option9,
            Amount4Option10,
            Amount4Option11,
            Amount4Option12
        }
        /// <summary>
        /// Upper tone limit. The default 765 is the largest possible sum of three bytes, so the
        /// upper test passes for every pixel.
        /// </summary>
        int Amount5 = 765;	//Int window

        /// <summary>
        /// Places the effect under the Artistic submenu and marks it configurable, so a settings
        /// dialog opens.
        /// </summary>
        public TweakedgesEffectPlugin()
            : base(StaticName, StaticIcon, SubmenuNames.Artistic, EffectFlags.Configurable)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            // Radius, range 1–100, is passed unchanged to the Gaussian blur in Render.
            props.Add(new Int32Property(PropertyNames.Amount1, 5, 1, 100));
            // Offset L in the edge test. At the default of -10, the source must be more than 10
            // tone steps darker than the blur (or lighter, in light mode) to count as an edge.
            props.Add(new Int32Property(PropertyNames.Amount2, -10, -255, 255));
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount3Options>(PropertyNames.Amount3, Amount3Options.Amount3Option1, false));
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount4Options>(PropertyNames.Amount4, Amount4Options.Amount4Option1, false));
            // Both tone limits range over 0–765 because tone is the sum of three channel bytes.
            props.Add(new Int32Property(PropertyNames.Amount5, 765, 0, 765));
            props.Add(new Int32Property(PropertyNames.Amount6, 0, 0, 765));

            props.Add(new BooleanProperty(PropertyNames.Amount7, false));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            //
            // Customize the name of the properties and enum values to be more user friendly.
            //
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "blur radius - smoothness");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "black/white threshold");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "outline properties");
            // Fetches the list control so that each enum value can get its own label.
            PropertyControlInfo Amount3Control = configUI.FindControlForPropertyName(PropertyNames.Amount3);
            // The label numbers match the case numbers in Render's outline switch.
            Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option1, "0.black");
            Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option2, "1.primary colour");
            Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option3, "2.transparent");
            Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option4, "3.source");
            Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option5, "4.dark source");
            Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option6, "5.light source");
            Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option7, "6.blur");
            Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option8, "7.dark blur");
            Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option9, "8.light blur");
            Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option10, "9.greys");
            Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option11, "10.secondary");
            Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option12, "11.white");

            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "background properties");
            PropertyControlInfo Amount4Control = configUI.FindControlForPropertyName(PropertyNames.Amount4);
            // The labels follow the member order, and that order is what Render's background
            // switch tests.
            Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option1, "0.transparent");
            Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option2, "1.white");
            Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option3, "2.secondary colour");
            Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option4, "3.source");
            Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option5, "4.light source");
            Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option6, "5.dark source");
            Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option7, "6.blur");
            Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option8, "7.light blur");
            Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option9, "8. dark blur");
            Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option10, "5.greys");
            Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option11, "6.primary");
            Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option12, "7.black");

            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "background if tone above this");
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "background if tone below this");
            // The display name is cleared, and the description below supplies the text shown for
            // the checkbox.
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.Description, "detect light outlines");
            return configUI;
        }


        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // Copies each setting into a field so the per-pixel loop reads plain fields instead of
            // querying the token.
            Amount1 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount1)).Value;
            Amount2 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount2)).Value;
            //unfortunatey, Static List Choice Properties return an object, not an int.
            Amount3 = (byte)(int)((StaticListChoiceProperty)newToken.GetProperty(PropertyNames.Amount3)).Value;
            // The (int) cast unboxes the enum value to its ordinal 0–11, which fits in a byte.
            Amount4 = (byte)(int)((StaticListChoiceProperty)newToken.GetProperty(PropertyNames.Amount4)).Value;

            Amount5 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount5)).Value;
            Amount6 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount6)).Value;
            Amount7 = ((BooleanProperty)newToken.GetProperty(PropertyNames.Amount7)).Value;

            // The base call comes after the fields are set, so the render state is complete before
            // rendering.
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Sets the text in the settings dialog's title bar.
            props[ControlInfoPropertyNames.WindowTitle].Value = "Tweak edges               Sample Author             August2011";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0) return;
            // Handles rois[startIndex] through rois[startIndex + length - 1]. Each rectangle gets
            // its own blur pass and edge pass.
            for (int i = startIndex; i < startIndex + length; ++i)
            {


                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);

            }
        }

        void Render(Surface dst, Surface src, Rectangle rect)
        {

            {
                //blur part calls a pdn Gaussian blur effect
                GaussianBlurEffect blurEffect = new GaussianBlurEffect();
                // A fresh GaussianBlurEffect is set up with the user's radius and renders src into
                // dst for this rectangle only. Afterwards dst holds the blurred image that the
                // loop below reads.
                PropertyCollection blurProps = blurEffect.CreatePropertyCollection();
                PropertyBasedEffectConfigToken blurToken = new PropertyBasedEffectConfigToken(blurProps);
                blurToken.SetPropertyValue(GaussianBlurEffect.PropertyNames.Radius, Amount1);  //Radius
                blurEffect.SetRenderInfo(blurToken, new RenderArgs(dst), new RenderArgs(src));
                // The blur must finish before the loop runs, because V and the blur-based colour
                // options read dst.
                blurEffect.Render(new Rectangle[] { rect }, 0, 1);
            }

            //the rest calls standard paint.net functionality
            //                              
            ColorBgra pc = EnvironmentParameters.PrimaryColor;
            // Primary and secondary colours are read once per rectangle, not once per pixel.
            ColorBgra SC = EnvironmentParameters.SecondaryColor;
            ColorBgra dc = new ColorBgra();
            // The background channels are declared outside the pixel loop. Background option 0
            // sets only G to 0, so D, E and F keep 255 or whatever an earlier pixel in this
            // rectangle left in them.
            int D = 255;
            int E = 255;
            int F = 255;
            int G = 255;
            // L is the user offset used in both edge tests below.
            int L = Amount2;

            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    ColorBgra SCP2 = src[x, y];
                    // R, S, T and U hold the source blue, green, red and alpha. They are later
                    // overwritten with the chosen result channels.
                    int R = SCP2.B;
                    int S = SCP2.G;
                    int T = SCP2.R;
                    int U = SCP2.A;

                    //add the blue, green and red from the destination
                    int V = dst[x, y].B + dst[x, y].G + dst[x, y].R;

                    // W is the source tone and V is the blurred tone, both in 0–765. For example,
                    // white gives 255 + 255 + 255 = 765.
                    int W = R + S + T;

                    // O, N, P and Z are the outline blue, green, red and alpha. They start as
                    // opaque black, and an Amount3 outside 0–11 leaves them that way.
                    int O = 0;
                    int N = 0;
                    int P = 0;
                    int Z = 255;

                    byte Amount3a = Amount3;
                    switch (Amount3a)
                    {
                        case 0:	//0.black
                            O = 0;
                            N = 0;
                            P = 0;
                            Z = 255;
                            break;
                        case 1:	//1.primary colour
                            O = pc.B;
                            N = pc.G;
                            P = pc.R;
                            Z = pc.A;
                            break;
                        case 2:	//2.transparent
                            // Keeps the source colour but sets alpha 0, so outline pixels become
                            // fully transparent.
                            O = R;
                            N = S;
                            P = T;
                            Z = 0;
                            break;
                        case 3:	//3.source
                            O = R;
                            N = S;
                            P = T;
                            Z = U;
                            break;

                        case 4:	//4.dark source
                            // The 0.7 factor truncates toward zero, so a channel of 200 becomes
                            // 140.
                            O = (int)((double)R * (0.7));
                            N = (int)((double)S * (0.7));
                            P = (int)((double)T * (0.7));
                            Z = U;
                            break;
                        case 5:	//5.light source
                            // The 1.3 factor can exceed 255: 200 becomes 260, which ClampToByte
                            // later limits to 255.
                            O = (int)((double)R * (1.3));
                            N = (int)((double)S * (1.3));
                            P = (int)((double)T * (1.3));
                            Z = U;
                            break;
                        case 6:	//6.blur
                            // At this point dst still holds the blurred pixel, because this pixel
                            // is written only at the end of the loop body.
                            O = dst[x, y].B;
                            N = dst[x, y].G;
                            P = dst[x, y].R;
                            Z = dst[x, y].A;
                            break;
                        case 7:	//7.dark blur
                            O = (int)((double)(dst[x, y].B) * (0.7));
                            N = (int)((double)(dst[x, y].G) * (0.7));
                            P = (int)((double)(dst[x, y].R) * (0.7));
                            Z = dst[x, y].A;
                            break;
                        case 8:	//8.light blur
                            O = (int)((double)(dst[x, y].B) * (1.3));
                            N = (int)((double)(dst[x, y].G) * (1.3));
                            P = (int)((double)(dst[x, y].R) * (1.3));
                            Z = dst[x, y].A;
                            break;
                        case 9:	//9.greys
                            // Integer division truncates. For example, (10 + 20 + 31) / 3 = 20.
                            O = (R + S + T) / 3;
                            N = (R + S + T) / 3;
                            P = (R + S + T) / 3;
                            Z = U;
                            break;
                        case 10:	//10.secondary
                            O = SC.B;
                            N = SC.G;
                            P = SC.R;
                            Z = SC.A;
                            break;
                        case 11:	//11.white
                            O = 255;
                            N = 255;
                            P = 255;
                            Z = 255;
                            break;
                    }
                    // Picks the background blue, green, red and alpha (D, E, F, G) from the user's
                    // background option.
                    switch (Amount4)
                    {

                        case 0:	//transparent
                            G = 0;
                            break;
                        case 1:	//white
                            D = 255;
                            E = 255;
                            F = 255;
                            G = 255;
                            break;
                        case 2:	//secondary
                            D = SC.B;
                            E = SC.G;
                            F = SC.R;
                            G = SC.A;
                            break;
                        case 3:	//source
                            D = R;
                            E = S;
                            F = T;
                            G = U;
                            break;
                        case 4:	//light source

                            // Values above 255 here are also limited by the final ClampToByte.
                            D = (int)((double)R * (1.3));
                            E = (int)((double)S * (1.3));
                            F = (int)((double)T * (1.3));
                            G = U;
                            break;
                        case 5:	//dark source

                            D = (int)((double)R * (0.7));
                            E = (int)((double)S * (0.7));
                            F = (int)((double)T * (0.7));
                            G = U;
                            break;
                        case 6:	//blur
                            D = dst[x, y].B;
                            E = dst[x, y].G;
                            F = dst[x, y].R;
                            G = dst[x, y].A;
                            break;
                        case 7:	//light blur
                            D = (int)((double)(dst[x, y].B) * (1.3));
                            E = (int)((double)(dst[x, y].G) * (1.3));
                            F = (int)((double)(dst[x, y].R) * (1.3));
                            G = dst[x, y].A;
                            break;
                        case 8:	//dark blur

                            D = (int)((double)(dst[x, y].B) * (0.7));
                            E = (int)((double)(dst[x, y].G) * (0.7));
                            F = (int)((double)(dst[x, y].R) * (0.7));
                            G = dst[x, y].A;
                            break;
                        case 9:	//greys

                            D = (R + S + T) / 3;
                            E = (R + S + T) / 3;
                            F = (R + S + T) / 3;
                            G = U;
                            break;
                        case 10:	//primary

                            D = pc.B;
                            E = pc.G;
                            F = pc.R;
                            G = pc.A;
                            break;
                        case 11:	//black
                            D = 0;
                            E = 0;
                            F = 0;
                            G = 255;
                            break;
                    }

                    // Dark-outline test: the pixel takes the outline colour when its tone is below
                    // the blurred tone plus L and lies in (Amount6, Amount5]. With L = -10, V =
                    // 600 and W = 585, the check 585 < 590 holds, so the pixel becomes outline.
                    if (!Amount7)
                    {

                        if (W < V + L & W <= Amount5 & W > Amount6)
                        {
                            R = O;
                            S = N;
                            T = P;
                            U = Z;
                        }
                        else
                        {
                            R = D;
                            S = E;
                            T = F;
                            U = G;
                        }
                    }

                    // Light-outline test: the source must exceed the blurred tone minus L. With L
                    // = -10, V = 600 and W = 615, the check 615 > 610 holds, so the pixel becomes
                    // outline.
                    if (Amount7)
                    {

                        if (W > V - L & W <= Amount5 & W > Amount6)
                        {
                            R = O;
                            S = N;
                            T = P;
                            U = Z;
                        }
                        else
                        {
                            R = D;
                            S = E;
                            T = F;
                            U = G;
                        }
                    }
                    // ClampToByte limits each channel to 0–255 before packing, which covers the
                    // 1.3-scaled values.
                    dc = ColorBgra.FromBgra(
                        Int32Util.ClampToByte(R),
                        Int32Util.ClampToByte(S),
                        Int32Util.ClampToByte(T),
                        Int32Util.ClampToByte(U));
                    // Overwriting the blurred value here is fine because this pixel's blurred
                    // value has already been read, and no other pixel reads it.
                    dst[x, y] = dc;


                }
            }
        }
    }
}
