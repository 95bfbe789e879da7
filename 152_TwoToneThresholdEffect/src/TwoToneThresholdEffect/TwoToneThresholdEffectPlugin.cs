/*
 * Adds a Paint.NET adjustment that maps each pixel's brightness onto a blend of two colors. The
 * host builds the dialog from OnCreatePropertyCollection and OnCreateConfigUI. OnSetRenderInfo
 * then copies the chosen values into the fields. OnRender passes each region to Render, which
 * reads only those fields and the environment colors. Pixels at or below the low threshold get the
 * first color and those at or above the high threshold get the second. Pixels in between are
 * blended, either across the full 0–255 brightness range or, with the ratio option on, across the
 * span between the two thresholds.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace TwoToneThresholdEffect {
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName="TwoToneThreshold")]
    [EffectCategory(EffectCategory.Adjustment)]
    public class TwoToneThresholdEffectPlugin : PropertyBasedEffect {
        public static string StaticName {
            get {
                return "TwoToneThreshold";
            }
        }

        public static Image StaticIcon {
            get {
                return TwoToneThreshold.Properties.Resources.TwoToneThreshold;
            }
        }

        private int Amount1; //unscaled thresholds
        /// <summary>
        /// These starting values match the property defaults, and OnSetRenderInfo overwrites every
        /// field before rendering.
        /// </summary>
        private int Amount2 = 255;
        private byte Amount4; //conversion type
        private bool Amount3 = true; //whether to preserve ratio between thresholds
        private byte Amount5; //colors

        public TwoToneThresholdEffectPlugin():base (StaticName, StaticIcon, null, EffectFlags.Configurable)
        {
        }

        /// <summary>
        /// Each member is the key that links a property, its dialog control and the token lookup in
        /// OnSetRenderInfo.
        /// </summary>
        public enum PropertyNames {
            Amount1,
            Amount2,
            Amount3,
            Amount4,
            Amount5,
        }

        protected override PropertyCollection OnCreatePropertyCollection() {
            List<Property> props = new List<Property>();
            props.Add(new Int32Property(PropertyNames.Amount1, 0, 0, 255)); //low threshold
            props.Add(new Int32Property(PropertyNames.Amount2, 255, 0, 255)); //high threshold
            props.Add(new BooleanProperty(PropertyNames.Amount3, true)); //preserve ratio between thresholds
            props.Add(StaticListChoiceProperty.CreateForEnum(PropertyNames.Amount4, Amount4Options.Amount4Option1, false)); //conversion type
            props.Add(StaticListChoiceProperty.CreateForEnum(PropertyNames.Amount5, Amount5Options.Amount5Option1, false)); //color scheme
            
            List<PropertyCollectionRule> rules = new List<PropertyCollectionRule>();
            // Binds the two thresholds as a min/max pair in the dialog. Render still sorts them
            // itself.
            rules.Add(new SoftMutuallyBoundMinMaxRule<int, Int32Property>(PropertyNames.Amount1, PropertyNames.Amount2));

            return new PropertyCollection(props,rules);
		}

        /// <summary>
        /// Order matters: OnSetRenderInfo stores the ordinal, and Render matches 0 to Rec 601
        /// weights, 1 to Rec 709 weights and 2 to the plain average.
        /// </summary>
        public enum Amount4Options {
            Amount4Option1,
            Amount4Option2,
            Amount4Option3,
        }

        /// <summary>
        /// Ordinals map in Render to: 0 primary/secondary, 1 black/white, 2 secondary/primary, 3
        /// white/black, 4 primary/transparent, 5 black/transparent.
        /// </summary>
        public enum Amount5Options {
            Amount5Option1,
            Amount5Option2,
            Amount5Option3,
            Amount5Option4,
            Amount5Option5,
            Amount5Option6,
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props) {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Lo threshold (1st color below)");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Hi threshold (2nd color above)");
            // The empty label leaves the description text as the checkbox's only caption.
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.Description, "Preserve ratio between thresholds");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Type of conversion");
            PropertyControlInfo Amount4Control = configUI.FindControlForPropertyName(PropertyNames.Amount4);
            Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option1, "compensated (rec 601: 0.11B + 0.59G + 0.3R)");
            Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option2, "compensated (rec 709: 0.07B + 0.72G + 0.21R)");
            Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option3, "uncompensated");
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "Colors");
            PropertyControlInfo Amount5Control = configUI.FindControlForPropertyName(PropertyNames.Amount5);
            Amount5Control.SetValueDisplayName(Amount5Options.Amount5Option1, "1.Primary   2.Secondary");
            Amount5Control.SetValueDisplayName(Amount5Options.Amount5Option2, "1.Black   2.White");
            Amount5Control.SetValueDisplayName(Amount5Options.Amount5Option3, "1.Secondary   2.Primary");
            Amount5Control.SetValueDisplayName(Amount5Options.Amount5Option4, "1.White   2.Black  (negative)");
            Amount5Control.SetValueDisplayName(Amount5Options.Amount5Option5, "1.Primary   2.Transparent");
            Amount5Control.SetValueDisplayName(Amount5Options.Amount5Option6, "1.Black   2.Transparent");
            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs) {
            Amount1 = newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
            Amount2 = newToken.GetProperty<Int32Property>(PropertyNames.Amount2).Value;
            Amount3 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount3).Value;
            // The choice value is a boxed enum, so it is unboxed to int and narrowed to byte,
            // giving the option's ordinal.
            Amount4 = (byte)(int)(newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount4)).Value;
            Amount5 = (byte)(int)(newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount5)).Value;
            // The fields are set before the base call, so they hold the new values by the time
            // rendering starts.
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props) {
            // Sets the dialog's title bar text.
            props[ControlInfoPropertyNames.WindowTitle].Value = "Two Tone Threshold               July 2014    Sample Author";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length) {
            // Each rectangle is processed on its own, and the only state it reads is fields fixed
            // in OnSetRenderInfo.
            if (length == 0) return;
            for (int i = startIndex; i < startIndex + length; i++) {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        private void Render(Surface dst, Surface src, Rectangle rect) {
            // Option 0 has no case below, so it keeps these environment colors unchanged.
            ColorBgra PrimaryColor = EnvironmentParameters.PrimaryColor;
            ColorBgra SecondaryColor = EnvironmentParameters.SecondaryColor;

            switch (Amount5) {
                case 1: PrimaryColor = ColorBgra.FromBgra(0, 0, 0, 255);
                        SecondaryColor = ColorBgra.FromBgra(255, 255, 255, 255);
                    break;
                case 2: PrimaryColor = EnvironmentParameters.SecondaryColor;
                        SecondaryColor = EnvironmentParameters.PrimaryColor;
                    break;
                case 3: PrimaryColor = ColorBgra.FromBgra(255, 255, 255, 255);
                        SecondaryColor = ColorBgra.FromBgra(0, 0, 0, 255);
                    break;
                case 4: PrimaryColor = EnvironmentParameters.PrimaryColor;
                        // Keeps the primary's BGR with zero alpha, so blends fade the primary
                        // color out rather than toward black.
                        SecondaryColor = ColorBgra.FromBgra(PrimaryColor.B, PrimaryColor.G, PrimaryColor.R, 0);//transparent
                    break;
                case 5: PrimaryColor = ColorBgra.FromBgra(0, 0, 0, 255);
                        // Fully transparent black, so blended pixels fade only in alpha from the
                        // black first color.
                        SecondaryColor = ColorBgra.FromBgra(0, 0, 0, 0); //transparent
                    break;
            } //case

            // The channels are copied to ints so the blends below can mix them in double
            // arithmetic.
            int ColorB1 = PrimaryColor.B;
            int ColorG1 = PrimaryColor.G;
            int ColorR1 = PrimaryColor.R;
            int ColorA1 = PrimaryColor.A;
            int ColorB2 = SecondaryColor.B;
            int ColorG2 = SecondaryColor.G;
            int ColorR2 = SecondaryColor.R;
            int ColorA2 = SecondaryColor.A;

            //sort thresholds
            int tresholdLow = Amount1;
            int tresholdHi = Amount2;
            // Swapping guarantees low <= high even if the values arrive reversed.
            if (tresholdLow > tresholdHi) {
                tresholdLow = Amount2;
                tresholdHi = Amount1;
            }

            ColorBgra pixelColor;
            int pixelB, pixelG, pixelR, pixelA;
            for (int y = rect.Top; y < rect.Bottom; y++) {
                for (int x = rect.Left; x < rect.Right; x++) {
                    //read pixel
                    pixelColor = src[x, y];
                    pixelB = pixelColor.B;
                    pixelG = pixelColor.G;
                    pixelR = pixelColor.R;
                    pixelA = pixelColor.A;

                    // Stays 0, which maps to the first color, if Amount4 matches no case.
                    double pixelBrightness = 0;
                    switch (Amount4) {
                        case 0: //default: 0.11B + 0.59G + 0.3R
                            // The weights in each mode sum to 1.0, so brightness spans 0–255.
                            pixelBrightness = 0.11 * pixelB + 0.59 * pixelG + 0.3 * pixelR;
                            break;
                        case 1: //Rec709: 0.07B + 0.72G + 0.21R
                            pixelBrightness = 0.07 * pixelB + 0.72 * pixelG + 0.21 * pixelR;
                            break;
                        case 2: //simple (B+G+R)/3
                            pixelBrightness = (pixelB + pixelG + pixelR) / 3.0;
                            break;
                    }//case
                    // This is the blend used when the ratio option is off. For example, brightness
                    // 51 gives a mix of 0.2, so the pixel takes 80% of color 1 and 20% of color 2.
                    double defaultMix = pixelBrightness / 255.0;
                    double defaultMixInverted = 1.0 - defaultMix;
                    pixelB = (int)(defaultMix * ColorB2 + defaultMixInverted * ColorB1);
                    pixelG = (int)(defaultMix * ColorG2 + defaultMixInverted * ColorG1);
                    pixelR = (int)(defaultMix * ColorR2 + defaultMixInverted * ColorR1);
                    // Output alpha never exceeds the source alpha, so transparent source pixels
                    // stay transparent.
                    pixelA = (int)Math.Min((defaultMix * ColorA2 + defaultMixInverted * ColorA1), pixelColor.A);

                    //between thresholds? "hard" mix:
                    if (Amount3 && pixelBrightness > tresholdLow && pixelBrightness < tresholdHi) {
                        double auxDelta = tresholdHi - tresholdLow;
                        double auxMix = (pixelBrightness - tresholdLow) / auxDelta;
                        if (auxMix < 0) auxMix = 0;
                        if (auxMix > 1) auxMix = 1;

                        double auxMixInverted = 1 - auxMix;
                        pixelB = (int)(auxMix * ColorB2 + auxMixInverted * ColorB1);
                        pixelG = (int)(auxMix * ColorG2 + auxMixInverted * ColorG1);
                        pixelR = (int)(auxMix * ColorR2 + auxMixInverted * ColorR1);
                        pixelA = (int)Math.Min(auxMix * ColorA2 + auxMixInverted * ColorA1, pixelColor.A);
                    }

                    //== or <= low?
                    if (pixelBrightness <= tresholdLow) {
                        pixelB = ColorB1;
                        pixelG = ColorG1;
                        pixelR = ColorR1;
                        pixelA = Math.Min(ColorA1, pixelColor.A);
                    }

                    //== or >= high?
                    if (pixelBrightness >= tresholdHi) {
                        // The same min with source alpha applies here as in every other branch.
                        pixelB = ColorB2;
                        pixelG = ColorG2;
                        pixelR = ColorR2;
                        pixelA = Math.Min(ColorA2, pixelColor.A);
                    }

                    //update the result
                    pixelColor = ColorBgra.FromBgra(Int32Util.ClampToByte(pixelB), Int32Util.ClampToByte(pixelG), Int32Util.ClampToByte(pixelR), Int32Util.ClampToByte(pixelA));
                    dst[x, y] = pixelColor;
                }
            } //y loop
        }
    }
}
