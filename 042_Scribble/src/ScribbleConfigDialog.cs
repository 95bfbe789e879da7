/*
 * A Paint.NET effect settings dialog that holds a ScribbleConfigToken in step with its controls.
 * Most settings are shown twice, as a slider and a numeric up-down, and each pair of ValueChanged
 * handlers copies the value across. InitDialogFromToken writes a token into the controls, and
 * InitTokenFromDialog reads them back. Any control change goes through UpdateConfigToken, which
 * calls FinishTokenUpdate only while suppressTokenUpdateCounter is zero. Bulk writes (loading a
 * token, applying a preset) raise that counter first, so the whole batch causes one update instead
 * of one per control. Settings can also be saved to and loaded from XML with XmlSerializer.
 */
using System;
using FurBlur;
using PaintDotNet;
using PaintDotNet.Effects;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Resources;

namespace Scribble
{
    public partial class ScribbleConfigDialog : PaintDotNet.Effects.EffectConfigDialog
    {

        // Multiplier for converting effect float(double) parameters to slider values.
        static readonly double ToIntScale = Math.Pow(10, 2);

        // Multiplier for converting slider values to effect float(double) parameters.
        static readonly double FromIntScale = Math.Pow(10, -2);

        /// <summary>
        /// This method is overriden by sub-classes to initialize/create the
        /// EffectConfigToken that holds the gathered information from the UI.
        /// </summary>
        protected override void InitialInitToken()
        {
            // The numbers 40, 10, 5, 60 and 120 match the values the reset buttons and the Default
            // preset restore.
            theEffectToken = new ScribbleConfigToken(PresetStyle.Default, BackColour.BGrey, ForeColour.FtbCols, 40.0, 10.0, 0.0, 0.0, 0.0,
                            5, 60.0, 120.0, 0.0, 0.0, TonePriority.Noprior, 0);
        }

        /// <summary>
        /// This method is overriden by sub-classes to initialize the dialog's UI from
        /// whatever information is in the given EffectConfigToken.
        /// </summary>
        protected override void InitDialogFromToken(EffectConfigToken effectTokenCopy)
        {
            // The cast throws InvalidCastException if the token is not a ScribbleConfigToken.
            ScribbleConfigToken effectToken = (ScribbleConfigToken)effectTokenCopy;

            //Keeps the updater from going off while updating.
            this.suppressTokenUpdateCounter++;

            // Set input values based on the effectToken
            presetCombo.SelectedIndex = (int)effectToken.Preset;
            // presetCombo is set before everything else. If its index changes, its handler
            // overwrites the other controls with preset values, and the assignments below then
            // replace those with the token's own values. Each enum is cast straight to a list
            // position, so a value outside the combo's item count throws
            // ArgumentOutOfRangeException.
            backColourCombo.SelectedIndex = (int)effectToken.BackgroundColour;
            foreColourCombo.SelectedIndex = (int)effectToken.ForegroundColour;
            // NumericUpDown.Value throws ArgumentOutOfRangeException outside the control's
            // Minimum..Maximum range, for example above 200 here. Each assignment fires that
            // pair's handlers, whose UpdateConfigToken calls do nothing while the counter is
            // raised.
            repCountUpDown.Value = (decimal)effectToken.Repititions;
            lengthMultUpDown.Value = (decimal)effectToken.LengthMult;
            crossHatchUpDown.Value = (decimal)effectToken.CrossHatch;
            lengthToneUpDown.Value = (decimal)effectToken.LengthTone;
            toneFreqUpDown.Value = (decimal)effectToken.ToneFreq;
            // The slider is set here, and its handler copies the value into toneBandUpDown.
            toneBandSlider.Value = (int)effectToken.ToneBands;//no up/down equivilent
            angLightUpDown.Value = (decimal)effectToken.AngleLite;
            angDarkUpDown.Value = (decimal)effectToken.AngleDark;
            humanizeUpDown.Value = (decimal)effectToken.Humanize;
            blurAmountUpDown.Value = (decimal)effectToken.BlurRatio;
            tonePriorityCombo.SelectedIndex = (int)effectToken.TonePriority;

            // The counter is raised and lowered rather than set, so nested suppression still
            // works. When the preset handler runs inside this method, the counter goes 1→2→1 and
            // no update escapes until this decrement.
            suppressTokenUpdateCounter--;
        }

