/*
 * Provides a generic editor for a pair of numeric values, X and Y, each shown in its own up-down
 * box between a prefix label, an infix label and a reset button. Derived classes choose the value
 * type by supplying converters to and from decimal and a rounding step. Every comparison between
 * stored values and box values uses rounded values. SetValues is the one place the values change,
 * and it raises OnValueChanged at most once per call. That pushes the values into the boxes, whose
 * ValueChanged handlers write back only on a real difference, so each edit settles after one round
 * trip.
 */
using ControlExtensions;
using System;

namespace OptionControls
{
    /// <seealso cref="OptionInt32VectorEditBox"/>
    /// <seealso cref="OptionDoubleVectorEditBox"/>
    public abstract class OptionTypeVectorEditBox<TValue>
        : OptionControl
        where TValue : struct, IComparable<TValue>
    {
        /// <summary>
        /// Derived classes reach these boxes directly, for example for view factors.
        /// </summary>
        protected readonly ControlNumericUpDown _xNud;
        private readonly System.Windows.Forms.Label _infix;
        protected readonly ControlNumericUpDown _yNud;
        private readonly System.Windows.Forms.Button _resetButton;
        /// <summary>
        /// Each axis keeps a current value, a default used by reset, and a min and max that become
        /// the up-down box limits.
        /// </summary>
        protected TValue _valueX;
        protected TValue _defaultValueX;
        protected TValue _minValueX;
        protected TValue _maxValueX;

        protected TValue _valueY;
        protected TValue _defaultValueY;
        protected TValue _minValueY;
        protected TValue _maxValueY;

        /* These worker converters will let the UI that is derived from this code to choose
         * the underlying type (for example, int, long, float, double, etc.) without changing
         * anything else in the underlying framework.
         */
        protected abstract decimal ToNudValueX(TValue tValue);
        protected abstract TValue FromNudValueX(decimal nudValue);
        protected abstract decimal ToNudValueY(TValue tValue);
        protected abstract TValue FromNudValueY(decimal nudValue);

        /// <summary>
        /// Applied to both sides before any comparison between a stored value and a box value, so
        /// differences below the rounding step do not count as changes.
        /// </summary>
        protected abstract TValue RoundPropertyValue(TValue value);

        /// <summary>
        /// Starts at 2 but reaches the boxes only through the DecimalPlaces setter.
        /// </summary>
        private int _decimalPlaces = 2;

        /// <summary>
        /// Returns true when either component differed; when both match, no notification is raised.
        /// </summary>
        public bool SetValues(TValue valueX, TValue valueY)
        {
            bool valueChanged = false;
            if ((_valueX.Equals(valueX)) == false)
            {
                this._valueX = valueX;
                valueChanged = true;
            }
            if ((_valueY.Equals(valueY)) == false)
            {
                this._valueY = valueY;
                valueChanged = true;
            }

            if (valueChanged)
            {
                OnValueChanged();
            }
            return valueChanged;
        }

        public TValue ValueX
        {
            get
            {
                return _valueX;
            }

            set
            {
                // Setting one axis goes through SetValues with the other axis unchanged.
                SetValues(value, _valueY);
            }
        }

        public TValue MinValueX
        {
            get
            {
                return _minValueX;
            }
        }

        public TValue MaxValueX
        {
            get
            {
                return _maxValueX;
            }
        }

        public TValue ValueY
        {
            get
            {
                return _valueY;
            }

            set
            {
                SetValues(_valueX, value);
            }
        }

        public TValue MinValueY
        {
            get
            {
                return _minValueY;
            }
        }

        public TValue MaxValueY
        {
            get
            {
                return _maxValueY;
            }
        }

        public string Infix
        {
            get
            {
                return _infix.Text;
            }

            set
            {
                if (value != _infix.Text)
                {
                    _infix.Text = value;
                    // Layout is re-run because the infix width feeds the horizontal placement.
                    PerformLayout();
                }
            }
        }

        public string UnitX
        {
            get
            {
                return _xNud.Unit;
            }

            set
            {
                _xNud.Unit = value;
            }
        }

        public string UnitY
        {
            get
            {
                return _yNud.Unit;
            }

            set
            {
                _yNud.Unit = value;
            }
        }

        /// <summary>
        /// Write-only: sets the same unit on both boxes.
        /// </summary>
        public string Unit
        {
            set
            {
                UnitX = value;
                UnitY = value;
            }
        }

        #region UpDownNumericEditBox VS Object Dichotomy

        /// <summary>
        /// Only derived classes can change the precision, and each change reaches both boxes.
        /// </summary>
        protected int DecimalPlaces
        {
            get
            {
                return _decimalPlaces;
            }

            set
            {
                _decimalPlaces = value;
                _xNud.DecimalPlaces = value;
                _yNud.DecimalPlaces = value;

                // Ranges and shown values are recomputed after the boxes receive the new setting.
                OnDecimalPlacesChanged();
            }
        }

        protected virtual void OnDecimalPlacesChanged()
        {
            SetRangesOfEmbeddedControls();

            OnValueChanged();
        }

        protected TValue UpDownIncrementX
        {
            get
            {
                return FromNudValueX(_xNud.Increment);
            }

            set
            {
                // The increment is stored in the box as a decimal, so the getter reads it back
                // through FromNudValueX.
                _xNud.Increment = ToNudValueX((TValue)value);
            }
        }

        protected TValue UpDownIncrementY
        {
            get
            {
                return FromNudValueY(_yNud.Increment);
            }

            set
            {
                _yNud.Increment = ToNudValueY((TValue)value);
            }
        }

        protected TValue UpDownIncrement
        {
            set
            {
                UpDownIncrementX = value;
                UpDownIncrementY = value;
            }
        }

        #endregion

        protected OptionTypeVectorEditBox(
            Enum optId, OptionContext optContext,
            TValue defaultValueX, TValue minValueX, TValue maxValueX,
            TValue defaultValueY, TValue minValueY, TValue maxValueY)
            : base(optId, optContext)
        {
            // For example, defaultValueX = 5 with the range [0, 3] throws here, before any child
            // control is built.
            if (defaultValueX.CompareTo(minValueX) < 0 || defaultValueX.CompareTo(maxValueX) > 0)
            {
                throw new ArgumentOutOfRangeException(string.Format("<defaultValueX>={0} our of range [{1} {2}]",
                    defaultValueX, minValueX, maxValueX));
            }

            if (defaultValueY.CompareTo(minValueY) < 0 || defaultValueY.CompareTo(maxValueY) > 0)
            {
                throw new ArgumentOutOfRangeException(string.Format("<defaultValueY>={0} our of range [{1} {2}]",
                    defaultValueY, minValueY, maxValueY));
            }

            this._xNud = new ControlNumericUpDown();
            this._infix = new System.Windows.Forms.Label();
            this._yNud = new ControlNumericUpDown();
            this.SuspendLayout();

            this._xNud.Name = "numericUpDownX";
            this._xNud.ValueChanged += NumericUpDownXValueChanged;

            this._infix.Name = "vectorInfix";
            _infix.Text = optContext.GetTranslatedText(this.Id + ".Infix", " ");

            this._yNud.Name = "numericUpDownY";
            this._yNud.ValueChanged += NumericUpDownYValueChanged;

            this._resetButton = CreateResetButton(ResetButton_Click);

            _defaultValueX = defaultValueX;
            this._minValueX = minValueX;
            this._maxValueX = maxValueX;

            _defaultValueY = defaultValueY;
            this._minValueY = minValueY;
            this._maxValueY = maxValueY;

            // Runs before SetRangesOfEmbeddedControls, so a range the converters cannot express
            // fails with the explanatory message below rather than inside the boxes.
            ValidateMinMaxRanges();

            SetRangesOfEmbeddedControls();

            this.Controls.AddRange(new System.Windows.Forms.Control[]
            {
                _displayNameControl,
                _prefix,
                _xNud,
                _infix,
                _yNud,
                _resetButton,
                _descriptionControl,
            });

            // SetValues returns false when the defaults equal the fields' initial default(TValue),
            // such as X = 0 and Y = 0 for int, so OnValueChanged is called directly to sync the
            // boxes.
            if (SetValues(defaultValueX, defaultValueY) == false)
            {
                OnValueChanged();
            }
            this.ResumeLayout(false);
        }

        protected override void OnLayout(System.Windows.Forms.LayoutEventArgs levent)
        {
            int controlTop = BeginLayout();

            int rightLimit;

            int indentation = Ui.indent;

            // Places the reset button and returns the x where the value boxes must end.
            rightLimit = LayoutResetButton(_resetButton, controlTop);

            System.Drawing.Size size;
            bool emptyPrefix = string.IsNullOrEmpty(_prefix.Text);

            _prefix.PerformLayout();
            size = _prefix.GetPreferredSize(new System.Drawing.Size(1, 1));

            _prefix.Left = indentation;
            // An empty prefix keeps its left edge but gets zero height and the full remaining
            // width.
            _prefix.Size = emptyPrefix
                ? new System.Drawing.Size(rightLimit - indentation, 0)
                : size;
            if (!emptyPrefix && _prefix.Width < Ui.basePrefixWidth)
            {
                _prefix.Width = Ui.basePrefixWidth;
            }

            indentation += emptyPrefix ? 0 : _prefix.Width + Ui.hMargin;

            // With a prefix, the X box, the infix and the Y box follow it left to right with
            // left-aligned text. Without one, they are packed right to left against the reset
            // button with right-aligned text.
            bool left = !emptyPrefix;
            if (left)
            {
                _xNud.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
                _xNud.PerformLayout();
                _xNud.Width = Ui.baseNudWidth;
                _xNud.Location = new System.Drawing.Point(indentation, controlTop);
                // Each step moves the cursor to the right edge of the control just placed; a
                // margin is added only after the Y box.
                indentation = _xNud.Right;

                _infix.PerformLayout();
                size = _infix.GetPreferredSize(new System.Drawing.Size(1, 1));
                _infix.Width = size.Width;
                // Centers the infix on the up-down box height; for example, a box of 23 and an
                // infix of 15 give an offset of 4.
                _infix.Location = new System.Drawing.Point(indentation, controlTop + (_yNud.Height - size.Height) / 2);
                indentation = _infix.Right;

                _yNud.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
                _yNud.PerformLayout();
                _yNud.Width = Ui.baseNudWidth;
                _yNud.Location = new System.Drawing.Point(indentation, controlTop);
                indentation = _yNud.Right + Ui.hMargin;
            }
            else
            {
                _yNud.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
                _yNud.PerformLayout();
                _yNud.Width = Ui.baseNudWidth;
                _yNud.Location = new System.Drawing.Point(rightLimit - _yNud.Width, controlTop);
                rightLimit = _yNud.Left;
                _infix.PerformLayout();
                size = _infix.GetPreferredSize(new System.Drawing.Size(1, 1));
                _infix.Width = size.Width;
                _infix.Location = new System.Drawing.Point(rightLimit - _infix.Width, controlTop + (_yNud.Height - size.Height) / 2);
                rightLimit = _infix.Left;
                _xNud.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
                _xNud.PerformLayout();
                _xNud.Width = Ui.baseNudWidth;
                _xNud.Location = new System.Drawing.Point(rightLimit - _xNud.Width, controlTop);
                rightLimit = _xNud.Left - Ui.hMargin;
            }

            _prefix.Top = controlTop + (_yNud.Height - size.Height) / 2;
            // The reset button takes the up-down box height so that both share one row, and
            // EndLayout receives the bottoms of the Y box and the reset button.
            _resetButton.Height = _yNud.Height;
            EndLayout(new int[] { _yNud.Bottom, _resetButton.Bottom });

            base.OnLayout(levent);
        }

        protected override void OnValueChanged()
        {
            // Only a box whose rounded value differs is written, so the ValueChanged handler that
            // follows finds equal values and does not call SetValues again.
            if (IsEqualTo(RoundPropertyValue(FromNudValueX(_xNud.Value)), RoundPropertyValue(ValueX)) == false)
            {
                _xNud.Value = ToNudValueX(RoundPropertyValue(ValueX));
            }

            if (IsEqualTo(RoundPropertyValue(FromNudValueY(_yNud.Value)), RoundPropertyValue(ValueY)) == false)
            {
                _yNud.Value = ToNudValueY(RoundPropertyValue(ValueY));
            }

            base.OnValueChanged();
        }

        /// <summary>
        /// Restores both defaults in one SetValues call, so listeners see a single change.
        /// </summary>
        private void ResetButton_Click(object sender, EventArgs e)
        {
            SetValues(_defaultValueX, _defaultValueY);
        }

        /// <summary>
        /// OnReset and the reset button perform the same action.
        /// </summary>
        protected override void OnReset()
        {
            SetValues(_defaultValueX, _defaultValueY);
        }

        private void NumericUpDownXValueChanged(object sender, EventArgs e)
        {
            // A box edit stores a value that has already passed through RoundPropertyValue.
            if (IsEqualTo(RoundPropertyValue(ValueX), RoundPropertyValue(FromNudValueX(_xNud.Value))) == false)
            {
                ValueX = RoundPropertyValue(FromNudValueX(_xNud.Value));
            }
        }

        private void NumericUpDownYValueChanged(object sender, EventArgs e)
        {
            if (IsEqualTo(RoundPropertyValue(ValueY), RoundPropertyValue(FromNudValueY(_yNud.Value))) == false)
            {
                ValueY = RoundPropertyValue(FromNudValueY(_yNud.Value));
            }
        }

        /// <summary>
        /// Uses Equals, an exact match for the value type; any tolerance comes only from
        /// RoundPropertyValue.
        /// </summary>
        private static bool IsEqualTo(TValue lhs, TValue rhs)
        {
            return lhs.Equals(rhs);
        }

        protected void SetRangesOfEmbeddedControls()
        {
            _xNud.Minimum = ToNudValueX(_minValueX);
            _xNud.Maximum = ToNudValueX(_maxValueX);

            _yNud.Minimum = ToNudValueY(_minValueY);
            _yNud.Maximum = ToNudValueY(_maxValueY);
        }

        /// <summary>
        /// Converts each bound to decimal once, only to see whether a converter throws.
        /// </summary>
        private void ValidateMinMaxRanges()
        {
            try
            {
                ToNudValueX(_minValueX);
                ToNudValueX(_maxValueX);
                ToNudValueY(_minValueY);
                ToNudValueY(_maxValueY);
            }
            catch (Exception ex)
            {
                string msg = "The property's range, [({0},{1}), ({2},{3})], cannot be accomodated. Try a smaller range, or a smaller value for DecimalPlaces.";
                // The arguments are ordered min X, min Y, max X, max Y so the range prints as two
                // points.
                string msg2 = string.Format(msg, _minValueX, _minValueY, _maxValueX, _maxValueY);
                throw new Exception(msg2, ex);
            }
        }

        /// <summary>
        /// Each axis is stored under Id plus ".X" or ".Y"; GetItemValueX and GetItemValueY build
        /// their keys from the enum name plus the same suffix.
        /// </summary>
        public override void OptionDefaultToValues(OptionDictionary values)
        {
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
            // Both entries must hold boxed TValue values, or the casts throw; both are applied in
            // one SetValues call, so at most one change notification follows.
            SetValues((TValue)values[Id + ".X"], (TValue)values[Id + ".Y"]);
        }

        /// <summary>
        /// Static, so values can be read from a dictionary without a live control; the stored
        /// object must be a boxed TValue.
        /// </summary>
        public static TValue GetItemValueX(Enum optId, OptionDictionary values)
        {
            return (TValue)values[optId.ToString() + ".X"];
        }

        public static TValue GetItemValueY(Enum optId, OptionDictionary values)
        {
            return (TValue)values[optId.ToString() + ".Y"];
        }
    }
}
