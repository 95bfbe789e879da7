/*
 * Lets the user pick a color as a 32-bit ARGB integer, either freely or from a fixed primary or
 * secondary color chosen in a combo box. The color lives in _value: SetValues stores it and raises
 * OnValueChanged, which passes it to the red, green, blue and alpha up-downs, the HSV wheel, the
 * saturation, value and alpha gradient sliders and the preview rectangle. Edits in the up-downs,
 * wheel and sliders come back through SetPropertyValueFromArgb or SetPropertyValueFromHsv, which
 * write Value and resync the other controls. The _changingStack and _inOnPropertyValueChanged
 * counters stop the change events this causes from recursing. The range given at construction
 * decides whether alpha is editable; without alpha, every stored color is forced opaque.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using ControlExtensions;

namespace OptionControls
{
    /// <summary>
    /// OptionControl that allows a user to choose a color using a color wheel interface.
    /// </summary>
    public sealed class OptionInt32ColorWheel : OptionControl
    {
        private const int RequiredMin = 0;
        /// <summary>
        /// Upper bound of the RGB-only range; passing it as maxValue turns alpha editing off.
        /// </summary>
        private const int RequiredMaxRGB = 0xffffff;  // 24 bit max
        /// <summary>
        /// The unchecked cast makes this -1 as an int, so the constructor recognises an ARGB range
        /// only when maxValue is exactly -1.
        /// </summary>
        private const int RequiredMaxARGB = unchecked((int)0xffffffff);  // 32 bit max
        //---- GUI elements
        private ComboBox _comboBox;
        private ControlColorRectangle _colorRectangle;
        private ControlColorWheel _hsvColorWheel;
        private ControlColorGradient _saturationSlider;
        private ControlColorGradient _valueSlider;
        private ControlColorGradient _alphaSlider;
        private Label _redLabel;
        private ControlNumericUpDown _redNud;
        private Label _greenLabel;
        private ControlNumericUpDown _greenNud;
        private Label _blueLabel;
        private ControlNumericUpDown _blueNud;
        private Label _alphaLabel;
        private ControlNumericUpDown _alphaNud;
        private Button _resetButton;
        /// <summary>
        /// Fixed at construction: true only when maxValue is RequiredMaxARGB; it controls both the
        /// opaque forcing in SetValues and which controls OnLayout shows.
        /// </summary>
        private readonly bool _useAlpha;

        /// <summary>
        /// Sets the current integer value, valid values: [0, 0xffffff] or [0,0xffffffff] depending on the range.
        /// </summary>
        /// <remarks>Only draws the control if the value changes.</remarks>
        public bool SetValues(int value)
        {
            // Stores a new color and reports whether it differed from the current one;
            // OnValueChanged runs only on a real change, so callers that need a resync regardless
            // must call it themselves, as the constructor does.
            var changed = false;
            // Without alpha the top byte is forced to 0xff, so 0x00102030 is stored as 0xff102030
            // and the color stays opaque whatever alpha the caller passed.
            if (!_useAlpha)
               value |= unchecked((int) 0xff000000);

            // While Any is selected, the value is also kept as the any color, so switching to
            // Primary or Secondary and back restores it.
            if (_comboBox.SelectedIndex == _selectAnyIndex)
            {
                _anyValue = value;
            }

            if (value != _value)
            {
                _value = value;
                changed = true;
            }

            if (changed)
            {
                OnValueChanged();
            }

            return changed;
        }

        /// <summary>
        /// Gets/Sets current value as a System.Drawing.Color.
        /// </summary>
        public Color Value
        {
            get
            {
                return Color.FromArgb(_value);
            }
            set
            {
                SetValues(value.ToArgb());
            }
        }
        
        /// <summary>
        /// Raw ARGB integer view of the same _value, also routed through SetValues.
        /// </summary>
        public int Argb
        {
            get
            {
                return _value;
            }
            set
            {
                SetValues(value);
            }
        }

        /// <summary>
        /// Rebuilds the list in fixed Any, Primary, Secondary order, so each stored index is the
        /// item's position; for example, the set Primary | Secondary gives Primary index 0,
        /// Secondary index 1, and Any stays -2. The combo box is hidden when the set yields a
        /// single item.
        /// </summary>
        private void SetupComboBox()
        {
           // Clearing and rebuilding gives an index only to the kinds that are in the set; the
           // others get one that matches no item and no empty selection (-1).
           _comboBox.Items.Clear();
           _selectAnyIndex = _selectPrimaryIndex = _selectSecondaryIndex = -2;

           // Add selecteted colors in this order Any, Primary, Secondary
           // this allows ColorSelectSet = Any | Primary for GreenScreen   
           // if ColorSelect is added they have to be added in the correct order.

           if ((_colorSelectSet & ColorSelect.Any) != 0)
           {
              _comboBox.Items.Add (Ui.GetTranslatedText("ColorWheel.Select.Any"));
              _selectAnyIndex = _comboBox.Items.Count - 1;
           }
 
           if ((_colorSelectSet & ColorSelect.Primary) != 0)
           {
              _comboBox.Items.Add(Ui.GetTranslatedText("ColorWheel.Select.Primary"));
              _selectPrimaryIndex = _comboBox.Items.Count - 1;
           }
 
           if ((_colorSelectSet & ColorSelect.Secondary) != 0)
           {
              _comboBox.Items.Add(Ui.GetTranslatedText("ColorWheel.Select.Secondary")); 
              _selectSecondaryIndex = _comboBox.Items.Count - 1;
           }

           // do not show combobox if only one item
           _comboBox.Visible = (_comboBox.Items.Count > 1);
        }

        private ColorSelect _colorSelectSet;
        public ColorSelect ColorSelectSet
        {
            get { return _colorSelectSet; }
            set
            {
                // Rejects a set with no known flag or with any bit outside All, for example a zero
                // value or an undefined high bit.
                if ((value & OptionControls.ColorSelect.All) == 0 ||
                    (value & ~OptionControls.ColorSelect.All) != 0 )
                {
                    throw new ArgumentException(Id + ": Bad ColorSelect value! " + value);
                }
                
                // Items.Clear inside SetupComboBox leaves the selection at -1, which matches no
                // stored index, so ColorSelect has to be set again after changing the set before
                // its getter can be read without throwing.
                if (value != _colorSelectSet)
                {
                    _colorSelectSet = value;
                    SetupComboBox();
                    PerformLayout();
                }
            }
        }

        /// <summary>
        /// Applied to Value only when the Primary item becomes selected in
        /// ComboBoxSelectedIndexChanged.
        /// </summary>
        private int _primaryValue;          // used when ColorSelect is Primary
        private int _selectAnyIndex;
        private int _selectPrimaryIndex;
        private int _selectSecondaryIndex;
        /// <summary>
        /// -1 is 0xffffffff, so until Secondary is set, choosing Secondary gives opaque white.
        /// </summary>
        private int _secondaryValue = -1;   // used when ColorSelect is Secondary

        public ColorSelect ColorSelect 
        {
            // Maps the combo box's selected index back to a flag; an index that matches none of
            // the three, such as -1 right after the list is rebuilt, throws.
            get 
            {
                if (_comboBox.SelectedIndex == _selectAnyIndex)
                {
                    return ColorSelect.Any;
                }
                
                if (_comboBox.SelectedIndex == _selectPrimaryIndex)
                {
                    return ColorSelect.Primary;
                }

                if (_comboBox.SelectedIndex == _selectSecondaryIndex)
                {
                    return ColorSelect.Secondary;
                }
                
                throw new Exception(Id + ": ColorSelect: Bad ComboBox index");
            }
            set 
            {
                // A combined value such as Any | Primary passes this test when both flags are in
                // the set, but then falls to the default case of the switch and throws.
                if ((ColorSelectSet & value) == 0)
                {
                    throw new Exception(Id + ": ColorSelect value is not in ColorSelectSet!");
                }

                switch (value)
                {
                    case ColorSelect.Any:
                    {
                        // Assigning SelectedIndex fires ComboBoxSelectedIndexChanged when the
                        // index changes, which loads the remembered color for that choice and
                        // enables or disables the editors.
                        _comboBox.SelectedIndex = _selectAnyIndex;
                        return;
                    }

                    case ColorSelect.Primary:
                    {
                        _comboBox.SelectedIndex = _selectPrimaryIndex;
                        return;
                    }

                    case ColorSelect.Secondary:
                    {
                        _comboBox.SelectedIndex = _selectSecondaryIndex;
                        return;
                    }
                    
                    default:
                    {
                        throw new Exception(Id + ": Bad ColorSelect value " + value);
                    }
                }
            }
        }

        public int Primary
        {
            get { return _primaryValue; }
            set 
            {
                 // Stores the value only; the displayed color changes only when the selection
                 // later moves to Primary.
                 if ((ColorSelectSet & ColorSelect.Primary) == 0)
                 {
                   throw new ArgumentException(Id + ": ColorSelect does not allow primary!");
                 }

                _primaryValue = value; 
            }
        }

        public int Secondary
        {
           get { return _secondaryValue; }
           set 
           {
              // Same rule as Primary: allowed only when Secondary is in the set, and shown only on
              // a later change of selection to Secondary.
              if ((ColorSelectSet & ColorSelect.Secondary) == 0)
              {
                 throw new ArgumentException(Id + ": ColorSelect does not allow secondary!");
              }

              _secondaryValue = value; 
           }
        }

        /// <summary>
        /// Defaults to black with the RGB-only range, so alpha is not editable.
        /// </summary>
        public OptionInt32ColorWheel(Enum optId, OptionContext optContext)
            : this(optId, optContext, RequiredMin)
        {
        }

        public OptionInt32ColorWheel(Enum optId, OptionContext optContext, Int32 defaultValue)
           : this(optId, optContext, defaultValue, RequiredMin, RequiredMaxRGB)
        {
        }

        public OptionInt32ColorWheel(Enum optId, OptionContext optContext, Int32 defaultValue, Int32 minValue, Int32 maxValue, bool readOnly)
            : this(optId, optContext, defaultValue, minValue, maxValue)
        {
            ReadOnly = readOnly;
        }

        private int lShrink;

        static private Int32 CstDefaultValue(ColorSelectType cst, Color defaultColor)
        {
            // The select type does not affect the default; it is the given color's ARGB integer,
            // for example Color.Black gives 0xff000000.
            return defaultColor.ToArgb();
        }

        static private Int32 CstMinValue(ColorSelectType cst)
        {
            return 0;
        }

        /// <summary>
        /// Only AlphaHsvRgb maps to the ARGB range that enables alpha editing; HsvRgb and any other
        /// type map to the RGB range.
        /// </summary>
        static private Int32 CstMaxValue(ColorSelectType cst)
        {
            switch (cst)
            {
               case ColorSelectType.HsvRgb:
                  return RequiredMaxRGB;

               case ColorSelectType.AlphaHsvRgb:
                  return RequiredMaxARGB;
               default:
                  return RequiredMaxRGB;
            }
        }

        public OptionInt32ColorWheel(Enum optId, OptionContext optContext, ColorSelectType cst)
            : this(optId, optContext, CstDefaultValue(cst, Color.Black), CstMinValue(cst), CstMaxValue(cst))
        {
        }

        public OptionInt32ColorWheel(Enum optId, OptionContext optContext, ColorSelectType cst, Color defaultColor)
            : this(optId, optContext, CstDefaultValue(cst, defaultColor), CstMinValue(cst), CstMaxValue(cst))
        {
        }

        /// <summary>
        /// Color remembered for the Any choice; written by SetValues while Any is selected and by
        /// ValuesToOption.
        /// </summary>
        private int _anyValue;   // used when ColorSelect is Select Any
        /// <summary>
        /// Current ARGB value; starts at 0 and, without alpha, always carries a 0xff top byte after
        /// the first SetValues.
        /// </summary>
        private int _value;
        public OptionInt32ColorWheel(
            Enum optId,
            OptionContext optContext,
            Int32 defaultValue,
            Int32 minValue,
            Int32 maxValue)
            : base(optId, optContext)
        {
            // Only two ranges are accepted: [0, 0xffffff] or [0, -1]; for example a maxValue of
            // 255 throws. The default value itself is not range-checked.
            if (minValue != RequiredMin ||
                (maxValue != RequiredMaxRGB &&
                 maxValue != RequiredMaxARGB))
            {
                throw new ArgumentException(Id + ": The only ranges allowed for this control are [" + RequiredMin + ", " + RequiredMaxRGB + "]  and [" + RequiredMin + ", " + RequiredMaxARGB + "]");
            }
            
            _useAlpha = maxValue == RequiredMaxARGB;
            _defaultValue = defaultValue;
            _minValue = minValue;
            _maxValue = maxValue;

            // Layout is suspended while the child controls are created and is resumed with false
            // at the end, so no layout pass is forced from the constructor.
            SuspendLayout();

            if (lShrink == 0)
              _prefix.FlatStyle = FlatStyle.System;

            _comboBox = new ComboBox();
            _comboBox.Name = "colorComboBox";
            _comboBox.FlatStyle = FlatStyle.System;
            _comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            SetupComboBox();

            _colorRectangle = new ControlColorRectangle();
            _colorRectangle.Name = "colorRectangle";
            _colorRectangle.TabStop = false;
            _colorRectangle.TabIndex = 0;
            
            _hsvColorWheel = new ControlColorWheel();
            _hsvColorWheel.Name = "hsvColorWheel";
            _hsvColorWheel.ColorChanged += new EventHandler(HsvColorWheelColorChanged);
            _hsvColorWheel.TabStop = false;
            _hsvColorWheel.TabIndex = 1;
            
            _saturationSlider = new ControlColorGradient();
            _saturationSlider.Name = "saturationSlider";
            _saturationSlider.Orientation = Orientation.Vertical;
            _saturationSlider.ValueChanged += new Ui.IndexEventHandler(SaturationSliderValueChanged);
            _saturationSlider.TabStop = false;
            _saturationSlider.TabIndex = 2;
            // Removes the & mnemonic markers from the translated text, which a tooltip would
            // otherwise show as plain characters.
            ToolTip.SetToolTip(_saturationSlider, Ui.GetTranslatedText("Saturation").Replace("&",""));

            _valueSlider = new ControlColorGradient();
            _valueSlider.Name = "valueSlider";
            _valueSlider.Orientation = Orientation.Vertical;
            _valueSlider.ValueChanged += new Ui.IndexEventHandler(ValueSliderValueChanged);
            _valueSlider.TabStop = false;
            _valueSlider.TabIndex = 3;
            ToolTip.SetToolTip(_valueSlider, Ui.GetTranslatedText("Value").Replace("&", ""));
            
            _alphaSlider = new ControlColorGradient();
            _alphaSlider.Name = "alphaSlider";
            _alphaSlider.Orientation = Orientation.Vertical;
            _alphaSlider.ValueChanged += new Ui.IndexEventHandler(AlphaSliderValueChanged);
            _alphaSlider.TabStop = false;
            _alphaSlider.TabIndex = 3;
            ToolTip.SetToolTip(_alphaSlider, Ui.GetTranslatedText("Alpha").Replace("&", ""));

            _redLabel = new ControlLabel();
            _redLabel.Name = "redLabel";
            _redLabel.AutoSize = true;
            _redLabel.Text = Ui.GetTranslatedText("ColorWheel.Label.Red", null);
            
            _redNud = new ControlNumericUpDown();
            _redNud.Name = "redNud";
            _redNud.Minimum = 0;
            _redNud.Maximum = 255;
            _redNud.TextAlign = HorizontalAlignment.Right;
            _redNud.ValueChanged += new EventHandler(RedNudValueChanged);
            _redNud.TabIndex = 4;
            
            _greenLabel = new ControlLabel();
            _greenLabel.Name = "greenLabel";
            _greenLabel.AutoSize = true;
            _greenLabel.Text = Ui.GetTranslatedText("ColorWheel.Label.Green", null);
            
            _greenNud = new ControlNumericUpDown();
            _greenNud.Name = "greenNud";
            _greenNud.Minimum = 0;
            _greenNud.Maximum = 255;
            _greenNud.TextAlign = HorizontalAlignment.Right;
            _greenNud.ValueChanged += new EventHandler(GreenNudValueChanged);
            _greenNud.TabIndex = 5;

            _blueLabel = new ControlLabel();
            _blueLabel.Name = "blueLabel";
            _blueLabel.AutoSize = true;
            _blueLabel.Text = Ui.GetTranslatedText("ColorWheel.Label.Blue", null);

            _blueNud = new ControlNumericUpDown();
            _blueNud.Name = "blueNud";
            _blueNud.Minimum = 0;
            _blueNud.Maximum = 255;
            _blueNud.TextAlign = HorizontalAlignment.Right;
            _blueNud.ValueChanged += new EventHandler(BlueNudValueChanged);
            _blueNud.TabIndex = 6;

            _alphaLabel = new ControlLabel();
            _alphaLabel.Name = "alphaLabel";
            _alphaLabel.AutoSize = true;
            _alphaLabel.Text = Ui.GetTranslatedText("ColorWheel.Label.Alpha", null);

            _alphaNud = new ControlNumericUpDown();
            _alphaNud.Name = "alphaNud";
            _alphaNud.Minimum = 0;
            _alphaNud.Maximum = 255;
            _alphaNud.TextAlign = HorizontalAlignment.Right;
            _alphaNud.ValueChanged += new EventHandler(AlphaNudValueChanged);
            _alphaNud.TabIndex = 7;

            _resetButton = new Button();
            _resetButton.AutoSize = true;
            _resetButton.Name = "resetButton";
            _resetButton.FlatStyle = FlatStyle.Standard;
            _resetButton.Click += new EventHandler(ResetButtonClick);
            _resetButton.Image = Ui.resetButtonImage;
            _resetButton.Width = 1;
            _resetButton.Visible = true;
            ToolTip.SetToolTip(_resetButton, Ui.GetTranslatedText("Command.Reset").Replace("&",""));
            _resetButton.TabIndex = 8;

            Controls.AddRange(new Control[]
                                  {
                                      _displayNameControl,
                                      _prefix,
                                      _comboBox,
                                      _hsvColorWheel,
                                      _saturationSlider,
                                      _valueSlider,
                                      _alphaSlider,
                                      _colorRectangle,
                                      _redLabel,
                                      _redNud,
                                      _greenLabel,
                                      _greenNud,
                                      _blueLabel,
                                      _blueNud,
                                      _alphaLabel,
                                      _alphaNud,
                                      _resetButton,
                                      _descriptionControl
                                  });
            // The handler is attached before the selection is set, so the selection set below runs
            // it: it loads _anyValue (still 0) and enables the editors for Any.
            _comboBox.SelectedIndexChanged += new EventHandler(ComboBoxSelectedIndexChanged);
            // The field starts at the enum's zero value and Any cannot be zero (the setter would
            // reject it), so this always rebuilds the list, leaving one hidden Any item.
            ColorSelectSet = OptionControls.ColorSelect.Any;
            ColorSelect = OptionControls.ColorSelect.Any;
            // SetValues returns false when the default equals the initial _value of 0, for example
            // a default of 0 with alpha on; OnValueChanged is then called directly so the child
            // controls still show the default.
            if (!SetValues(_defaultValue))
            {
                OnValueChanged();
            }

            ResumeLayout(false);
        }
        
        protected override void OnLayout(LayoutEventArgs e)
        {
            // Up-downs go in a right-aligned column of four rows, with the combo box and preview
            // at the left, and the wheel and sliders centred in the space between.
            int top = BeginLayout();
			var indent = Ui.indent;

            Size sz = ClientSize;
            var width = sz.Width;

            var hasPrefix = !string.IsNullOrEmpty(_prefix.Text);
            // The prefix label takes its preferred size but never less than Ui.basePrefixWidth;
            // when it has no text it takes no space and the combo box starts at top.
            Size s = hasPrefix ? _prefix.GetPreferredSize(new Size(width - indent, 1)) : new Size(0, 0);
            if (hasPrefix && s.Width < Ui.basePrefixWidth)
                s.Width = Ui.basePrefixWidth;

            _prefix.Bounds = new Rectangle(new Point(indent, top), s);
            var cboTop = hasPrefix ? _prefix.Bottom + Ui.vMargin : top;

            _comboBox.Location = new Point(indent + lShrink, cboTop);  
            _comboBox.Width = Ui.basePrefixWidth - lShrink;
            _comboBox.PerformLayout();

            // The color rectangle is centred vertically between this point and the bottom row;
            // when the combo box is hidden that span starts at top.
            var pnl1Top = _comboBox.Visible ? _comboBox.Bottom + Ui.hMargin : top;

            // This visibility only decides whether the button gets its automatic size, which feeds
            // nudWidth; its final visibility is set from _useAlpha further down.
            _resetButton.Visible = OptionShowResetButton();
            if (_resetButton.Visible)
            {
                // because _resetButton.AutoSize is true  
                _resetButton.PerformLayout();
            }
            else
            {
                _resetButton.Size = new Size(0,0);
            }

            var newWidth = Ui.ScaleWidth(50);
            // The up-downs and the reset button share one column width, at least 50 scaled pixels
            // and wide enough for the button.
            var nudWidth = Math.Max(newWidth, _resetButton.Width);

            _redLabel.PerformLayout();
            _greenLabel.PerformLayout();
            _blueLabel.PerformLayout();
            _alphaLabel.PerformLayout();

            // All labels are right-aligned against the up-downs using the widest label, so the
            // four up-downs line up at the right edge of the client area.
            int labelWidth = Math.Max(_redLabel.Width, Math.Max(_greenLabel.Width, Math.Max(_blueLabel.Width, _alphaLabel.Width)));

            _redNud.PerformLayout();
            _redNud.Width = nudWidth;
            _redNud.Location = new Point(ClientSize.Width - _redNud.Width, top);

            // Centres the label on its up-down: the top is offset by half of the height difference
            // between the two.
            _redLabel.Location = new Point(_redNud.Left - Ui.hMargin - labelWidth, _redNud.Top + (_redNud.Height - _redLabel.Height) / 2);

            _greenNud.PerformLayout();
            _greenNud.Width = nudWidth;
            // Each row starts below the taller of the previous up-down and its label, plus the
            // vertical margin.
            _greenNud.Location = new Point(ClientSize.Width - _greenNud.Width, Math.Max(_redNud.Bottom, _redLabel.Bottom) + Ui.vMargin);

            _greenLabel.Location = new Point(_greenNud.Left - Ui.hMargin - labelWidth, _greenNud.Top + (_greenNud.Height - _greenLabel.Height) / 2);

            _blueNud.PerformLayout();
            _blueNud.Width = nudWidth;
            _blueNud.Location = new Point(ClientSize.Width - _blueNud.Width, Math.Max(_greenNud.Bottom, _greenLabel.Bottom) + Ui.vMargin);

            _blueLabel.Location = new Point(_blueNud.Left - Ui.hMargin - labelWidth, _blueNud.Top + (_blueNud.Height - _blueLabel.Height) / 2);

            // In RGB-only mode the alpha row is hidden but still positioned, so the label column
            // used for leftLabelLeft stays the same.
            _alphaNud.Visible = _useAlpha;
            _alphaNud.PerformLayout();
            _alphaNud.Width = nudWidth;
            _alphaNud.Location = new Point(ClientSize.Width - _alphaNud.Width, Math.Max(_blueNud.Bottom, _blueLabel.Bottom) + Ui.vMargin);

            _alphaLabel.Visible = _useAlpha;
            _alphaLabel.Location = new Point(_alphaNud.Left - Ui.hMargin - labelWidth, _alphaNud.Top + (_alphaNud.Height - _alphaLabel.Height) / 2);

            // In RGB-only mode the reset button takes the fourth row that the alpha up-down uses
            // otherwise.
            _resetButton.Visible = !_useAlpha;
            _resetButton.Location = new Point(ClientSize.Width - _resetButton.Width, Math.Max(_blueNud.Bottom, _blueLabel.Bottom) + Ui.vMargin);
            _resetButton.Width = Math.Max(_resetButton.Width, nudWidth);

            // The middle area runs from just right of the combo box to just left of the label
            // column; the wheel and sliders must fit inside it.
            int leftLabelLeft = Math.Min(_redLabel.Left, Math.Min(_greenLabel.Left, Math.Min(_blueLabel.Left, _alphaLabel.Left))) - Ui.hMargin;
            int rightLabelLeft = _comboBox.Right + Ui.hMargin;
            var midAreaWidth = leftLabelLeft - rightLabelLeft;

            var slidersTop = _redNud.Top;
            var bottom = _useAlpha ? _alphaNud.Bottom : _resetButton.Bottom;
            // The sliders and the wheel span the full height of the right-hand column, from the
            // red row down to the fourth row.
            var seqHeight = bottom - slidersTop;

            // Scaled size used for the preview rectangle and, in the property-based look, for the
            // width reserved for it beside the wheel.
            var sliderSize = new Size(28, 28);
            sliderSize = Ui.ScaleSize(sliderSize);

            _alphaSlider.Visible = _useAlpha;            
            {
               _alphaSlider.Top = top;
               _alphaSlider.Size = new Size(Ui.ScaleWidth(20), seqHeight);
            }
            // The wheel starts as a square as tall as the column and shrinks only if the row is
            // too wide.
            var hsvSize = seqHeight;
            _saturationSlider.Top = top;
            _saturationSlider.Size = new Size(Ui.ScaleWidth(20), seqHeight);
            _valueSlider.Top = top;
            _valueSlider.Size = new Size(Ui.ScaleWidth(20), seqHeight);

            // Total width of the row: preview (property-based look only), alpha slider (alpha mode
            // only), the wheel, then the saturation and value sliders, with margins between them.
            var totDesiredWidth = (Ui.propertyBasedLook ? sliderSize.Width + Ui.hMargin : 0) +
                    (_useAlpha ? _alphaSlider.Width + Ui.hMargin : 0) +
                     hsvSize + Ui.hMargin +
                     _saturationSlider.Width + Ui.hMargin +
                     _valueSlider.Width;
            // Too wide a row shrinks only the wheel; for example, a desired width of 230 in a
            // middle area of 200 cuts the wheel by 30 and the row then fills the area exactly.
            if (totDesiredWidth > midAreaWidth)
            {
               hsvSize -= (totDesiredWidth - midAreaWidth);
               totDesiredWidth = midAreaWidth;
            }
            // Centres the row in the middle area; for example, 200 of space and a 160 row start 20
            // pixels right of rightLabelLeft.
            var alphaSliderLeft = rightLabelLeft + (midAreaWidth - totDesiredWidth) / 2;

            // In the property-based look the preview leads the row and the sliders start after it;
            // otherwise it is centred under the combo box, in the span between pnl1Top and bottom.
            if (Ui.propertyBasedLook)
            {
                _colorRectangle.Left = alphaSliderLeft;
            
                alphaSliderLeft = _colorRectangle.Right + Ui.hMargin;
            }
            else
            {
                _colorRectangle.Bounds = new Rectangle(_comboBox.Left + (_comboBox.Width - sliderSize.Width) / 2,
                    _colorRectangle.Top = pnl1Top + (bottom - pnl1Top - sliderSize.Height) / 2,
                    sliderSize.Width, sliderSize.Height);
            }
            
            _alphaSlider.Left = alphaSliderLeft;
            
            if (_useAlpha)
            {
                alphaSliderLeft = _alphaSlider.Right + Ui.hMargin;
            }
            _hsvColorWheel.Left = alphaSliderLeft;
            // Centres the wheel vertically in the slider span, which matters only after it has
            // been shrunk to fit.
            _hsvColorWheel.Top = slidersTop + (bottom - slidersTop - hsvSize) / 2;
            _hsvColorWheel.Size = new Size(hsvSize, hsvSize);

            _saturationSlider.Left = _hsvColorWheel.Right + Ui.hMargin;
            _valueSlider.Left = _saturationSlider.Right + Ui.hMargin;

            EndLayout(bottom);

            base.OnLayout(e);
        }

		private void ResetButtonClick(Object sender, EventArgs e)
        {
            // Restores the default color; when Any is selected the default also becomes the
            // remembered any color, through SetValues.
            Value = Color.FromArgb(_defaultValue);
        }

        protected override void OnReset()
        {
          Value = Color.FromArgb(_defaultValue);
        }

        private void ComboBoxSelectedIndexChanged(Object sender, EventArgs e)
        {
            // Loads the color remembered for the new choice; an index that matches none of the
            // three, such as -1, leaves Value unchanged.
            if (_comboBox.SelectedIndex == _selectAnyIndex)
            {
                Value = Color.FromArgb(_anyValue);
            }
            else if (_comboBox.SelectedIndex == _selectPrimaryIndex)
            {
                Value = Color.FromArgb(Primary);
            }
            else if (_comboBox.SelectedIndex == _selectSecondaryIndex)
            {
                Value = Color.FromArgb(Secondary);
            }

          // The editors work only for Any; Primary and Secondary show fixed colors, so the wheel,
          // sliders and up-downs are disabled, while the preview stays enabled to show the color.
          var flag = _comboBox.SelectedIndex == _selectAnyIndex;
            _hsvColorWheel.Enabled = flag;
            _saturationSlider.Enabled = flag;
            _valueSlider.Enabled = flag;
            _alphaSlider.Enabled = flag;
            _colorRectangle.Enabled = true;
            _redLabel.Enabled = flag;
            _redNud.Enabled = flag;
            _greenLabel.Enabled = flag;
            _greenNud.Enabled = flag;
            _blueLabel.Enabled = flag;
            _blueNud.Enabled = flag;
            _alphaLabel.Enabled = flag;
            _alphaNud.Enabled = flag;
        }

		/// <summary>
		/// Nesting count for the editor handlers: while it is non-zero, change events raised by
		/// programmatic writes to the up-downs, sliders and wheel return at once, so one edit does
		/// not bounce between controls.
		/// </summary>
		private int _changingStack;

        private void HsvColorWheelColorChanged(Object sender, EventArgs e)
        {
            if (_changingStack != 0)
            {
                return;
            }
            
            ++_changingStack;
            
            // The wheel's current HSV is taken as the user's new color and pushed to every other
            // control.
            var hsv = _hsvColorWheel.HsvColor;
            SetPropertyValueFromHsv(hsv);

            --_changingStack;
        }

        private void SaturationSliderValueChanged(Object sender, Ui.IndexEventArgs ce)
        {
            if (_changingStack != 0)
            {
                return;
            }

            ++_changingStack;
            
            var hsv = _hsvColorWheel.HsvColor;
            // Slider range 0 to 255 maps to HSV saturation 0 to 100 with integer truncation: 128
            // becomes 12800 / 255 = 50.
            hsv.Saturation = (_saturationSlider.Value * 100) / 255;
            SetPropertyValueFromHsv(hsv);
            
            --_changingStack;
        }

        private void ValueSliderValueChanged(Object sender, Ui.IndexEventArgs ce)
        {
            if (_changingStack != 0)
            {
                return;
            }
            
            ++_changingStack;
            
            var hsv = _hsvColorWheel.HsvColor;
            hsv.Value = (_valueSlider.Value * 100) / 255;
            SetPropertyValueFromHsv(hsv);
            
            --_changingStack;
        }

        private void AlphaSliderValueChanged(Object sender, Ui.IndexEventArgs ce)
        {
            if (_changingStack != 0)
            {
                return;
            }

            ++_changingStack;
            
            // The alpha comes from the slider, and red, green and blue are taken unchanged from
            // the up-downs.
            SetPropertyValueFromArgb(_alphaSlider.Value, (Int32) _redNud.Value, (Int32) _greenNud.Value, (Int32) _blueNud.Value);
            
            --_changingStack;
        }

        private void RedNudValueChanged(Object sender, EventArgs e)
        {
            if (_changingStack != 0)
            {
                return;
            }
            
            ++_changingStack;

            // The up-down values are decimals; each is capped at 255 and cast to int before the
            // color is rebuilt.
            SetPropertyValueFromArgb((Int32) Math.Min(255, _alphaNud.Value),
                                     (Int32) Math.Min(255, _redNud.Value),
                                     (Int32) Math.Min(255, _greenNud.Value),
                                     (Int32) Math.Min(255, _blueNud.Value));
            
            --_changingStack;
        }

        private void GreenNudValueChanged(Object sender, EventArgs e)
        {
            // Same guard as the other handlers, written as a positive test around the work.
            if (_changingStack == 0)
            {
                ++_changingStack;

                SetPropertyValueFromArgb((Int32) Math.Min(255, _alphaNud.Value),
                                         (Int32) Math.Min(255, _redNud.Value),
                                         (Int32) Math.Min(255, _greenNud.Value),
                                         (Int32) Math.Min(255, _blueNud.Value));

                --_changingStack;
            }
        }

        private void BlueNudValueChanged(Object sender, EventArgs e)
        {
            if (_changingStack != 0)
            {
                return;
            }
            
            ++_changingStack;
            
            SetPropertyValueFromArgb((Int32) Math.Min(255, _alphaNud.Value), 
                                     (Int32) Math.Min(255, _redNud.Value), 
                                     (Int32) Math.Min(255, _greenNud.Value), 
                                     (Int32) Math.Min(255, _blueNud.Value));
            
            --_changingStack;
        }

        private void AlphaNudValueChanged(Object sender, EventArgs e)
        {
            if (_changingStack != 0)
            {
                return;
            }
            
            ++_changingStack;
            
            SetPropertyValueFromArgb((Int32) Math.Min(255, _alphaNud.Value), 
                                     (Int32) Math.Min(255, _redNud.Value), 
                                     (Int32) Math.Min(255, _greenNud.Value), 
                                     (Int32) Math.Min(255, _blueNud.Value));
            
            --_changingStack;
        }

        /// <summary>
        /// Central sync point: writes the four components into the up-downs, stores the packed
        /// color unless it is already being pushed out by OnValueChanged, then recomputes HSV from
        /// RGB for the wheel and sets each slider's position and end colors.
        /// </summary>
        private void SetPropertyValueFromArgb(int alpha, int red, int green, int blue)
        {
            // Each up-down is written only when it differs from the new component.
            if (_redNud.Value != red)
            {
                _redNud.Value = red;
            }
            
            if (_greenNud.Value != green)
            {
                _greenNud.Value = green;
            }
            
            if (_blueNud.Value != blue)
            {
                _blueNud.Value = blue;
            }
            
            if (_alphaNud.Value != alpha)
            {
                _alphaNud.Value = alpha;
            }

            // When called from OnValueChanged, Value already holds this color, so writing it back
            // is skipped to avoid re-entering SetValues.
            if (_inOnPropertyValueChanged == 0)
            {
                // Packs the four bytes: alpha 0x80, red 0x10, green 0x20, blue 0x30 give
                // 0x80102030, which is negative as an int once alpha is 0x80 or more.
                int newArgb = (alpha << 24) | (red << 16) | (green << 8) | blue;

                if (Value != Color.FromArgb(newArgb))
                {
                    Value = Color.FromArgb(newArgb);
                }
            }

            // HSV is derived from RGB only; alpha is handled separately on its own slider.
            var rgb = new RgbColor(red, green, blue);
            HsvColor hsv = rgb.ToHsv();
            _hsvColorWheel.HsvColor = hsv;
            // HSV 0 to 100 back to the slider's 0 to 255 with truncation: saturation 50 gives 50 *
            // 255 / 100 = 127.
            _saturationSlider.Value = (hsv.Saturation * 255) / 100;
            HsvColor saturationHsv = hsv;
            saturationHsv.Saturation = 0;
            HsvColor saturationHsv2 = hsv;
            saturationHsv2.Saturation = 100;
            // The saturation slider's gradient runs from saturation 0 to 100 at the current hue
            // and value, so its ends preview the colors it would produce.
            _saturationSlider.MinColor =saturationHsv.ToColor();
            
            _saturationSlider.MaxColor = saturationHsv2.ToColor();
            _valueSlider.Value = (hsv.Value * 255) / 100;
            HsvColor valueHsv = hsv;
            valueHsv.Value = 0;
            HsvColor hsvColor2 = hsv;
            hsvColor2.Value = 100;
            _valueSlider.MinColor = valueHsv.ToColor();
            _valueSlider.MaxColor = hsvColor2.ToColor();
            _alphaSlider.Value = alpha;
            // The alpha gradient runs from fully transparent to fully opaque in the current RGB
            // color.
            _alphaSlider.MinColor = Color.FromArgb(0, red, green, blue);
            _alphaSlider.MaxColor = Color.FromArgb(0xff, red, green, blue);
        }

        /// <summary>
        /// Converts the HSV to RGB, keeps the current alpha from its up-down, and syncs everything
        /// through SetPropertyValueFromArgb; the wheel and sliders are then redrawn from the given
        /// HSV rather than from the one recomputed from RGB.
        /// </summary>
        private void SetPropertyValueFromHsv(HsvColor hsv)
        {
            try
            {
               RgbColor rgbColor = hsv.ToRgb();
               SetPropertyValueFromArgb((Int32)_alphaNud.Value, rgbColor.Red, rgbColor.Green, rgbColor.Blue);

               // SetPropertyValueFromArgb has just set the wheel from the RGB-to-HSV round trip,
               // and integer rounding can move it; this puts back the HSV the caller supplied so
               // the wheel does not jump.
               if (_hsvColorWheel.HsvColor != hsv)
               {
                  _hsvColorWheel.HsvColor = hsv;
               }

               _saturationSlider.Value = (hsv.Saturation * 255) / 100;

               HsvColor saturationHsv = hsv;
               saturationHsv.Saturation = 0;

               HsvColor saturationHsv2 = hsv;
               saturationHsv2.Saturation = 100;

               _saturationSlider.MinColor = saturationHsv.ToColor();
               _saturationSlider.MaxColor = saturationHsv2.ToColor();
               _valueSlider.Value = (hsv.Value * 255) / 100;

               HsvColor valueHsv = hsv;
               valueHsv.Value = 0;

               HsvColor valueHsv2 = hsv;
               valueHsv2.Value = 100;

               _valueSlider.MinColor = valueHsv.ToColor();
               _valueSlider.MaxColor = valueHsv2.ToColor();
               _alphaSlider.Value = (Int32)_alphaNud.Value;
               _alphaSlider.MinColor = Color.FromArgb(0, rgbColor.Red, rgbColor.Green, rgbColor.Blue);
               _alphaSlider.MaxColor = Color.FromArgb(0xff, rgbColor.Red, rgbColor.Green, rgbColor.Blue);
            }
            finally
            {
              // The control repaints whether the conversion and sync succeeded or threw.
              Refresh();
            }
        }

		private Int32 _minValue;
        private Int32 _maxValue;
        private Int32 _defaultValue;

        private int _inOnPropertyValueChanged;

        protected override void OnValueChanged()
        {
            // While this count is non-zero, SetPropertyValueFromArgb does not write Value back, so
            // pushing the new color out to the child controls cannot call SetValues again.
            ++_inOnPropertyValueChanged;
            
            try
            {
                int argb = Value.ToArgb();

                // The masks drop the sign bits that the arithmetic shift carries in for negative
                // values; 0xff102030 gives alpha 255, red 16, green 32, blue 48.
                int alpha = ((argb >> 24) & 0xff);
                int red = ((argb >> 16) & 0xff);
                int green = ((argb >> 8) & 0xff);
                int blue = ((argb >> 0) & 0xff);

                SetPropertyValueFromArgb(alpha, red, green, blue);
            
                _colorRectangle.RectangleColor = Color.FromArgb(alpha, red, green, blue);
            }
            finally
            {
                --_inOnPropertyValueChanged;
            }

            // Runs after the counter is restored, so base handling sees a consistent state and any
            // code it triggers may set Value normally.
            base.OnValueChanged();
        }

        public override void OptionDefaultToValues(OptionDictionary values)
        {
            // Default stored entries: the default ARGB integer and the Any choice, under the
            // option's Id with .Color and .ColorSelect suffixes.
            values[Id + ".Color"] = _defaultValue;
            values[Id + ".ColorSelect"] = ColorSelect.Any;
        }

        public override void OptionToValues(OptionDictionary values)
        {
            // Saves the current ARGB integer and the current choice; reading ColorSelect throws if
            // the combo box selection matches no choice.
            values[Id + ".Color"] = Value.ToArgb();
            values[Id + ".ColorSelect"] = ColorSelect;
        }

        public override void ValuesToOption(OptionDictionary values)
        {
            // The color is restored before the selection. Setting the selection fires the combo
            // box handler, which replaces Value with the stored primary, secondary or any color;
            // a color saved with Any is stored as the any color first, so it is the one kept.
            Value = Color.FromArgb((int) values[Id + ".Color"]);
            if ((ColorSelect)values[Id + ".ColorSelect"] == ColorSelect.Any)
            {
                _anyValue = _value;
            }
            ColorSelect = (ColorSelect)values[Id + ".ColorSelect"];
        }

        /// <summary>
        /// Reads a saved color directly from the dictionary using the same .Color suffix, keyed by
        /// optId.ToString().
        /// </summary>
        public static int GetItemValue(Enum optId, OptionDictionary values)
        {
            return (int) values[optId.ToString() + ".Color"];
        }

        /// <summary>
        /// Reads the saved choice under the .ColorSelect suffix and returns it cast to int.
        /// </summary>
        public static int GetItemColorSelect(Enum optId, OptionDictionary values)
        {
            return (int)values[optId.ToString() + ".ColorSelect"];
        }
    }
}