        /// <summary>
        /// This method is overriden by sub-classes to write the configuration data from the
        /// dialog controls into the EffectConfigToken.
        /// </summary>
        protected override void InitTokenFromDialog()
        {
            // Values are read from the up-downs rather than the sliders, so they keep both decimal
            // places. Tone bands are read from the slider, which holds the same integer.
            ScribbleConfigToken effectToken = (ScribbleConfigToken)theEffectToken;
            effectToken.Preset = (PresetStyle)presetCombo.SelectedIndex;
            effectToken.BackgroundColour = (BackColour)backColourCombo.SelectedIndex;
            effectToken.ForegroundColour = (ForeColour)foreColourCombo.SelectedIndex;
            effectToken.Repititions = (double)repCountUpDown.Value;
            effectToken.LengthMult = (double)lengthMultUpDown.Value;
            effectToken.CrossHatch = (double)crossHatchUpDown.Value;
            effectToken.LengthTone = (double)lengthToneUpDown.Value;
            effectToken.ToneFreq = (double)toneFreqUpDown.Value;
            effectToken.ToneBands = (int)toneBandSlider.Value; //.Value is slider equivilent
            effectToken.AngleLite = (double)angLightUpDown.Value;
            effectToken.AngleDark = (double)angDarkUpDown.Value;
            effectToken.Humanize = (double)humanizeUpDown.Value;
            effectToken.BlurRatio = (double)blurAmountUpDown.Value;
            effectToken.TonePriority = (TonePriority)tonePriorityCombo.SelectedIndex;
            // randomSeed only reaches the token here; reseedBtn_Click changes the field.
            effectToken.RandomSeed = randomSeed;
        }

        /// <summary>
        /// This is the single gate every handler uses to push control values into the token. It
        /// does nothing while a bulk write holds suppressTokenUpdateCounter above zero.
        /// </summary>
        private void UpdateConfigToken()
        {
            if (this.suppressTokenUpdateCounter == 0)
            {
                FinishTokenUpdate();
            }
        }


        /// <summary>
        /// Conert a scaled slider value to a full value
        /// </summary>
        private static decimal FromSliderValue(int sliderValue)
        {
            // It multiplies by 0.01, so slider -95 gives -0.95 and 65 gives 0.65.
            return (decimal)((double)sliderValue * FromIntScale);
        }

        /// <summary>
        /// Convert a full value to a scaled slider value
        /// </summary>
        private static int ToSliderValue(decimal upDownValue)
        {
            // It multiplies by 100 and casts to int, which truncates toward zero. 0.657 gives 65,
            // and -0.2 gives -20.
            return (int)(upDownValue * (decimal)ToIntScale);
        }

        void okBtn_Click(object sender, EventArgs e)
        {
            // The token is updated once more so it holds the final control values when the dialog
            // closes with OK.
            FinishTokenUpdate();
            DialogResult = DialogResult.OK;
            Close();
        }

