/*
 * Provides a configurable Paint.NET noise effect that randomly decides, pixel by pixel, whether to
 * replace the source with a noise colour from one of seven modes, blended with the source.
 * OnCreatePropertyCollection and OnCreateConfigUI declare six settings and their labels.
 * OnSetRenderInfo copies the chosen values into fields before rendering. OnRender then builds a
 * per-thread Random, seeded from an instance seed, the reseed value and the first rectangle's
 * position, and hands each rectangle to Render. Render reads the source surface, writes the
 * destination and relies on OnRender having set that thread's generator first.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

//*************************************************************************
//                                                                        *
//                          Noise Choice                                  *
//                                                                        *
//*************************************************************************

namespace noisechoiceEffect
    {
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "NoiseChoice")]
    public class noisechoiceEffectPlugin : PropertyBasedEffect
        {
        public noisechoiceEffectPlugin()
            : base(StaticName, StaticImage, SubmenuNames.Noise, EffectFlags.Configurable)
            {
                // Ticks is truncated to int, so each new instance seeds differently and the same
                // settings give different noise in another instance.
                this.instanceSeed = (int)DateTime.Now.Ticks;
        }

        /// <summary>
        /// These keys tie together the property collection, the UI labels and the reads in
        /// OnSetRenderInfo.
        /// </summary>
        public enum PropertyNames
            {
                Amount1, Amount2, Amount3, Amount4, Amount5, Amount6
            }

        public static string StaticName
            {
            get { return ("NoiseChoice"); }
            }

        public static System.Drawing.Image StaticImage
            {
            get { return (NoiseChoice.Properties.Resources.Noisechoice); }
            }

    protected override PropertyCollection OnCreatePropertyCollection()
            {
                var Properties = new List<Property>();
                {
                    // Amount1 is the replacement threshold, 0 to 255 with a default of 128. It is
                    // compared against a random byte in Render.
                    Properties.Add(new Int32Property(PropertyNames.Amount1, 128, 0, 255));
                    Properties.Add(StaticListChoiceProperty.CreateForEnum<Amount2Options>(PropertyNames.Amount2, Amount2Options.Amount2Option1, false));
                    // Amount3 runs from 0 to 1. At 0 the noise colour is used fully; at 1 the
                    // output keeps the source colour.
                    Properties.Add(new DoubleProperty(PropertyNames.Amount3, 0, 0, 1.0));
                    Properties.Add(new BooleanProperty(PropertyNames.Amount4, true));
                    Properties.Add(new BooleanProperty(PropertyNames.Amount5, true));
                    // Amount6 is the reseed value in 0 to 255. It is shown as an entropy-seed
                    // button below.
                    Properties.Add(new Int32Property(PropertyNames.Amount6, 0, 0, 255));
                }

                return new PropertyCollection(Properties);
            }
        /// <summary>
        /// Render switches on each option's position (0 to 6), so reordering these members changes
        /// which mode each entry selects.
        /// </summary>
        public enum Amount2Options
            {
            Amount2Option1,
            Amount2Option2,
            Amount2Option3,
            Amount2Option4,
            Amount2Option5,
            Amount2Option6,
            Amount2Option7
            }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
            {
                var configUi = CreateDefaultConfigUI(props);
                {
                    configUi.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "probability (spacing)");
                    configUi.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "colour of noise");
                    PropertyControlInfo amount2Ui = configUi.FindControlForPropertyName(PropertyNames.Amount2);
                    amount2Ui.SetValueDisplayName(Amount2Options.Amount2Option1, "random coloured opaque");
                    amount2Ui.SetValueDisplayName(Amount2Options.Amount2Option2, "random primary to secondary");
                    amount2Ui.SetValueDisplayName(Amount2Options.Amount2Option3, "random greys, opaque");
                    amount2Ui.SetValueDisplayName(Amount2Options.Amount2Option4, "primary color only");
                    amount2Ui.SetValueDisplayName(Amount2Options.Amount2Option5, "secondary color only");
                    amount2Ui.SetValueDisplayName(Amount2Options.Amount2Option6, "random transparency only");
                    amount2Ui.SetValueDisplayName(Amount2Options.Amount2Option7, "inverted source");

                    // The padded label puts "noise colour" at the slider's 0 end and "source
                    // colour" at its 1 end, matching how Amount3 weights the source.
                    configUi.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "noise colour            blend                 source colour");
                    configUi.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderLargeChange, 0.25);
                    configUi.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderSmallChange, 0.05);
                    configUi.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.UpDownIncrement, 0.01);
                    // The display name is left empty so the description text serves as the
                    // checkbox caption.
                    configUi.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, string.Empty);
                    configUi.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.Description, "noise on object only");
                    configUi.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, string.Empty);
                    configUi.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.Description, "keep edge translucency (for text)");
                    configUi.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, string.Empty);
                    // The EntropySeed control shows a Reseed button that changes Amount6. A new
                    // value gives a new random pattern through randomSeed.
                    configUi.SetPropertyControlType(PropertyNames.Amount6, PropertyControlType.EntropySeed);
                    configUi.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.ButtonText, "Reseed");
                }


                return configUi;
            }

            /// <summary>
            /// These defaults only hold until OnSetRenderInfo overwrites every field from the
            /// token.
            /// </summary>
            private int Amount1 = 128;
            private byte Amount2;
            private double Amount3;
            private bool Amount4 = true;
            private bool Amount5 = true;
            private byte Amount6;

            /// <summary>
            /// Runs before rendering and copies the dialog's values into fields, which Render then
            /// reads.
            /// </summary>
            protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
            {
                this.Amount1 = newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
                // The enum is cast to its position and stored as a byte, giving 0 to 6 to match
                // the switch cases in Render.
                this.Amount2 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount2).Value;
                this.Amount3 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount3).Value;
                this.Amount4 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount4).Value;
                this.Amount5 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount5).Value;
                this.Amount6 = (byte)newToken.GetProperty<Int32Property>(PropertyNames.Amount6).Value;
                // This part of the generator seed changes only when the Reseed button changes
                // Amount6.
                this.randomSeed = (byte)this.Amount6;
                base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
            }

            /// <summary>
            /// Replaces the dialog's window title with a fixed string before the base class applies
            /// the rest of the window properties.
            /// </summary>
            protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
            {
                // Change the effect's window title
                props[ControlInfoPropertyNames.WindowTitle].Value = "Noise choice                           July 2014 Sample Author";
                base.OnCustomizeConfigUIWindowProperties(props);
            }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
            {
            if (length == 0)
                return;

            // Get our random number generator for the rect.
            noisechoiceEffectPlugin.RandomNumber = this.GetRandomNumberGenerator(rois, startIndex);

            // Every rectangle in this batch shares the one generator created above, so their
            // random streams run on from each other.
            for (int i = startIndex; i < startIndex + length; ++i)
                {
                this.Render(this.DstArgs.Surface, this.SrcArgs.Surface, rois[i]);
                }
        }

            /// <summary>
            /// Each thread has its own generator, so concurrent OnRender calls do not share a
            /// Random. The field is null on a thread until OnRender assigns it there.
            /// </summary>
            [ThreadStatic]
        private static Random RandomNumber;

        private int randomSeed, instanceSeed;

        private Random GetRandomNumberGenerator(Rectangle[] rois, int startIndex)
        {
            var roi = rois[startIndex];
            // Mixes the seeds with XOR at different bit offsets. With Amount6 = 3 and a rectangle
            // at (10, 20), the seed is instanceSeed ^ 196608 ^ 2560 ^ 20. A repeated render with
            // the same instance, seed and rectangle therefore repeats its noise.
            return new Random(this.instanceSeed ^ (this.randomSeed << 16) ^ (roi.X << 8) ^ roi.Y);
        }



        private void Render(Surface dst, Surface src, Rectangle rect)
        {
            // Each channel is copied into an int so the blends can be computed without byte
            // overflow and clamped only at the end.
            ColorBgra pixel;

            // The primary and secondary colours are read once per rectangle and feed modes 1, 3
            // and 4.
            var primarycol = EnvironmentParameters.PrimaryColor;
            var secondarycol = EnvironmentParameters.SecondaryColor;
            double amount3double = this.Amount3;
            // The weights sum to 1. With Amount3 = 0.25 the result is 0.25 × source + 0.75 ×
            // noise.
            double src_thresh = 1 - this.Amount3;

            for (int y = rect.Top; y < rect.Bottom; y++)
            {

                for (int x = rect.Left; x < rect.Right; x++)
                {
                    pixel = src[x, y];
                    int pixel_B = pixel.B;
                    int pixel_G = pixel.G;
                    int pixel_R = pixel.R;
                    int pixel_A = pixel.A;

                    // advance the generator once per channel
                    RandomNumber.Next(256);
                    // These draws are discarded. They only move the generator along, so each pixel
                    // consumes at least four values before any are used.
                    RandomNumber.Next(256);
                    RandomNumber.Next(256);
                    RandomNumber.Next(256);

                    // The bound Next(10) is drawn again on every test and the body is empty. The
                    // loop's only effect is to consume a varying number of random values, at least
                    // one, before the replacement test.
                    for (int count = 0; count < (byte)RandomNumber.Next(10); count++)
                    { }

                    // A pixel is replaced when the random byte is at most Amount1, a chance of
                    // (Amount1 + 1)/256. At 128 that is 129/256; at 255 every pixel is replaced;
                    // at 0 the chance is 1/256.
                    if ((byte)RandomNumber.Next(256) > this.Amount1)

                        {
                                // The int channel copies stay untouched on this path, so the
                                // output built from them at the end equals the source pixel.
                                pixel = src[x, y];	// no change colour
                        }
                    else

                        {
                        // Amount2 holds the option's position, so case 0 is the first list entry
                        // and case 6 the last.
                        switch (this.Amount2)
                            {
                            case 0: // "random coloured opaque"
                                    // Each channel gets its own draw. For example, B = 100,
                                    // Amount3 = 0.25 and a draw of 200 give floor(25 + 150) = 175.
                                    pixel_B = (int)Math.Floor(((pixel_B * amount3double) + ((byte)RandomNumber.Next(256) * src_thresh)));
                                    pixel_G = (int)Math.Floor(((pixel_G * amount3double) + ((byte)RandomNumber.Next(256) * src_thresh)));
                                    pixel_R = (int)Math.Floor(((pixel_R * amount3double) + ((byte)RandomNumber.Next(256) * src_thresh)));
                                    pixel_A = 255;
                                    break;

                            case 1: // "random primary to secondary"
                                    // col2Prop lies between 0 and 255/256. It weights the primary
                                    // colour, and its complement weights the secondary, so the
                                    // noise colour falls on the line between them.
                                    double col2Prop = (byte)RandomNumber.Next(256) / 256.0;
                                    double col1Prop = 1.0 - col2Prop;

                                    pixel_B = (int)Math.Floor((pixel_B * amount3double) + (((col2Prop * primarycol.B) + (col1Prop * secondarycol.B)) * src_thresh));
                                    pixel_G = (int)Math.Floor((pixel_G * amount3double) + (((col2Prop * primarycol.G) + (col1Prop * secondarycol.G)) * src_thresh));
                                    pixel_R = (int)Math.Floor((pixel_R * amount3double) + (((col2Prop * primarycol.R) + (col1Prop * secondarycol.R)) * src_thresh));
                                    // Unlike modes 0 and 2, alpha is also blended toward the mixed
                                    // colour instead of being forced opaque.
                                    pixel_A = (int)Math.Floor((pixel_A * amount3double) + (((col2Prop * primarycol.A) + (col1Prop * secondarycol.A)) * src_thresh));
                                    break;

                            case 2: // "random greys, opaque"
                                        // One draw feeds all three channels, which is what makes
                                        // the noise grey.
                                        int newcol = (byte)RandomNumber.Next(256);
                                        pixel_B = (int)Math.Floor((pixel_B * amount3double) + (newcol * src_thresh));
                                        pixel_G = (int)Math.Floor((pixel_G * amount3double) + (newcol * src_thresh));
                                        pixel_R = (int)Math.Floor((pixel_R * amount3double) + (newcol * src_thresh));
                                        pixel_A = 255;
                                        break;

                            case 3: // "primary color only"
                                        // Both weights apply to the primary colour and sum to 1,
                                        // so the noise colour is exactly the primary. The draw
                                        // still consumes a random value.
                                        col2Prop = (byte)RandomNumber.Next(256) / 256.0;
                                        col1Prop = 1.0 - col2Prop;

                                        pixel_B = (int)Math.Floor((pixel_B * amount3double) + (((col2Prop * primarycol.B) + (col1Prop * primarycol.B)) * src_thresh));
                                        pixel_G = (int)Math.Floor((pixel_G * amount3double) + (((col2Prop * primarycol.G) + (col1Prop * primarycol.G)) * src_thresh));
                                        pixel_R = (int)Math.Floor((pixel_R * amount3double) + (((col2Prop * primarycol.R) + (col1Prop * primarycol.R)) * src_thresh));
                                        pixel_A = (int)Math.Floor((pixel_A * amount3double) + (((col2Prop * primarycol.A) + (col1Prop * primarycol.A)) * src_thresh));
                                        break;

                            case 4: // "secondary color only"
                                        // As in case 3, the weights cancel to the secondary colour
                                        // alone while still consuming one draw.
                                        col2Prop = (byte)RandomNumber.Next(256) / 256.0;
                                        col1Prop = 1.0 - col2Prop;

                                        pixel_B = (int)Math.Floor((pixel_B * amount3double) + (((col2Prop * secondarycol.B) + (col1Prop * secondarycol.B)) * src_thresh));
                                        pixel_G = (int)Math.Floor((pixel_G * amount3double) + (((col2Prop * secondarycol.G) + (col1Prop * secondarycol.G)) * src_thresh));
                                        pixel_R = (int)Math.Floor((pixel_R * amount3double) + (((col2Prop * secondarycol.R) + (col1Prop * secondarycol.R)) * src_thresh));
                                        pixel_A = (int)Math.Floor((pixel_A * amount3double) + (((col2Prop * secondarycol.A) + (col1Prop * secondarycol.A)) * src_thresh));
                                        break;

                            case 5: // "random transparency only"
                                        // Only alpha is blended with a random byte; the colour
                                        // channels keep the source values.
                                        pixel_A = (int)Math.Floor((pixel_A * amount3double) + ((byte)RandomNumber.Next(256) * src_thresh));
                                        break;

                            case 6: // "inverted source"
                                        // No random value is drawn here. For example, B = 100 with
                                        // Amount3 = 0 becomes 155.
                                        pixel_B = (int)Math.Floor((pixel_B * amount3double) + ((255 - pixel_B) * src_thresh));
                                        pixel_G = (int)Math.Floor((pixel_G * amount3double) + ((255 - pixel_G) * src_thresh));
                                        pixel_R = (int)Math.Floor((pixel_R * amount3double) + ((255 - pixel_R) * src_thresh));
                                        pixel_A = 255;
                                        break;
                                    }
                                    // if src pixel is entirely transparent and keep transparency is checked, keep this pixel fully transparent
                                    if (this.Amount4 && src[x, y].A == 0)
                                    {
                                        // This runs after the switch, so it overrides the opaque
                                        // alpha that modes 0, 2 and 6 set.
                                        pixel_A = 0;
                                    }
                                    // if translucent and preserve translucency checked keep it translucent
                                    if (this.Amount4 && this.Amount5 && src[x, y].A > 0 && src[x, y].A < 255)
                                    {
                                        if (pixel_A<src[x,y].A) // less noise has highest priority
                                            { 
                                                // Scales the noise alpha by the source alpha. For
                                                // example, a source A of 128 and a noise alpha of
                                                // 100 give (int)(100 × 128/255) = 50. A noise alpha
                                                // of 128 or more is replaced by 128 instead.
                                                pixel_A = (int)(pixel_A * ((src[x, y].A) / 255d));
                                            }
                                         else
                                            { pixel_A = src[x, y].A;
                                            }
                                    }
                                }
                                // now convert ints back into ColourBgra using integer clamping
                                pixel = ColorBgra.FromBgra(Int32Util.ClampToByte(pixel_B), Int32Util.ClampToByte(pixel_G), Int32Util.ClampToByte(pixel_R), Int32Util.ClampToByte(pixel_A));
                                // ClampToByte bounds each channel to 0 to 255 before packing.
                                // Since the blend weights sum to 1, the results already stay in
                                // range for the modes above.
                                dst[x, y] = pixel;

                        }
                    }
                }

            }//end Render
        }
