/*
 * Edits three angles (angle, direction and amount) as one option, shown on a roller control and in
 * three numeric boxes, each with its own reset button. Every edit goes through SetValues, which
 * stores the three doubles and calls OnValueChanged once if any of them changed. That override
 * writes the values back into the roller and the boxes, then raises the base notification. The
 * write-back fires the children's own change handlers, which call SetValues again; when the value
 * read back equals the stored one, nothing changes and the chain ends. Values are saved and loaded
 * under the option id plus ".Angle", ".Direction" and ".Amount".
 */
using ControlExtensions;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace OptionControls
{
    public sealed class OptionDoubleTripleRoller
        : OptionControl
    {
        /// <summary>
        /// Roller that edits all three values at once; its ValueChanged replaces all three
        /// together.
        /// </summary>
        private readonly ControlRoller _roll3d;
        /// <summary>
        /// One box per value; each box's Minimum and Maximum come from the range the constructor
        /// validated.
        /// </summary>
        private readonly ControlNumericUpDown _angleNud, _directionNud, _amountNud;
        private readonly Button _angleResetButton, _directionResetButton, _amountResetButton;
        /// <summary>
        /// Current value, reset target and validated limits for the angle; the direction and amount
        /// fields below follow the same pattern.
        /// </summary>
        private double _angleValue, _angleDefaultValue, _angleMinValue, _angleMaxValue;
        private double _directionValue, _directionDefaultValue, _directionMinValue, _directionMaxValue;
        private double _amountValue, _amountDefaultValue, _amountMinValue, _amountMaxValue;

        /// <summary>
        /// Compares each value with exact double equality and overwrites only those that differ.
        /// Even if all three change, OnValueChanged runs only once. Example: stored (0, 0, 0) and
        /// SetValues(10, 0, 0) updates only the angle, notifies once and returns true. Calling it
        /// again with the same values returns false and does not notify.
        /// </summary>
        public bool SetValues(double angleValue, double directionValue, double amountValue)
        {
            bool valueChanged = false;

            if (_angleValue != angleValue)
            {
                _angleValue = angleValue;
                valueChanged = true;
            }

            if (_directionValue != directionValue)
            {
                _directionValue = directionValue;
                valueChanged = true;
            }

            if (_amountValue != amountValue)
            {
                _amountValue = amountValue;
                valueChanged = true;
            }

            if (valueChanged)
            {
                OnValueChanged();
            }

            return valueChanged;
        }
        /// <summary>
        /// Each single-value setter passes the other two stored values through, so it shares
        /// SetValues' change check and notification.
        /// </summary>
        public double AngleValue { get => _angleValue;
            set { SetValues(value, _directionValue, _amountValue); } }
        /// <summary>
        /// Wrap and unit pass straight through to the angle box and are written only when they
        /// differ.
        /// </summary>
        public UpDownWrapMode AngleWrap { get => _angleNud.Wrap; set { if (_angleNud.Wrap != value) _angleNud.Wrap = value; } }
        public string AngleUnit { get => _angleNud.Unit; set { if (_angleNud.Unit != value) _angleNud.Unit = value; } }
        public double DirectionValue { get => _directionValue;
            set { SetValues(_angleValue, value, _amountValue); } }
        public UpDownWrapMode DirectionWrap { get => _directionNud.Wrap; set { if (_directionNud.Wrap != value) _directionNud.Wrap = value; } }
        public string DirectionUnit { get => _directionNud.Unit; set { if (_directionNud.Unit != value) _directionNud.Unit = value; } }
        public double AmountValue { get => _amountValue;
            set { SetValues(_angleValue, _directionValue, value); } }
        public UpDownWrapMode AmountWrap { get => _amountNud.Wrap; set { if (_amountNud.Wrap != value) _amountNud.Wrap = value; } }
        public string AmountUnit { get => _amountNud.Unit; set { if (_amountNud.Unit != value) _amountNud.Unit = value; } }
        /// <summary>
        /// Write-only shortcuts that set the same wrap mode or unit on all three boxes.
        /// </summary>
        public UpDownWrapMode Wrap { set { AngleWrap = value; DirectionWrap = value; AmountWrap = value; } }
        public string Unit { set { AngleUnit = value; DirectionUnit = value; AmountUnit = value; } }

        private double _rollerScale = 1.0;
        /// <summary>
        /// Scales the roller's side relative to the height of the three stacked rows (see
        /// OnLayout). Only values from 1.0 to 2.0 are accepted; anything else throws. A real change
        /// triggers a new layout.
        /// </summary>
        public double RollerScale
        {
            get => _rollerScale;
            set
            {
                if (value < 1.0 || value > 2.00)
                    throw new ArgumentException("ChooserScale range: [1.0, 2.0]");

                if (_rollerScale != value)
                {
                    _rollerScale = value;
                    this.PerformLayout();
                }
            }
        }

        /// <summary>
        /// Defaults to 0 for each value, each with the range [-180, 180].
        /// </summary>
        public OptionDoubleTripleRoller(Enum optId, OptionContext optContext)
            : this(optId, optContext, 0.0, -180.0, 180.0, 0.0, -180.0, 180.0, 0.0, -180.0, 180.0)
        { }

        public OptionDoubleTripleRoller(Enum optId, OptionContext optContext,
            double angleDefaultValue, double angleMinValue, double angleMaxValue,
            double directionDefaultValue, double directionMinValue, double directionMaxValue,
            double amountDefaultValue, double amountMinValue, double amountMaxValue, bool readOnly)
            : this(optId, optContext, angleDefaultValue, angleMinValue, angleMaxValue, directionDefaultValue, directionMinValue, directionMaxValue, amountDefaultValue, amountMinValue, amountMaxValue)
        {
            this.ReadOnly = readOnly;
        }

        /// <summary>
        /// Each min/max pair must be exactly [-180, 180] or [0, 360]. For example, (0, 360) fails
        /// the first test but passes the second, while (-90, 90) fails both and throws. After the
        /// checks it builds the children, stores the defaults and applies them.
        /// </summary>
        public OptionDoubleTripleRoller(Enum optId, OptionContext optContext,
            double angleDefaultValue, double angleMinValue, double angleMaxValue,
            double directionDefaultValue, double directionMinValue, double directionMaxValue,
            double amountDefaultValue, double amountMinValue, double amountMaxValue)
            : base(optId, optContext)
        {
            if (angleMinValue != -180.0 || angleMaxValue != +180.0)
            {
                if (angleMinValue != 0.0 || angleMaxValue != +360.0)
                {
                    throw new ArgumentException("Only two min/max ranges are allowed for the Angle3d control type: "
                        + "[-180, +180] and [0, 360]");
                }
            }

            if (directionMinValue != -180.0 || directionMaxValue != +180.0)
            {
                if (directionMinValue != 0.0 || directionMaxValue != +360.0)
                {
                    throw new ArgumentException("Only two min/max ranges are allowed for the Angle3d control type: "
                        + "[-180, +180] and [0, 360]");
                }
            }

            if (amountMinValue != -180.0 || amountMaxValue != +180.0)
            {
                if (amountMinValue != 0.0 || amountMaxValue != +360.0)
                {
                    throw new ArgumentException("Only two min/max ranges are allowed for the Angle3d control type: "
                        + "[-180, +180] and [0, 360]");
                }
            }

            // Holds off layout while the children are created and added. It resumes at the end of
            // the constructor.
            this.SuspendLayout();

            // The roller starts at the defaults directly; the boxes get theirs only when
            // OnValueChanged runs below.
            _roll3d = new ControlRoller(angleDefaultValue, directionDefaultValue, amountDefaultValue)
            {
                Name = "rollControl",
            };
            _roll3d.ValueChanged += Roll3dValueChanged;

            _angleNud = new ControlNumericUpDown()
            {
                Name = "numericUpDown",
                Minimum = (decimal)angleMinValue,
                Maximum = (decimal)angleMaxValue,
                DecimalPlaces = 2,
                TextAlign = HorizontalAlignment.Right,
                Wrap = UpDownWrapMode.UseIncrement, //<-- this is quite important!
            };
            _angleNud.ValueChanged += AngleNudValueChanged;

            _angleResetButton = new Button()
            {
                Name = "resetButton",
                FlatStyle = FlatStyle.Standard,
            };

            _angleResetButton.Click += AngleResetButtonClick;
            // Each reset button uses the shared reset image. Its tooltip is the translated reset
            // command with "&" removed, because "&" marks a keyboard mnemonic in menu text.
            _angleResetButton.Image = Ui.resetButtonImage;
            _angleResetButton.Visible = true;
            this.ToolTip.SetToolTip(_angleResetButton, optContext.GetTranslatedText("Command.Reset").Replace("&", ""));

            _directionNud = new ControlNumericUpDown()
            {
                Name = "numericUpDown",
                Minimum = (decimal)directionMinValue,
                Maximum = (decimal)directionMaxValue,
                DecimalPlaces = 2,
                TextAlign = HorizontalAlignment.Right,
                Wrap = UpDownWrapMode.UseIncrement, //<-- this is quite important!
            };
            _directionNud.ValueChanged += DirectionNudValueChanged;

            _directionResetButton = new Button()
            {
                Name = "resetButton",
                FlatStyle = FlatStyle.Standard,
            };

            _directionResetButton.Click += DirectionResetButtonClick;
            _directionResetButton.Image = Ui.resetButtonImage;
            _directionResetButton.Visible = true;
            this.ToolTip.SetToolTip(_directionResetButton, optContext.GetTranslatedText("Command.Reset").Replace("&", ""));

            _amountNud = new ControlNumericUpDown()
            {
                Name = "numericUpDown",
                Minimum = (decimal)amountMinValue,
                Maximum = (decimal)amountMaxValue,
                DecimalPlaces = 2,
                TextAlign = HorizontalAlignment.Right,
                Wrap = UpDownWrapMode.UseIncrement, //<-- this is quite important!
            };
            _amountNud.ValueChanged += AmountNudValueChanged;

            _amountResetButton = new Button()
            {
                Name = "resetButton",
                FlatStyle = FlatStyle.Standard,
            };

            _amountResetButton.Click += AmountResetButtonClick;
            _amountResetButton.Image = Ui.resetButtonImage;
            _amountResetButton.Visible = true;
            this.ToolTip.SetToolTip(_amountResetButton, optContext.GetTranslatedText("Command.Reset").Replace("&", ""));

            // Adds the base class's name and description controls around this option's own
            // controls.
            this.Controls.AddRange(new Control[] {
                _displayNameControl, _roll3d, _angleNud, _angleResetButton, _directionNud, _directionResetButton, _amountNud, _amountResetButton, _descriptionControl});

            _angleDefaultValue = angleDefaultValue;
            _angleMinValue = angleMinValue;
            _angleMaxValue = angleMaxValue;

            _directionDefaultValue = directionDefaultValue;
            _directionMinValue = directionMinValue;
            _directionMaxValue = directionMaxValue;

            _amountDefaultValue = amountDefaultValue;
            _amountMinValue = amountMinValue;
            _amountMaxValue = amountMaxValue;

            // The value fields start at 0, so defaults of (0, 0, 0) make SetValues report no
            // change. In that case OnValueChanged is called directly so the roller and boxes still
            // get synced. Defaults such as (90, 0, 0) already triggered the call inside SetValues.
            if (!SetValues(_angleDefaultValue, _directionDefaultValue, _amountDefaultValue))
            {
                OnValueChanged();
            }

            // ResumeLayout(false) skips the pending layout; the explicit PerformLayout then lays
            // out once, with everything in place.
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Stacks three right-aligned rows, each with the reset button at the right edge and the
        /// box to its left. If the reset button is hidden, the box sits flush right. Each row
        /// starts vMargin below the taller of the previous row's box and button. The roller fills
        /// the space to the left.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            int min_y = this.BeginLayout();

            _angleResetButton.Visible = this.OptionShowResetButton();
            _angleResetButton.Width = Ui.baseIconButtonWidth;
            _angleResetButton.Location = new Point(this.ClientSize.Width - _angleResetButton.Width, min_y);

            // The box lays itself out first so its Height is final before the button's height is
            // copied from it.
            _angleNud.PerformLayout();
            _angleNud.Width = Ui.baseNudWidth;
            _angleNud.Location = new Point(this.ClientSize.Width - (this.OptionShowResetButton() ? _angleResetButton.Width + Ui.hMargin : 0) - _angleNud.Width, min_y);
            _angleResetButton.Height = _angleNud.Height;

            _directionResetButton.Visible = this.OptionShowResetButton();
            _directionResetButton.Width = Ui.baseIconButtonWidth;
            _directionResetButton.Location = new Point(this.ClientSize.Width - _directionResetButton.Width, Math.Max(_angleNud.Bottom, _angleResetButton.Bottom) + Ui.vMargin);

            _directionNud.PerformLayout();
            _directionNud.Width = Ui.baseNudWidth;
            _directionNud.Location = new Point(this.ClientSize.Width - (this.OptionShowResetButton() ? _directionResetButton.Width + Ui.hMargin : 0) - _directionNud.Width, Math.Max(_angleNud.Bottom, _angleResetButton.Bottom) + Ui.vMargin);
            _directionResetButton.Height = _directionNud.Height;

            _amountResetButton.Visible = this.OptionShowResetButton();
            _amountResetButton.Width = Ui.baseIconButtonWidth;
            _amountResetButton.Location = new Point(this.ClientSize.Width - _amountResetButton.Width, Math.Max(_directionNud.Bottom, _directionResetButton.Bottom) + Ui.vMargin);

            _amountNud.PerformLayout();
            _amountNud.Width = Ui.baseNudWidth;
            _amountNud.Location = new Point(this.ClientSize.Width - (this.OptionShowResetButton() ? _amountResetButton.Width + Ui.hMargin : 0) - _amountNud.Width, Math.Max(_directionNud.Bottom, _directionResetButton.Bottom) + Ui.vMargin);
            _amountResetButton.Height = _amountNud.Height;

            // h spans from the top of the first row to the bottom of the last one. The roller is a
            // square of side h times the scale. For example, rows spanning 80 px at scale 1.5 give
            // a 120×120 roller.
            var h = Math.Max(_amountNud.Bottom, _amountResetButton.Bottom) - _angleNud.Top;

            _roll3d.Size = new Size((int)(h * _rollerScale), (int)(h * _rollerScale));
            // Centres the roller horizontally between the left margin and one margin short of the
            // angle box's left edge. Its top sits just below the display name.
            double marginLeft = Ui.hMargin, marginRight = _angleNud.Left - Ui.hMargin;
            double x_pos = (marginLeft + marginRight) / 2.0 - _roll3d.Width / 2.0;
            _roll3d.Location = new Point((int)x_pos, _displayNameControl.Bottom + Ui.vMargin);

            // Passes the bottoms of the last row and of the roller to the base class's layout
            // finish.
            this.EndLayout(_amountNud.Bottom, _amountResetButton.Bottom, _roll3d.Bottom);
            base.OnLayout(levent);
        }


        /// <summary>
        /// Syncs the roller first and then the three boxes, converting each double to decimal. Each
        /// box assignment can re-enter SetValues through that box's handler.
        /// </summary>
        protected override void OnValueChanged()
        {
            _roll3d.SetValues(AngleValue, DirectionValue, AmountValue);
            _angleNud.Value = (decimal)AngleValue;
            _directionNud.Value = (decimal)DirectionValue;
            _amountNud.Value = (decimal)AmountValue;
            base.OnValueChanged();
        }

        /// <summary>
        /// A roller change carries all three values, so they go in as one SetValues call.
        /// </summary>
        private void Roll3dValueChanged(object sender, EventArgs e)
        {
            this.SetValues(_roll3d.Angle, _roll3d.RollDirection, _roll3d.RollAmount);
        }

        private void AngleNudValueChanged(object sender, EventArgs e)
        {
            // Converts the box's decimal back to double; SetValues ignores it if it equals the
            // stored value.
            this.AngleValue = (double)_angleNud.Value;
        }

        private void DirectionNudValueChanged(object sender, EventArgs e)
        {
            this.DirectionValue = (double)_directionNud.Value;
        }

        private void AmountNudValueChanged(object sender, EventArgs e)
        {
            this.AmountValue = (double)_amountNud.Value;
        }

        /// <summary>
        /// Each reset button restores only its own value to the constructor default.
        /// </summary>
        private void AngleResetButtonClick(object sender, EventArgs e)
        {
            this.AngleValue = _angleDefaultValue;
        }

        private void DirectionResetButtonClick(object sender, EventArgs e)
        {
            this.DirectionValue = _directionDefaultValue;
        }

        private void AmountResetButtonClick(object sender, EventArgs e)
        {
            this.AmountValue = _amountDefaultValue;
        }

        /// <summary>
        /// Restores all three defaults in one call, so there is at most one notification.
        /// </summary>
        protected override void OnReset()
        {
            SetValues(_angleDefaultValue, _directionDefaultValue, _amountDefaultValue);
        }

        /// <summary>
        /// Writes the defaults under the same three keys that OptionToValues and ValuesToOption
        /// use.
        /// </summary>
        public override void OptionDefaultToValues(OptionDictionary values)
        {
            values[this.Id + ".Angle"] = _angleDefaultValue;
            values[this.Id + ".Direction"] = _directionDefaultValue;
            values[this.Id + ".Amount"] = _amountDefaultValue;
        }

        public override void OptionToValues(OptionDictionary values)
        {
            values[this.Id + ".Angle"] = this.AngleValue;
            values[this.Id + ".Direction"] = this.DirectionValue;
            values[this.Id + ".Amount"] = this.AmountValue;
        }

        /// <summary>
        /// Reads the three keys written by OptionToValues and applies them together through
        /// SetValues.
        /// </summary>
        public override void ValuesToOption(OptionDictionary values)
        {
            SetValues((double)values[this.Id + ".Angle"], (double)values[this.Id + ".Direction"],
                (double)values[this.Id + ".Amount"]);
        }

        /// <summary>
        /// Static readers for the saved values that need no control instance. They build the key
        /// from optId.ToString() plus the same suffix.
        /// </summary>
        public static double GetItemAngle(Enum optId, OptionDictionary values)
        {
            return (double)values[optId.ToString() + ".Angle"];
        }

        public static double GetItemDirection(Enum optId, OptionDictionary values)
        {
            return (double)values[optId.ToString() + ".Direction"];
        }

        public static double GetItemAmount(Enum optId, OptionDictionary values)
        {
            return (double)values[optId.ToString() + ".Amount"];
        }
    }
}