        void cancelBtn_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        void presetCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Suppression covers every control write in the switch, so each write's handler skips
            // its update. The single UpdateConfigToken after the decrement then updates the token
            // once.
            suppressTokenUpdateCounter++;
            switch ((PresetStyle)this.presetCombo.SelectedIndex)
            {
                // Rep count and length multiplier are not touched by any preset case.
                case PresetStyle.Default:
                    /// Sets the other control variables back to the default.
                    backColourCombo.SelectedIndex = 0;
                    foreColourCombo.SelectedIndex = 0;
                    crossHatchUpDown.Value = 0;
                    lengthToneUpDown.Value = 0;
                    toneFreqUpDown.Value = 0;
                    toneBandSlider.Value = 5;
                    //angle frame
                    angLightUpDown.Value = 60;
                    angDarkUpDown.Value = 120;
                    humanizeUpDown.Value = 0;
                    blurAmountUpDown.Value = 0;
                    tonePriorityCombo.SelectedIndex = 0;
                    break;
                case PresetStyle.Gpencil:
                    backColourCombo.SelectedIndex = (int)BackColour.BBeige;
                    foreColourCombo.SelectedIndex = (int)ForeColour.FtbGreys;
                    crossHatchUpDown.Value = -0.2M;
                    lengthToneUpDown.Value = -0.95M;
                    toneFreqUpDown.Value = -0.95M;
                    toneBandSlider.Value = 5;
                    angLightUpDown.Value = 90;
                    angDarkUpDown.Value = 30;
                    humanizeUpDown.Value = 0.2M;
                    blurAmountUpDown.Value = 0;
                    tonePriorityCombo.SelectedIndex = 1;
                    break;
                case PresetStyle.Colpencil:
                    // These raw indices refer to positions in the back colour list built in
                    // InitializeComponent: 4 is "Light-Gray", 5 is "White" and 2 is "Black".
                    backColourCombo.SelectedIndex = 4;
                    foreColourCombo.SelectedIndex = (int)ForeColour.FtbCols;
                    crossHatchUpDown.Value = 0;
                    lengthToneUpDown.Value = -0.75M;
                    toneFreqUpDown.Value = -0.75M;
                    toneBandSlider.Value = 5;
                    angLightUpDown.Value = 80;
                    angDarkUpDown.Value = 20;
                    humanizeUpDown.Value = 0.3M;
                    blurAmountUpDown.Value = 0.5M;
                    tonePriorityCombo.SelectedIndex = 1;
                    break;
                case PresetStyle.PenCH:
                    backColourCombo.SelectedIndex = 5;
                    foreColourCombo.SelectedIndex = (int)ForeColour.FBlack;
                    crossHatchUpDown.Value = -0.9M;
                    lengthToneUpDown.Value = -0.85M;
                    toneFreqUpDown.Value = -0.85M;
                    toneBandSlider.Value = 5;
                    angLightUpDown.Value = 60;
                    angDarkUpDown.Value = 150;
                    humanizeUpDown.Value = 0;
                    blurAmountUpDown.Value = 1M;
                    tonePriorityCombo.SelectedIndex = 1;
                    break;
                case PresetStyle.Sboard:
                    backColourCombo.SelectedIndex = 2;
                    // Position 2 in the foreground list is "Light source image".
                    foreColourCombo.SelectedIndex = 2;
                    crossHatchUpDown.Value = 0;
                    lengthToneUpDown.Value = 0.65M;
                    toneFreqUpDown.Value = 0.65M;
                    toneBandSlider.Value = 5;
                    angLightUpDown.Value = 150;
                    angDarkUpDown.Value = 60;
                    humanizeUpDown.Value = 0;
                    blurAmountUpDown.Value = 1M;
                    tonePriorityCombo.SelectedIndex = 2;
                    break;
            }
            suppressTokenUpdateCounter--;
            UpdateConfigToken();
        }

