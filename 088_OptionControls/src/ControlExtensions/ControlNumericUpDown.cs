/*
 * Extends the framework NumericUpDown with a display scale, an optional unit suffix, custom format
 * strings, zero suppression, hidden spin buttons, wrapping at the range ends and stepping through
 * a fixed list of values. Text is produced by GetNumberText, which multiplies Value by ViewFactor
 * for display. It is read back by ParseEditText, which strips the unit, parses, divides by
 * ViewFactor and clamps into range. The base-class hooks UpdateEditText and ValidateEditText, like
 * UpButton and DownButton, call ParseEditText first whenever UserEdit is set, so typed text is
 * committed before the box is rewritten or a step is taken.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace ControlExtensions
{
    public sealed class ControlNumericUpDown : NumericUpDown
    {
        /// <summary>
        /// Child indexes in the base control's Controls collection, used for the spin buttons and
        /// the edit box by the size handlers and HideUpDown.
        /// </summary>
        private const int UpDownControlId = 0;
        private const int TextBoxControlId = 1;

        private bool _hideUpDown;
        private bool _suppressZero;
        private UpDownWrapMode _wrap;
        private double[] _upDownList;
        private string _unit;
        private string _format;
        /// <summary>
        /// The integer 10 at scale 1 is 1.0, so by default the displayed number equals Value.
        /// </summary>
        private decimal _viewFactor = new decimal(10, 0, 0, false, 1);

        public ControlNumericUpDown()
        {
            // Both handlers act only while HideUpDown is true; they keep the edit box stretched
            // over the space the hidden spin buttons leave.
            SizeChanged += ControlNumericUpDown_SizeChanged;
            Controls[TextBoxControlId].SizeChanged += TextBox_SizeChanged;
        }

        private void ControlNumericUpDown_SizeChanged(object sender, EventArgs e)
        {
            if (HideUpDown)
            {
                // Resetting the minimum width to 0 lets the layout shrink the edit box when the
                // whole control gets smaller; if the edit box is resized, TextBox_SizeChanged sets
                // the minimum again.
                Controls[TextBoxControlId].MinimumSize = new Size(0, Controls[TextBoxControlId].MinimumSize.Height);
                this.PerformLayout();
            }
        }

        private void TextBox_SizeChanged(object sender, EventArgs e)
        {
            if (HideUpDown)
            {
                // difference is the client width not used by the two children, so ClientSize.Width
                // - difference equals edit box width plus button width. Example: client 100, edit
                // box 70, buttons 16 gives difference 14 and a minimum width of 86. A negative
                // difference leaves the minimum unchanged.
                int difference = this.ClientSize.Width - (Controls[TextBoxControlId].Width + Controls[UpDownControlId].Width);
                if (difference >= 0)
                {
                    Controls[TextBoxControlId].MinimumSize = new Size(this.ClientSize.Width - difference, Controls[TextBoxControlId].MinimumSize.Height);
                }
            }
        }

        /// <summary>
        /// Removes the NumericUpDown and shows only a TextBox
        /// </summary>
        [DefaultValue(false)]
        public bool HideUpDown
        {
            get
            {
                return _hideUpDown;
            }

            set
            {
                if (value != _hideUpDown)
                {
                    _hideUpDown = value;
                    // Hiding the buttons alone leaves their slot empty; clearing the minimum width
                    // and forcing a layout lets the size handlers recompute how wide the edit box
                    // must be.
                    Controls[UpDownControlId].Visible = !_hideUpDown;
                    Controls[TextBoxControlId].MinimumSize = new Size(0, Controls[TextBoxControlId].MinimumSize.Height);
                    this.PerformLayout();
                }
            }
        }

        /// <summary>
        /// Multiply the value set by the user to <see cref="Value"/> by this number.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="value"/> is less than or equal to 0.0.</exception>
        public decimal ViewFactor
        {
            get
            {
                return _viewFactor;
            }

            set
            {
                if (_viewFactor != value)
                {
                    // This is 0.0; zero and negative factors are rejected, so the division in
                    // ParseEditText never divides by zero.
                    if (value <= new decimal(0, 0, 0, false, 1))
                    {
                        throw new ArgumentOutOfRangeException("ViewFactor must be greater than zero.");
                    }
                    else
                    {
                        _viewFactor = value;
                        // The text is regenerated at once so the display shows the new scale;
                        // Value itself is unchanged.
                        UpdateEditText();
                    }
                }
            }
        }

        /// <summary>
        /// Suppress zero and display blank if <see cref="Value"/> is 0
        /// <para><seealso cref="ViewFactor"/></para>
        /// </summary>
        [DefaultValue(false)]
        public bool SuppressZero
        {
            get
            {
                return _suppressZero;
            }

            set
            {
                if (value != _suppressZero)
                {
                    _suppressZero = value;
                    UpdateEditText();
                }
            }
        }

        /// <summary>
        /// Enables the behavior of wrapping when characters are out of the valid range.
        /// <para><seealso cref="UpDownList"/></para>
        /// </summary>
        [DefaultValue(0)]
        public UpDownWrapMode Wrap
        {
            get
            {
                return _wrap;
            }

            set
            {
                _wrap = value;
            }
        }

        /// <summary>
        /// This array must be ordered from low to high value and contained within the range [<see cref="NumericUpDown.Minimum"/>, <see cref="NumericUpDown.Maximum"/>]
        /// <para><seealso cref="Wrap"/></para>
        /// </summary>
        /// <exception cref="ArgumentException">If the array does not meet the listed requirements.</exception>
        public double[] UpDownList
        {
            get
            {
                return _upDownList;
            }

            set
            {
                // Walks from the end comparing neighbours, so entries must be strictly increasing;
                // a repeated value also throws, e.g. {1, 2, 2} fails at index 2.
                for (int i = value.Length - 1; i > 0; i--)
                {
                    if (value[i] <= value[i - 1])
                    {
                        throw new ArgumentException("UpDownList must be ordered from low to high value");
                    }
                }

                // Only the first and last entries need checking because order is already verified;
                // the range used is Minimum and Maximum at the time of assignment and is not
                // checked again if they change later.
                if (value[0] < (Double)Minimum || value[value.Length - 1] > (Double)Maximum)
                {
                    throw new ArgumentException(string.Format("UpDownList out of range [{0} {1}]", this.Minimum, this.Maximum));
                }

                _upDownList = value;
            }
        }

        public override void UpButton()
        {
            // Typed but uncommitted text is parsed first so the step starts from what the user
            // sees.
            if (UserEdit)
            {
                ParseEditText();
            }

            try
            {
                switch (_wrap)
                {
                    case UpDownWrapMode.None:
                        // With a list set and Wrap at None, the list replaces the Increment step:
                        // the loop stops at the first entry greater than Value, and the last entry
                        // is used when none is greater. Example: list {1, 2, 5}, Value 2 selects
                        // 5; Value 7 also selects 5.
                        if (_upDownList != null && _upDownList.Length > 0)
                        {
                            int i;
                            for (i = 0; i < _upDownList.Length; i++)
                            {
                                if ((Double)Value < _upDownList[i])
                                {
                                    break;
                                }
                            }
                            i = i >= _upDownList.Length ? _upDownList.Length - 1 : i;
                            Value = (decimal)_upDownList[i];
                            return;
                        }
                        break;

                    case UpDownWrapMode.UseOpposite:
                        // UseOpposite jumps straight to Minimum once a step would pass Maximum.
                        if (Value + Increment > Maximum)
                        {
                            Value = Minimum;
                            return;
                        }
                        break;

                    case UpDownWrapMode.UseIncrement:
                        // UseIncrement carries the overshoot over to the low end. Example: Minimum
                        // 0, Maximum 10, Increment 3, Value 9 gives 0 + (12 - 10) = 2.
                        if (Value + Increment > Maximum)
                        {
                            Value = Minimum + (Value + Increment - Maximum);
                            return;
                        }
                        break;
                }
            }
            catch (OverflowException)
            {
                // Decimal arithmetic beyond its own limits throws OverflowException; the value
                // then pins to Maximum.
                Value = Maximum;
                return;
            }

            // Reached when no wrap rule applied, so the base class takes its normal clamped step
            // by Increment.
            base.UpButton();
        }

        public override void DownButton()
        {
            if (UserEdit)
            {
                ParseEditText();
            }

            try
            {
                switch (_wrap)
                {
                    case UpDownWrapMode.None:
                        // Mirror of UpButton: searching down from the end, the first entry below
                        // Value is chosen, or the first entry when none is lower. Example: list
                        // {1, 2, 5}, Value 5 selects 2; Value 1 selects 1.
                        if (_upDownList != null && _upDownList.Length > 0)
                        {
                            int i;
                            for (i = _upDownList.Length - 1; i >= 0; i--)
                            {
                                if ((Double)Value > _upDownList[i])
                                {
                                    break;
                                }
                            }
                            i = i < 0 ? 0 : i;
                            Value = (decimal)_upDownList[i];
                            return;
                        }
                        break;

                    case UpDownWrapMode.UseOpposite:
                        if (Value - Increment < Minimum)
                        {
                            Value = Maximum;
                            return;
                        }
                        break;

                    case UpDownWrapMode.UseIncrement:
                        // Example: Minimum 0, Maximum 10, Increment 3, Value 1 gives 10 + (1 - 3 -
                        // 0) = 8.
                        if (Value - Increment < Minimum)
                        {
                            Value = Maximum + (Value - Increment- Minimum);
                            return;
                        }
                        break;
                }
            }
            catch (OverflowException)
            {
                // An overflowing subtraction pins the value to Minimum.
                Value = Minimum;
                return;
            }

            base.DownButton();
        }

        protected override void OnEnter(EventArgs e)
        {
            // Selects only the number part, so typing replaces the number and keeps the unit.
            this.Select(0, TextWithoutUnit().Length);

            base.OnEnter(e);
        }

        /// <summary>
        /// A label appended automatically after the <see cref="NumericUpDown.Value"/> string stored in each control.
        /// </summary>
        public string Unit
        {
            get
            {
                return _unit;
            }

            set
            {
                // null removes the suffix; UpdateEditText then writes the number with no trailing
                // space.
                _unit = value == null ? null : string.Copy(value);
                UpdateEditText();
            }
        }

        /// <summary>
        /// A .NET Format string for how you would like the data displayed or null for no formatting.
        /// <para>This overrides <see cref="NumericUpDown.ThousandsSeparator"/> and <see cref="NumericUpDown.DecimalPlaces"/> and <see cref="ControlNumericUpDown.Hexadecimal"/></para>
        /// </summary>
        public string Format
        {
            get
            {
                return _format;
            }

            set 
            {
                // When set, Format is passed to ToString in place of the format built from
                // ThousandsSeparator and DecimalPlaces, and in place of "X" in hexadecimal mode.
                _format = value == null ? null : string.Copy(value);
                UpdateEditText();
            }
        }

        /// <summary>
        /// Constrains value to within minimum and maximum range.
        /// </summary>
        /// <param name="value">value to constrain</param>
        /// <returns>the constrained value.</returns>
        private decimal Constrain(decimal value)
        {
            // Clamps into [Minimum, Maximum], so out-of-range typed numbers never reach the Value
            // setter unclamped.
            if (value < this.Minimum)
            {
                return Minimum;
            }
            if (value > this.Maximum)
            {
                return Maximum;
            }

            return value;
        }

        private string TextWithoutUnit()
        {
            // Null or empty Text yields an empty string, which ParseEditText treats as nothing to
            // parse.
            if (string.IsNullOrEmpty(this.Text))
            {
                return string.Empty;
            }
            string ret = string.Copy(this.Text).Trim();
            // The unit is removed only as a trailing suffix after trimming, along with the space
            // UpdateEditText put before it. Example: "12.50 mm" with Unit "mm" yields "12.50".
            if (!string.IsNullOrEmpty(Unit) && ret.EndsWith(Unit))
            {
                ret = ret.Remove(ret.Length - Unit.Length);
                ret = ret.Trim();
            }
            return ret;
        }

        /// <summary>
        /// A function to convert a decimal number into the text form it should be stored in.
        /// <para>This should throw the Parse Exceptions so that everything is consistent.</para>
        /// </summary>
        /// <param name="num">the value to convert to text.</param>
        /// <returns>The <paramref name="num"/> with the appropriate formatting options. (<see cref="ViewFactor"/> first, but <see cref="Format"/> overrides other options).</returns>
        private string GetNumberText(decimal num)
        {
            string ret;
            // A zero Value shows as empty text when SuppressZero is set; the test uses the
            // unscaled value.
            if (num == 0 && this.SuppressZero)
            {
                ret = "";
            }
            else
            {
                // Example: Value 0.25, ViewFactor 100, DecimalPlaces 1, no thousands separator:
                // format "F1" yields "25.0".
                num *= this._viewFactor;

                if (Hexadecimal)
                {
                    // The cast to long drops any fraction before the number is written as
                    // hexadecimal digits with invariant culture.
                    long v = (long)num;
                    ret = v.ToString(Format != null ? Format : "X", NumberFormatInfo.InvariantInfo);
                }
                else
                {
                    // Without Format the pattern is "N" or "F" followed by DecimalPlaces, e.g.
                    // "N2" or "F0", formatted with the current culture.
                    ret = num.ToString(Format != null ? this.Format : (this.ThousandsSeparator ? "N" : "F") + DecimalPlaces.ToString(NumberFormatInfo.CurrentInfo), NumberFormatInfo.CurrentInfo);
                }
            }
            return ret;
        }
        private void ParseEditText()
        {
            string t = this.TextWithoutUnit();

            try
            {
                // Empty text and a lone minus sign are incomplete input and leave Value as it is,
                // except empty text under SuppressZero, handled below.
                if (!(string.IsNullOrEmpty(t) || t.Length == 1 && t == "-"))
                {
                    decimal divTestVal;
                    if (Hexadecimal)
                    {
                        // Hex text is parsed as a 32-bit integer before the ViewFactor division.
                        divTestVal = Convert.ToDecimal(Convert.ToInt32(t, 16));
                    }
                    else
                    {
                        divTestVal = decimal.Parse(t, NumberFormatInfo.CurrentInfo);
                    }

                    // Undoes the display scaling. Example: text "25.0" with ViewFactor 100 gives
                    // 0.25, which Constrain then clamps.
                    decimal valuetosetto = divTestVal / this._viewFactor;
                    this.Value = this.Constrain(valuetosetto);
                }
                else if (SuppressZero && t == "")
                {
                    // Blank text under SuppressZero means zero, clamped, so a Minimum above zero
                    // yields Minimum.
                    Value = Constrain(0);
                }
            }
            catch
            {
            }
            finally
            {
                // Parse errors are swallowed so Value keeps its old value; clearing UserEdit in
                // every case stops UpdateEditText from parsing the same text again.
                this.UserEdit = false;
            }
        }

        protected override void UpdateEditText()
        {
            //push the new text value to the text box
            if (this.UserEdit)
            {
                ParseEditText();
            }

            // Marks the coming Text assignment as a program change so the base class does not flag
            // it as a user edit.
            this.ChangingText = true;

            string text = GetNumberText(this.Value);
            if (Unit == null)
            {
                this.Text = text;
            }
            else
            {
                // The unit follows after one space, which TextWithoutUnit later trims off.
                this.Text = text + " " + Unit;
            }
        }

        protected override void ValidateEditText()
        {
            // Commits typed text, then rewrites it in canonical form; UserEdit is already cleared,
            // so UpdateEditText does not parse again.
            ParseEditText();
            UpdateEditText();
        }
    }
}
