/*
 * Builds a two-row option control. Each axis shows a prefix label, a TrackBar, optional min and
 * max labels, a NumericUpDown and a reset button, and a join box between the rows can lock Y to X.
 * Subclasses supply the value type's conversions to slider positions and NUD decimals, plus the
 * display rounding, which this class uses for ranges, validation and synchronisation. Every value
 * change goes through SetValues, which stores both values and calls OnValueChanged to push rounded
 * values into the controls; the controls' change handlers write back only when rounded values
 * differ, which ends the round trip. Values are stored under the option id with .X and .Y
 * suffixes.
 */
namespace OptionControls
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using ControlExtensions;

    /// <summary>
    /// Put an XY slider and an XY NumericUpDown on the form.
    /// </summary>
    public abstract class OptionTypeVectorSlider<TValue> : OptionControl
        where TValue : struct, IComparable<TValue>
    {
        /// <summary>
        /// Base default of 2 places; it is in effect while the constructor first runs the
        /// conversion overrides.
        /// </summary>
        int _decimalPlaces = 2;

        private readonly Label _xPrefix;
        /// <summary>
        /// Protected so subclasses can read the slider state, as the double subclass does when it
        /// logs the slider range.
        /// </summary>
        protected readonly TrackBar _xSlider;
        private readonly Label _xLabelMin;
        private readonly Label _xLabelMax;
        /// <summary>
        /// Protected so subclasses can forward NUD-specific settings such as the view factor and
        /// up/down lists.
        /// </summary>
        protected readonly ControlNumericUpDown _xNud;
        private readonly Button _xResetButton;

        /// <summary>
        /// Check box drawn between the two rows; its Checked state mirrors KeepValuesInSync.
        /// </summary>
        private readonly ControlJoinBox _syncJoinBox;

        private readonly Label _yPrefix;
        protected readonly TrackBar _ySlider;
        private readonly Label _yLabelMin;
        private readonly Label _yLabelMax;
        protected readonly ControlNumericUpDown _yNud;
        private readonly Button _yResetButton;

        /// <summary>
        /// Current values; they hold default(TValue) until the constructor's SetValues call.
        /// </summary>
        protected TValue _valueX;


        /// <summary>
        /// Defaults and limits are fixed after construction; the embedded controls' ranges are
        /// derived from the limits through the conversion methods.
        /// </summary>
        protected TValue _defaultValueX;
        protected TValue _minValueX;
        protected TValue _maxValueX;

        protected TValue _valueY;
        protected TValue _defaultValueY;
        protected TValue _minValueY;
        protected TValue _maxValueY;

        /// <summary>
        /// When true, SetValues forces Y to X and the Y controls are disabled.
        /// </summary>
        private bool _keepInSync;
        private bool _showSyncButton;

        /// <summary>
        /// Each default must lie within its range by CompareTo, or ArgumentOutOfRangeException is
        /// thrown before any control is created.
        /// </summary>
        protected OptionTypeVectorSlider(Enum optId, OptionContext optContext, TValue defaultValueX, TValue minValueX, TValue maxValueX, TValue defaultValueY, TValue minValueY, TValue maxValueY)
            : base(optId, optContext)
        {
            // Protect the ctor arguments
            if (defaultValueX.CompareTo(minValueX) < 0 || defaultValueX.CompareTo(maxValueX) > 0)
            {
                // must be within the range
                throw new ArgumentOutOfRangeException(string.Format("<defaultValueX>={0} our of range [{1} {2}]", defaultValueX, minValueX, maxValueX));
            }
            if (defaultValueY.CompareTo(minValueY) < 0 || defaultValueY.CompareTo(maxValueY) > 0)
            {
                // must be within the range
                throw new ArgumentOutOfRangeException(string.Format("<defaultValueY>={0} our of range [{1} {2}]", defaultValueY, minValueY, maxValueY));
            }

            // Construct the embedded controls, but do not add them yet.
            _xPrefix = new ControlLabel();
            _xSlider = new TrackBar();
            _xNud = new ControlNumericUpDown();

            _syncJoinBox = new ControlJoinBox();

            _yPrefix = new ControlLabel();
            _ySlider = new TrackBar();
            _yNud = new ControlNumericUpDown();

            // Configure the embedded controls
            SuspendLayout();

            _xPrefix.Name = "xPrefix";
            // Prefix and min/max label texts are looked up by the option id plus a suffix; empty
            // texts hide them or leave them without space in OnLayout.
            _xPrefix.Text = optContext.GetTranslatedText(Id + ".PrefixX", null);

            _xSlider.Name = "sliderX";
            _xSlider.AutoSize = false;
            // The handlers are attached here, before ranges and values are assigned, so changes
            // made later in the constructor can already raise them.
            _xSlider.ValueChanged += SliderXValueChanged;
            _xSlider.Orientation = Orientation.Horizontal;

            _xLabelMin = new Label
            {
                Text = optContext.GetTranslatedText(Id + ".LabelMinX", null)
            };
            _xLabelMax = new Label
            {
                Text = optContext.GetTranslatedText(Id + ".LabelMaxX", null)
            };

            _xNud.Name = "numericUpDownX";
            _xNud.ValueChanged += NumericUpDownXValueChanged;
            _xNud.TextAlign = HorizontalAlignment.Right;

            _xResetButton = CreateResetButton(ResetButtonXClick);

            _syncJoinBox.Name = "syncJoinBox";
            _syncJoinBox.AutoSize = false;
            // Toggling the join box sets KeepValuesInSync through SyncButtonCheckedChanged.
            _syncJoinBox.CheckedChanged += SyncButtonCheckedChanged;
            _syncJoinBox.Orientation = Orientation.Vertical;
            // The ampersand marks a mnemonic in the command text, so it is stripped for the
            // tooltip.
            _syncJoinBox.SetToolTip(ToolTip, Ui.GetTranslatedText("Command.KeepInSync").Replace("&", ""));
            _syncJoinBox.TickStyle = TickStyle.BottomRight;

            _yPrefix.Name = "yPrefix";
            _yPrefix.Text = optContext.GetTranslatedText(Id + ".PrefixY", null);

            _ySlider.Name = "sliderY";
            _ySlider.AutoSize = false;
            _ySlider.ValueChanged += SliderYValueChanged;
            _ySlider.Orientation = Orientation.Horizontal;

            _yLabelMin = new Label
            {
                Text = optContext.GetTranslatedText(Id + ".LabelMinY", null)
            };
            _yLabelMax = new Label
            {
                Text = optContext.GetTranslatedText(Id + ".LabelMaxY", null)
            };

            _yNud.Name = "numericUpDownY";
            _yNud.ValueChanged += NumericUpDownYValueChanged;
            _yNud.TextAlign = HorizontalAlignment.Right;

            _yResetButton = CreateResetButton(ResetButtonYClick);

            // Store and validate the parameters
            _defaultValueX = defaultValueX;
            _minValueX = minValueX;
            _maxValueX = maxValueX;

            _defaultValueY = defaultValueY;
            _minValueY = minValueY;
            _maxValueY = maxValueY;
            // Runs every conversion on the limits once, so a range the controls cannot represent
            // fails here with one descriptive exception.
            ValidateMinMaxRanges();

            // Establish the min/max ranges of the embedded controls
            SetRangesOfEmbeddedControls();

            // Flesh out the membership of the collection
            Controls.AddRange(new Control[] {
                _displayNameControl,
                _xPrefix, _xSlider, _xLabelMin, _xLabelMax, _xNud, _xResetButton,
                _syncJoinBox,
                _yPrefix, _ySlider, _yLabelMin, _yLabelMax, _yNud, _yResetButton,
                _descriptionControl
            });

            // Set the initial state of the controls
            SliderShowTickMarksX = false;
            SliderShowTickMarksY = false;

            // The values start at default(TValue), so with defaults equal to it (0 and 0 in the
            // double subclass) SetValues finds no change and skips OnValueChanged; the explicit
            // call still pushes the initial values into the controls.
            if (!SetValues(defaultValueX, defaultValueY))
            {
                // force changes to be applied
                OnValueChanged();
            }

            // Resumes without forcing a layout pass.
            ResumeLayout(false);
        }

        /// <summary>
        /// Laying out the controls
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            var startY = BeginLayout();

            // Visibility is refreshed on every layout, which is why ShowSyncButton calls
            // PerformLayout.
            _syncJoinBox.Visible = ShowSyncButton;

            int left;
            int right;
            int labelTop;
            int prefixSpace;
            Size prefixPreferredSize;

            int joinBoxWidth = Ui.baseCheckBoxWidth;
            // When the join box is shown, both sliders move right by its width plus a margin, so
            // it fits between the prefix and the slider.
            int joinBoxSpace = ShowSyncButton ? joinBoxWidth + Ui.hMargin : 0;

            // the prefixes are shown in both rows as soon as either has text
            bool hasPrefix = !string.IsNullOrEmpty(_xPrefix.Text) || !string.IsNullOrEmpty(_yPrefix.Text);

            // The X control group
            left = Ui.indent;

            // now the right hand side: the reset button and then the NUD
            right = LayoutResetButton(_xResetButton, startY);

            // Each row is built from right to left: the reset button, then a NUD of fixed width,
            // then a margin; the prefix and the slider share the width that remains.
            _xNud.PerformLayout();
            right -= Ui.baseNudWidth;
            _xNud.Bounds = new Rectangle(right, startY, Ui.baseNudWidth, _xNud.Height);
            // The reset button takes the NUD's height so both line up in the row.
            _xResetButton.Height = _xNud.Height;

            right -= Ui.hMargin;

            // next the prefix hugging the left
            _xPrefix.PerformLayout();
            // The preferred size is requested with the available width and a height of 1, so the
            // label reports its natural size; the prefix is then centred vertically on the NUD.
            prefixPreferredSize = _xPrefix.GetPreferredSize(new Size(right - left, 1));
            _xPrefix.Location = new Point(left, startY + (_xNud.Height - prefixPreferredSize.Height) / 2);
            // Without any prefix text the label gets zero height, and prefixSpace becomes 0, so it
            // takes no horizontal room.
            _xPrefix.Size = hasPrefix ? prefixPreferredSize : new Size(right - left, 0);

            // Short prefixes are widened to basePrefixWidth, which gives short prefixes in both
            // rows a common minimum width.
            if (hasPrefix && _xPrefix.Width < Ui.basePrefixWidth)
            {
                // widen the prefix if possible
                _xPrefix.Width = Ui.basePrefixWidth;
            }

            prefixSpace = hasPrefix ? _xPrefix.Width + Ui.hMargin : 0;
            left += prefixSpace;

            // finally
            _xSlider.Bounds = Ui.GetGoodSliderBounds(_xSlider, left + joinBoxSpace, startY, right - left - joinBoxSpace);
            // labelTop tracks the lowest bottom in the row so far, starting at the slider's
            // bottom.
            labelTop = _xSlider.Bottom;

            // Labels
            _xLabelMin.Visible = !string.IsNullOrEmpty(_xLabelMin.Text);
            if (_xLabelMin.Visible)
            {
                Size labelMinPreferredSize = _xLabelMin.GetPreferredSize(new Size(_xSlider.Width, 1));
                // The min label sits under the slider's left end and the max label under its right
                // end, each inset by hMargin.
                _xLabelMin.Bounds = new Rectangle(
                    new Point(_xSlider.Left + Ui.hMargin, _xSlider.Bottom),
                    labelMinPreferredSize
                );

                labelTop = Math.Max(labelTop, _xLabelMin.Bottom);
            }

            _xLabelMax.Visible = !string.IsNullOrEmpty(_xLabelMax.Text);
            if (_xLabelMax.Visible)
            {
                Size labelMaxPreferredSize = _xLabelMax.GetPreferredSize(new Size(_xSlider.Width, 1));
                _xLabelMax.Bounds = new Rectangle(
                    new Point(
                        _xSlider.Right - Ui.hMargin - labelMaxPreferredSize.Width,
                        _xSlider.Bottom
                    ),
                    labelMaxPreferredSize
                );
                labelTop = Math.Max(labelTop, _xLabelMax.Bottom);
            }

            // The Y row starts vMargin below the lowest of the X reset button, the X NUD and the X
            // slider with its labels.
            int vlabelTop = Ui.vMargin + Math.Max(_xResetButton.Bottom, Math.Max(_xNud.Bottom, labelTop));

            // now the Y part, similarly
            left = Ui.indent;

            // now the right hand side: the reset button and then the NUD
            right = LayoutResetButton(_yResetButton, vlabelTop);

            _yNud.PerformLayout();
            right -= Ui.baseNudWidth;
            _yNud.Bounds = new Rectangle(right, vlabelTop, Ui.baseNudWidth, _yNud.Height);
            _yResetButton.Height = _yNud.Height;

            right -= Ui.hMargin;

            // next the prefix hugging the left
            _yPrefix.PerformLayout();
            prefixPreferredSize = _yPrefix.GetPreferredSize(new Size(right - left, 1));
            _yPrefix.Location = new Point(left, vlabelTop + (_yNud.Height - prefixPreferredSize.Height) / 2);
            _yPrefix.Size = hasPrefix ? prefixPreferredSize : new Size(right - left, 0);

            if (hasPrefix && _yPrefix.Width < Ui.basePrefixWidth)
            {
                // widen the prefix if possible
                _yPrefix.Width = Ui.basePrefixWidth;
            }

            prefixSpace = hasPrefix ? _yPrefix.Width + Ui.hMargin : 0;
            left += prefixSpace;

            // finally
            _ySlider.Bounds = Ui.GetGoodSliderBounds(_ySlider, left + joinBoxSpace, vlabelTop, right - left - joinBoxSpace);

            labelTop = _ySlider.Bottom;

            // Labels
            _yLabelMin.Visible = !string.IsNullOrEmpty(_yLabelMin.Text);
            if (_yLabelMin.Visible)
            {
                Size labelMinPreferredSize = _yLabelMin.GetPreferredSize(new Size(_ySlider.Width, 1));
                _yLabelMin.Bounds = new Rectangle(
                    new Point(_ySlider.Left + Ui.hMargin, _ySlider.Bottom),
                    labelMinPreferredSize
                );

                labelTop = Math.Max(labelTop, _yLabelMin.Bottom);
            }

            _yLabelMax.Visible = !string.IsNullOrEmpty(_yLabelMax.Text);
            if (_yLabelMax.Visible)
            {
                Size labelMaxPreferredSize = _yLabelMax.GetPreferredSize(new Size(_ySlider.Width, 1));
                _yLabelMax.Bounds = new Rectangle(
                    new Point(
                        _ySlider.Right - Ui.hMargin - labelMaxPreferredSize.Width,
                        _ySlider.Bottom
                    ),
                    labelMaxPreferredSize
                );
                labelTop = Math.Max(labelTop, _yLabelMax.Bottom);
            }

            // the join box spans both NUD rows, between the prefixes and the sliders
            _syncJoinBox.Bounds = new Rectangle(
                new Point(Ui.indent + prefixSpace, startY),
                new Size(joinBoxWidth, _yNud.Bottom - _xNud.Top)
            );
            // The join box runs from the top of the X NUD to the bottom of the Y NUD, at the x
            // where the sliders were shifted, using the Y row's prefixSpace; GapWidth is the
            // vertical space between the two NUDs.
            _syncJoinBox.GapWidth = _yNud.Top - _xNud.Bottom;

            // EndLayout receives the bottoms of the Y row's parts.
            EndLayout(_yPrefix.Bottom, labelTop, _yNud.Bottom, _yResetButton.Bottom);
            base.OnLayout(levent);
        }

        /// <summary>
        /// Overrides this method to ensure the embedded controls take the same values as the control
        /// </summary>
        protected override void OnValueChanged()
        {
            // update the embedded controls
            if (!IsEqualTo(RoundPropertyValue(FromNudValueX(_xNud.Value)), RoundPropertyValue(ValueX)))
            {
                // A control is written only when its rounded value differs. Writing raises its
                // ValueChanged handler, which would write back into ValueX; with equal rounded
                // values that handler finds nothing to do, so the round trip stops.
                _xNud.Value = ToNudValueX(RoundPropertyValue(ValueX));
            }
            // The slider is compared in positions, so a value that maps to the slider's current
            // position leaves the slider alone.
            if (_xSlider.Value != ToSliderValueX(RoundPropertyValue(ValueX)))
            {
                _xSlider.Value = ToSliderValueX(RoundPropertyValue(ValueX));
            }
            if (!IsEqualTo(RoundPropertyValue(FromNudValueY(_yNud.Value)), RoundPropertyValue(ValueY)))
            {
                _yNud.Value = ToNudValueY(RoundPropertyValue(ValueY));
            }
            if (_ySlider.Value != ToSliderValueY(RoundPropertyValue(ValueY)))
            {
                _ySlider.Value = ToSliderValueY(RoundPropertyValue(ValueY));
            }

            // Rather late, raise the base's event too
            base.OnValueChanged();
        }

        /// <summary>
        /// Handles clicking on the 'Sync' button
        /// </summary>
        private void SyncButtonCheckedChanged(object sender, EventArgs e)
        {
            // KeepValuesInSync writes Checked back to the join box; its own equality guard stops
            // the re-entry.
            KeepValuesInSync = _syncJoinBox.Checked;
        }

        #region Manage interaction with the parameter X

        /// <summary>
        /// Handles clicking on the 'Reset' button
        /// </summary>
        private void ResetButtonXClick(object sender, EventArgs e)
        {
            // Goes through ValueX, so with sync on, Y is reset to the X default as well.
            ValueX = _defaultValueX;
        }

        /// <summary>
        /// Handle resetting this option.
        /// </summary>
        protected override void OnReset()
        {
            // Sets both defaults in one call, so OnValueChanged runs at most once; with sync on, Y
            // takes the X default.
            SetValues(_defaultValueX, _defaultValueY);
        }

        /// <summary>
        /// Handles changing the slider of LHS.
        /// </summary>
        private void SliderXValueChanged(object sender, EventArgs e)
        {
            // Only if the changed value doesn't match the control's
            if (ToSliderValueX(ValueX) != ToSliderValueX(FromSliderValueX(_xSlider.Value)))
            {
                // update, the value will round it
                ValueX = FromSliderValueX(_xSlider.Value);
            }
        }

        /// <summary>
        /// Handle changing NUD.
        /// </summary>
        private void NumericUpDownXValueChanged(object sender, EventArgs e)
        {
            // Both sides are rounded to DecimalPlaces + 1 digits before comparing, and the rounded
            // NUD value is what gets stored, so differences beyond that precision do not count as
            // a change.
            if (!IsEqualTo(RoundPropertyValue(ValueX), RoundPropertyValue(FromNudValueX(_xNud.Value))))
            {
                ValueX = RoundPropertyValue(FromNudValueX(_xNud.Value));
            }
        }
        #endregion


        #region Manage interaction with the parameter Y
        /// <summary>
        /// Handles clicking on the 'Reset' button.
        /// </summary>
        private void ResetButtonYClick(object sender, EventArgs e)
        {
            ValueY = _defaultValueY;
        }

        /// <summary>
        /// Handles changing the slider at LHS.
        /// </summary>
        private void SliderYValueChanged(object sender, EventArgs e)
        {
            // Only if the changed value doesn't match the control's
            if (ToSliderValueY(ValueY) != ToSliderValueY(FromSliderValueY(_ySlider.Value)))
            {
                // update, the value will round it
                ValueY = FromSliderValueY(_ySlider.Value);
            }
        }

        /// <summary>
        /// Handle changing NUD.
        /// </summary>
        private void NumericUpDownYValueChanged(object sender, EventArgs e)
        {
            // Same rounded comparison as the X NUD handler.
            if (!IsEqualTo(RoundPropertyValue(ValueY), RoundPropertyValue(FromNudValueY(_yNud.Value))))
            {
                ValueY = RoundPropertyValue(FromNudValueY(_yNud.Value));
            }
        }
        #endregion


        #region Manage the possible change of configuration
        // Override these to control the possible scaling of the value
        protected abstract int ToSliderValueX(TValue tValue);
        /// <summary>
        /// FromSliderValueX should undo ToSliderValueX up to slider resolution, because the slider
        /// handler compares positions after such a round trip.
        /// </summary>
        protected abstract TValue FromSliderValueX(int sliderValue);
        protected abstract decimal ToNudValueX(TValue tValue);
        protected abstract TValue FromNudValueX(decimal nudValue);
        protected abstract int ToSliderValueY(TValue tValue);
        protected abstract TValue FromSliderValueY(int sliderValue);
        protected abstract decimal ToNudValueY(TValue tValue);
        protected abstract TValue FromNudValueY(decimal nudValue);

        /// <summary>
        /// Rounds the value to the view precision.
        /// </summary>
        /// <returns>TValue value rounded for display</returns>
        protected abstract TValue RoundPropertyValue(TValue value);

        /// <summary>
        /// Compares two values for equality.
        /// </summary>
        private static bool IsEqualTo(TValue lhs, TValue rhs)
        {
            // Exact Equals comparison; callers round both sides first.
            return lhs.Equals(rhs);
        }

        /// <summary>
        /// Number of decimal places of the value.
        /// Updates the NUDs and calls OnDecimalPlacesChanged().
        /// </summary>
        protected int DecimalPlaces
        {
            get { return _decimalPlaces; }
            set
            {
                // Assigns and propagates even when the value is unchanged, so each set rebuilds
                // the ranges and pushes the values again.
                _decimalPlaces = value;
                _xNud.DecimalPlaces = value;
                _yNud.DecimalPlaces = value;
                OnDecimalPlacesChanged();
            }
        }

        /// <summary>
        /// Handles performing any actions required when the number of decimal places that the value owned by this class has, is
        /// changed.
        /// This method is called from the setter of this class' DecimalPlaces property.
        /// The base method updates the ranges of the embedded controls and their values.
        /// </summary>
        protected virtual void OnDecimalPlacesChanged()
        {
            // Ranges come first, then values, so the values are converted against the new
            // positions and limits.
            SetRangesOfEmbeddedControls();
            OnValueChanged();
        }

        /// <summary>
        /// Sets the embedded controls' limits according to the property limits. 
        /// </summary>
        protected void SetRangesOfEmbeddedControls()
        {
            // Min max values
            _xSlider.Minimum = ToSliderValueX(_minValueX);
            // The slider limits are the converted min and max, so under a linear scale at 2 places
            // a range of 0 to 10 becomes positions 0 to 1000.
            _xSlider.Maximum = ToSliderValueX(_maxValueX);

            // Slider tick marks
            _xSlider.TickFrequency = Ui.GetGoodSliderTickFrequency(_xSlider);

            // The NUD limits use the NUD conversion of the same limits.
            _xNud.Minimum = ToNudValueX(_minValueX);
            _xNud.Maximum = ToNudValueX(_maxValueX);



            // Min max values
            _ySlider.Minimum = ToSliderValueY(_minValueY);
            _ySlider.Maximum = ToSliderValueY(_maxValueY);

            // Slider tick marks
            _ySlider.TickFrequency = Ui.GetGoodSliderTickFrequency(_ySlider);

            _yNud.Minimum = ToNudValueY(_minValueY);
            _yNud.Maximum = ToNudValueY(_maxValueY);
        }

        /// <summary>
        /// Check the range compatibilities with the controls and throws exception at the first occasion.
        /// </summary>
        private void ValidateMinMaxRanges()
        {
            // The results are discarded; these calls are made only for the exceptions they may
            // throw, including the round trips from positions back to values.
            try
            {
                // Slider
                ToSliderValueX(_minValueX);
                ToSliderValueX(_maxValueX);

                ToSliderValueY(_minValueY);
                ToSliderValueY(_maxValueY);

                // NUD
                ToNudValueX(_minValueX);
                ToNudValueX(_maxValueX);

                ToNudValueY(_minValueY);
                ToNudValueY(_maxValueY);

                // Test if the range is acceptable
                FromSliderValueX(ToSliderValueX(_minValueX));
                FromSliderValueX(ToSliderValueX(_maxValueX));

                FromSliderValueY(ToSliderValueY(_minValueY));
                FromSliderValueY(ToSliderValueY(_maxValueY));
            }

            catch (Exception ex)
            {
                // The range can't be represented by the embedded controls.
                string message = "The property's range, [({0},{1}), ({2},{3})], cannot be accomodated. Try a smaller range, or a smaller value for DecimalPlaces.";
                // The inner exception keeps the original cause; the message shows the X and Y
                // minimums as the first pair and the maximums as the second.
                message = string.Format(message, _minValueX, _minValueY, _maxValueX, _maxValueY);
                throw new Exception(message, ex);
            }
        }
        #endregion


        #region Manage the embedded controls' properties
        public string UnitX
        {
            // The unit text is held by each NUD.
            get { return _xNud.Unit; }
            set { _xNud.Unit = value; }
        }
        public string UnitY
        {
            get { return _yNud.Unit; }
            set { _yNud.Unit = value; }
        }
        public string Unit
        {
            set { UnitX = value; UnitY = value; }
        }

        /// <summary>
        /// Links the Y value to the X value; the Y controls are disabled meanwhile.
        /// </summary>
        public bool KeepValuesInSync
        {
            get { return _keepInSync; }
            set
            {
                // This guard makes the Checked write that comes back through
                // SyncButtonCheckedChanged do nothing on re-entry.
                if (_keepInSync != value)
                {
                    _keepInSync = value;
                    _syncJoinBox.Checked = _keepInSync;
                    _ySlider.Enabled = !_keepInSync;
                    _yNud.Enabled = !_keepInSync;
                    _yResetButton.Enabled = !_keepInSync;
                    // Applies the current values again, so turning sync on copies X into Y at
                    // once; turning it off leaves both values as they are.
                    SetValues(_valueX, _valueY);
                }
            }
        }

        public bool ShowSyncButton
        {
            get { return _showSyncButton; }
            set
            {
                if (_showSyncButton != value)
                {
                    _showSyncButton = value;
                    // OnLayout reads this flag for the join box's visibility and the slider
                    // offset, so layout must run again.
                    PerformLayout();
                }
            }
        }

        public bool SliderShowTickMarksX
        {
            get { return _xSlider.TickStyle != TickStyle.None; }
            // Ticks are drawn at BottomRight; false removes them.
            set { _xSlider.TickStyle = value ? TickStyle.BottomRight : TickStyle.None; }
        }
        public bool SliderShowTickMarksY
        {
            get { return _ySlider.TickStyle != TickStyle.None; }
            set { _ySlider.TickStyle = value ? TickStyle.BottomRight : TickStyle.None; }
        }
        public bool SliderShowTickMarks
        {
            set { SliderShowTickMarksX = value; SliderShowTickMarksY = value; }
        }

        protected TValue SliderSmallChangeX
        {
            get { return FromSliderValueX(_xSlider.SmallChange); }
            // Step sizes go through the same mapping as values, so under a linear scale at 2
            // places 1 is stored as 100 positions, and the getter converts the stored position
            // back.
            set { _xSlider.SmallChange = ToSliderValueX(value); }
        }
        protected TValue SliderSmallChangeY
        {
            get { return FromSliderValueY(_ySlider.SmallChange); }
            set { _ySlider.SmallChange = ToSliderValueY(value); }
        }

        protected TValue SliderLargeChangeX
        {
            get { return FromSliderValueX(_xSlider.LargeChange); }
            set { _xSlider.LargeChange = ToSliderValueX(value); }
        }
        protected TValue SliderLargeChangeY
        {
            get { return FromSliderValueY(_ySlider.LargeChange); }
            set { _ySlider.LargeChange = ToSliderValueY(value); }
        }

        protected TValue UpDownIncrementX
        {
            get { return FromNudValueX(_xNud.Increment); }
            // The increment uses the NUD conversion, so it is in value units.
            set { _xNud.Increment = ToNudValueX(value); }
        }
        protected TValue UpDownIncrementY
        {
            get { return FromNudValueY(_yNud.Increment); }
            set { _yNud.Increment = ToNudValueY(value); }
        }
        protected TValue UpDownIncrement
        {
            set { UpDownIncrementX = value; UpDownIncrementY = value; }
        }
        #endregion


        #region Manage the values of the option

        /// <summary>
        /// Sets both values; raises OnValueChanged() if any of them changed.
        /// </summary>
        /// <returns>true if any value changed</returns>
        public bool SetValues(TValue valueX, TValue valueY)
        {
            // Each axis is compared with Equals. With KeepValuesInSync the Y argument is replaced
            // by X before its comparison, so SetValues(3, 7) while synced stores 3 on both axes.
            // OnValueChanged runs at most once per call, and the return value reports whether
            // either axis changed.
            bool changed = false;
            if (!_valueX.Equals(valueX))
            {
                _valueX = valueX;
                changed = true;
            }
            if (KeepValuesInSync)
            {
                valueY = valueX;
            }
            if (!_valueY.Equals(valueY))
            {
                _valueY = valueY;
                changed = true;
            }
            if (changed)
            {
                OnValueChanged();
            }
            return changed;
        }

        public TValue ValueX
        {
            get { return _valueX; }
            // With sync on, the new X is also passed as Y, matching what SetValues enforces.
            set { SetValues(value, KeepValuesInSync ? value : _valueY); }
        }

        public TValue MinValueX
        {
            get { return _minValueX; }
        }

        public TValue MaxValueX
        {
            get { return _maxValueX; }
        }

        public TValue ValueY
        {
            get { return _valueY; }
            // With sync on, setting Y moves X to the same value as well.
            set { SetValues(KeepValuesInSync ? value : _valueX, value); }
        }

        public TValue MinValueY
        {
            get { return _minValueY; }
        }

        public TValue MaxValueY
        {
            get { return _maxValueY; }
        }

        public override void OptionDefaultToValues(OptionDictionary values)
        {
            // Keys are the option id followed by .X or .Y; ValuesToOption reads the same keys.
            values[Id + ".X"] = _defaultValueX;
            values[Id + ".Y"] = _defaultValueY;
        }

        public override void OptionToValues(OptionDictionary values)
        {
            values[Id + ".X"] = ValueX;
            values[Id + ".Y"] = ValueY;
        }

        public override void ValuesToOption(OptionDictionary values)
        {
            // Both values are applied in one SetValues call, so the controls are updated once.
            SetValues((TValue)values[Id + ".X"], (TValue)values[Id + ".Y"]);
        }


        public static TValue GetItemValueX(Enum optId, OptionDictionary values)
        {
            // Builds the same .X key shape from the enum member's name, without needing an
            // instance.
            return (TValue)values[optId.ToString() + ".X"];
        }

        public static TValue GetItemValueY(Enum optId, OptionDictionary values)
        {
            return (TValue)values[optId.ToString() + ".Y"];
        }
        #endregion
    }
}