        void backColourCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateConfigToken();
        }

        void foreColourCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            ForeColour newForeCol = (ForeColour)foreColourCombo.SelectedIndex;
            // The tone band slider, up-down and label are enabled only for the two tone-band
            // colour modes. Every other foreground choice greys them out but keeps their value.
            if (newForeCol == ForeColour.FtbCols || newForeCol == ForeColour.FtbGreys)
            {
                toneBandLabel.Enabled = true;
                toneBandSlider.Enabled = true;
                toneBandUpDown.Enabled = true;
            }
            else
            {
                toneBandLabel.Enabled = false;
                toneBandSlider.Enabled = false;
                toneBandUpDown.Enabled = false;
            }
            UpdateConfigToken();
        }

        /// <summary>
        /// This handler is the one that updates the token for the rep count pair. The up-down
        /// handler below only moves the slider, and that move reaches this method.
        /// </summary>
        void repCountSlider_ValueChanged(object sender, EventArgs e)
        {
            if (repCountSlider.Value != repCountUpDown.Value)
            {
                // The slider range is 0..200, the same as the up-down's maximum, so any slider
                // position is a valid up-down value.
                repCountUpDown.Value = (decimal)repCountSlider.Value;
            }
            UpdateConfigToken();
        }

        void repCountUpDown_ValueChanged(object sender, EventArgs e)
        {
            if (repCountUpDown.Value != repCountSlider.Value)
            {
                // The cast truncates, so an up-down value of 40.5 puts the slider at 40. If the
                // slider already holds 40, no slider event fires.
                repCountSlider.Value = (int)repCountUpDown.Value;
            }
        }

        /// <summary>
        /// The slider and the up-down are unscaled here, both 0..100. As with rep count, the token
        /// update runs from the slider side.
        /// </summary>
        void lengthMultSlider_ValueChanged(object sender, EventArgs e)
        {
            if (lengthMultUpDown.Value != lengthMultSlider.Value)
            {
                lengthMultUpDown.Value = (decimal)lengthMultSlider.Value;
            }
            UpdateConfigToken();
        }

        void lengthMultUpDown_ValueChanged(object sender, EventArgs e)
        {
            int sliderValue = (int)lengthMultUpDown.Value;
            if (lengthMultSlider.Value != sliderValue)
            {
                lengthMultSlider.Value = sliderValue;
            }
        }

        /// <summary>
        /// This pair is scaled: slider -100..100 maps to up-down -1..1. The token update is left to
        /// the up-down handler, which runs when this assignment changes the up-down.
        /// </summary>
        void crossHatchSlider_ValueChanged(object sender, EventArgs e)
        {
            decimal newValue = FromSliderValue(crossHatchSlider.Value);
            if (crossHatchUpDown.Value != newValue)
            {
                crossHatchUpDown.Value = newValue;
            }
        }

        void crossHatchUpDown_ValueChanged(object sender, EventArgs e)
        {
            // The comparison stops the two handlers from bouncing. Setting the slider fires
            // crossHatchSlider_ValueChanged, which finds the up-down already equal and stops.
            int sliderValue = ToSliderValue(crossHatchUpDown.Value);
            if (crossHatchSlider.Value != sliderValue)
            {
                crossHatchSlider.Value = sliderValue;
            }
            UpdateConfigToken();
        }

        /// <summary>
        /// Same scaled pattern as cross-hatch: slider -100..100 maps to -1..1, and the update comes
        /// from the up-down side.
        /// </summary>
        void lengthToneSlider_ValueChanged(object sender, EventArgs e)
        {
            decimal newValue = FromSliderValue(lengthToneSlider.Value);
            if (lengthToneUpDown.Value != newValue)
            {
                lengthToneUpDown.Value = newValue;
            }
        }

        void lengthToneUpDown_ValueChanged(object sender, EventArgs e)
        {
            int sliderValue = ToSliderValue(lengthToneUpDown.Value);
            if (lengthToneSlider.Value != sliderValue)
            {
                lengthToneSlider.Value = sliderValue;
            }
            UpdateConfigToken();
        }

        /// <summary>
        /// Same scaled pattern as cross-hatch: slider -100..100 maps to -1..1, and the update comes
        /// from the up-down side.
        /// </summary>
        void toneFreqSlider_ValueChanged(object sender, EventArgs e)
        {
            decimal newValue = FromSliderValue(toneFreqSlider.Value);
            if (toneFreqUpDown.Value != newValue)
            {
                toneFreqUpDown.Value = newValue;
            }
        }

        void toneFreqUpDown_ValueChanged(object sender, EventArgs e)
        {
            int sliderValue = ToSliderValue(toneFreqUpDown.Value);
            if (toneFreqSlider.Value != sliderValue)
            {
                toneFreqSlider.Value = sliderValue;
            }
            UpdateConfigToken();
        }

        /// <summary>
        /// Tone bands are whole numbers from 2 to 32 on both controls. Unlike the scaled pairs, the
        /// update runs from the slider, because InitDialogFromToken and InitTokenFromDialog use the
        /// slider as the source.
        /// </summary>
        void toneBandSlider_ValueChanged(object sender, EventArgs e)
        {
            if (toneBandUpDown.Value != toneBandSlider.Value)
            {
                toneBandUpDown.Value = toneBandSlider.Value;
            }
            UpdateConfigToken();
        }

        void toneBandUpDown_ValueChanged(object sender, EventArgs e)
        {
            int sliderValue = (int)toneBandUpDown.Value;
            if (toneBandSlider.Value != sliderValue)
            {
                toneBandSlider.Value = sliderValue;
            }
        }

        /// <summary>
        /// Angles are unscaled, 0..180 on both controls. The up-down keeps two decimals that the
        /// slider drops.
        /// </summary>
        void angLightSlider_ValueChanged(object sender, EventArgs e)
        {
            decimal newValue = (decimal)angLightSlider.Value;
            if (angLightUpDown.Value != newValue)
            {
                angLightUpDown.Value = newValue;
            }
        }

        void angLightUpDown_ValueChanged(object sender, EventArgs e)
        {
            // The cast truncates, so 60.75 moves the slider to 60 while the up-down keeps 60.75.
            int sliderValue = (int)angLightUpDown.Value;
            if (angLightSlider.Value != sliderValue)
            {
                angLightSlider.Value = sliderValue;
            }
            UpdateConfigToken();
        }

        void angDarkSlider_ValueChanged(object sender, EventArgs e)
        {
            decimal newValue = (decimal)angDarkSlider.Value;
            if (angDarkUpDown.Value != newValue)
            {
                angDarkUpDown.Value = newValue;
            }
        }

        void angDarkUpDown_ValueChanged(object sender, EventArgs e)
        {
            int sliderValue = (int)angDarkUpDown.Value;
            if (angDarkSlider.Value != sliderValue)
            {
                angDarkSlider.Value = sliderValue;
            }
            UpdateConfigToken();
        }

        void humanizeSlider_ValueChanged(object sender, EventArgs e)
        {
            // This divides by 100 inline, with the same effect as FromSliderValue: slider 20 gives
            // 0.2. The range is 0..1.
            decimal newValue = (decimal)humanizeSlider.Value / 100.0M;
            if (humanizeUpDown.Value != newValue)
            {
                humanizeUpDown.Value = newValue;
            }
        }

        void humanizeUpDown_ValueChanged(object sender, EventArgs e)
        {
            // The value is multiplied by 100 and truncated, so 0.305 gives 30.
            int sliderValue = (int)(humanizeUpDown.Value * 100.0M);
            if (humanizeSlider.Value != sliderValue)
            {
                humanizeSlider.Value = sliderValue;
            }
            UpdateConfigToken();
        }

        void blurAmountSlider_ValueChanged(object sender, EventArgs e)
        {
            // Same 0..100 to 0..1 mapping as humanize.
            decimal newValue = (decimal)blurAmountSlider.Value / 100.0M;
            if (blurAmountUpDown.Value != newValue)
            {
                blurAmountUpDown.Value = newValue;
            }
        }

        void blurAmountUpDown_ValueChanged(object sender, EventArgs e)
        {
            int sliderValue = (int)(blurAmountUpDown.Value * 100.0M);
            if (blurAmountSlider.Value != sliderValue)
            {
                blurAmountSlider.Value = sliderValue;
            }
            UpdateConfigToken();
        }

        void tonePriorityCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateConfigToken();
        }

        void reseedBtn_Click(object sender, EventArgs e)
        {//reseeds the random number generator.
            // Next(0, 256) returns 0 to 255, which always fits in a byte.
            randomSeed = (byte)random.Next(0, 256);
            UpdateConfigToken();
        }

        void loadToolStripMenuItem_Click(object sender, EventArgs e)
        {//If open dialog, ok is clicked
            // Nothing happens unless the user confirms a file in the open dialog.
            if (this.openFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    //Create the stream and the XMLSerializer object
                    using (FileStream myFileStream = new FileStream(this.openFileDialog1.FileName, FileMode.Open, FileAccess.Read))
                    {
                        // The reader is created with DtdProcessing.Prohibit and a null
                        // XmlResolver, so a document containing a DTD fails to parse and no
                        // external resources are resolved.
                        XmlSerializer mySerializer = new XmlSerializer(typeof(ScribbleConfigToken));
                        using (XmlReader myXmlReader = XmlReader.Create(myFileStream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                        {
                            ScribbleConfigToken deserializedScribbleData = (ScribbleConfigToken)mySerializer.Deserialize(myXmlReader);
                            // Loading reuses InitDialogFromToken, so the controls take the file's
                            // values under suppression. The FinishTokenUpdate call after the using
                            // blocks then writes them into the token.
                            this.InitDialogFromToken(deserializedScribbleData);
                        }
                    }
                    //update the preview after loading settings.
                    FinishTokenUpdate();
                }
                catch (IOException ex)
                {
                    // A missing or unreadable file arrives here; FileNotFoundException derives
                    // from IOException.
                    MessageBox.Show(this, ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (InvalidOperationException ex)
                {
                    // XmlSerializer reports bad XML or a wrong root element as
                    // InvalidOperationException, and the specific cause is usually in
                    // InnerException, so that message is shown when present.
                    string message = ex.Message;
                    if (ex.InnerException != null)
                    {
                        message = ex.InnerException.Message;
                    }
                    MessageBox.Show(this, message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {//If save dialog, ok is pressed
            if (this.saveFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                // Create the XMLser object and do the serializeing
                try
                {
                    // FileMode.Create replaces any existing file of that name.
                    using (FileStream myFileStream = new FileStream(this.saveFileDialog1.FileName, FileMode.Create, FileAccess.Write))
                    {
                        // The token is serialized as it stands, which is its state after the last
                        // update that passed the suppression gate.
                        XmlSerializer mySerializer = new XmlSerializer(typeof(ScribbleConfigToken));
                        //then we save the Xml
                        mySerializer.Serialize(myFileStream, ((ScribbleConfigToken)this.theEffectToken));
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    MessageBox.Show(this, ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Shows a fixed text in a message box with no owner window; it reads or changes no
        /// settings.
        /// </summary>
        void HelpBtn_Click(object sender, EventArgs e)
        {
            string helpMessage = "Tip: Keep the 'Rep count' and 'Length multiplier'\n"
                               + "low until you are happy with the effect.\n\n"

                               + "Saving XML presets:\n"
                               + "Click on 'XML settings' then'Save',\n"
                               + "then navigate to\n"
                               + "'Documents/Paint.NET User Flies',\n"
                               + "create a new folder and call it 'Scribble Presets',\n"
                               + "give the setting a name and Save!\n\n"

                               + "For more help visit the forum.\n\n"
                               + "If you downloaded this plugin from anywhere other\n"
                               + "than 'www.http://forums.getpaint.net/' or the author's\n"
                               + "website, then it is stolen and malicious!\n\n"
                               + "           by Sam Sample\n"
                               + "               kindly helped by Pat Placeholder (again) \n"
                               + "                   + ongoing help from J.D.\n\n"
                               + "                                           Enjoy!";
            string helpCaption = "Scribble help message";
            MessageBox.Show(helpMessage, helpCaption);
        }

        /// <summary>
        /// The reset handlers all work the same way. Setting the slider lets the pair's handlers
        /// sync the up-down and update the token. The explicit UpdateConfigToken also runs when the
        /// slider already holds the reset value and no ValueChanged event fires.
        /// </summary>
        void RepCountRestBtn_Click(object sender, EventArgs e)
        {
            repCountSlider.Value = 40;
            UpdateConfigToken();
        }

        void LengthMultRestBtn_Click(object sender, EventArgs e)
        {
            // 10 matches the length multiplier value in InitialInitToken.
            lengthMultSlider.Value = 10;
            UpdateConfigToken();
        }

        void CrossHatchRestBtn_Click(object sender, EventArgs e)
        {
            // Slider 0 maps to 0.00 on the scaled -1..1 up-down.
            crossHatchSlider.Value = 0;
            UpdateConfigToken();
        }

        void LengthByToneRestBtn_Click(object sender, EventArgs e)
        {
            lengthToneSlider.Value = 0;
            UpdateConfigToken();
        }

        void FreqByToneRestBtn_Click(object sender, EventArgs e)
        {
            toneFreqSlider.Value = 0;
            UpdateConfigToken();
        }

        void ToneBandRestBtn_Click(object sender, EventArgs e)
        {
            // 5 is the tone band count every preset uses.
            toneBandSlider.Value = 5;
            UpdateConfigToken();
        }

        void LiteTangResetBtn_Click(object sender, EventArgs e)
        {
            // 60 and 120 are the light and dark angles of the Default preset.
            angLightSlider.Value = 60;
            UpdateConfigToken();
        }

        void DarkAngTResetBtn_Click(object sender, EventArgs e)
        {
            angDarkSlider.Value = 120;
            UpdateConfigToken();
        }

        void HumanResetBtn_Click(object sender, EventArgs e)
        {
            humanizeSlider.Value = 0;
            UpdateConfigToken();
        }

        void BlurTrailResetBtn_Click(object sender, EventArgs e)
        {
            // Slider 0 gives a blur value of 0.00, matching the Default preset.
            blurAmountSlider.Value = 0;
            UpdateConfigToken();
        }

    }
}
