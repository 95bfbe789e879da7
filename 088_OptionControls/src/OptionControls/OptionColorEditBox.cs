/*
 * Edits a color option through a swatch that opens a palette menu, four 0 to 255 boxes for alpha,
 * red, green and blue, and a reset button. The single state is _value: the palette, the color
 * dialog, a numeric box, reset and loaded values all assign Value, and the setter, when the ARGB
 * differs, calls OnValueChanged to repaint the swatch and sync the boxes. A box write fires its
 * handler, which rebuilds the same color and stops at the setter's equality check. The option is
 * persisted as a 32-bit ARGB integer under Id.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ControlExtensions;

namespace OptionControls
{
    /// <summary>
    /// タグと色矩形とコントロールボタンを組み合わせた色を編集するコントロール
    /// </summary>
    public sealed class OptionColorEditBox
        : OptionControl
    {
        private readonly ControlColorRectangle _colorRectangle;

        private readonly ControlNumericUpDown _alphaNum;
        private readonly ControlNumericUpDown _redNum;
        private readonly ControlNumericUpDown _greenNum;
        private readonly ControlNumericUpDown _blueNum;

        private readonly Label _alphaLabel;
        private readonly Label _redLabel;
        private readonly Label _greenLabel;
        private readonly Label _blueLabel;

        private readonly Button _resetButton;

        private Color _value;
        private Color _defaultValue;

        /// <summary>
        /// Decides only whether the alpha column is shown; layout checks it for AlphaHsvRgb.
        /// </summary>
        private ColorSelectType _cst;

        public Color Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Comparing ToArgb ignores color names, so a named color and its plain ARGB twin
                // count as equal and raise nothing.
                if (_value.ToArgb() == value.ToArgb())
                    return;

                //今表示している色を格納
                _value = Color.FromArgb(value.ToArgb());
                // _value above is rebuilt from its ARGB so no color name is kept; only then are
                // the swatch and boxes refreshed.
                OnValueChanged();
            }
        }


        //コンストラクタ
        public OptionColorEditBox(Enum optId, OptionContext optContext, ColorSelectType cst, Color defaultValue)
            : base(optId, optContext)
        {
            _cst = cst;

            SuspendLayout();

            _colorRectangle = new ControlColorRectangle()
            {
                Name = "colorRectangle",
                TabStop = false,
            };
            _colorRectangle.MouseDown += _colorRectangle_MouseDown;

            // Bounds 0 to 255 match one color channel, so OnValueChanged can assign any channel
            // directly.
            _alphaNum = new ControlNumericUpDown()
            {
                DecimalPlaces = 0,
                Name = "alphaNum",
                TextAlign = HorizontalAlignment.Center,
                Minimum = 0,
                Maximum = 255,
                HideUpDown = true,
            };
            _redNum = new ControlNumericUpDown()
            {
                DecimalPlaces = 0,
                Name = "redNum",
                TextAlign = HorizontalAlignment.Center,
                Minimum = 0,
                Maximum = 255,
                HideUpDown = true,
            };
            _greenNum = new ControlNumericUpDown()
            {
                DecimalPlaces = 0,
                Name = "greenNum",
                TextAlign = HorizontalAlignment.Center,
                Minimum = 0,
                Maximum = 255,
                HideUpDown = true,
            };
            _blueNum = new ControlNumericUpDown()
            {
                DecimalPlaces = 0,
                Name = "blueNum",
                TextAlign = HorizontalAlignment.Center,
                Minimum = 0,
                Maximum = 255,
                HideUpDown = true,
            };

            _resetButton = CreateResetButton();

            _alphaLabel = new Label()
            {
                TextAlign = ContentAlignment.MiddleCenter,
                Text = Ui.GetTranslatedText("ColorEditBox.Label.Alpha", "A"),
            };
            _redLabel = new Label()
            {
                TextAlign = ContentAlignment.MiddleCenter,
                Text = Ui.GetTranslatedText("ColorEditBox.Label.Red", "R"),
            };
            _greenLabel = new Label()
            {
                TextAlign = ContentAlignment.MiddleCenter,
                Text = Ui.GetTranslatedText("ColorEditBox.Label.Green", "G"),
            };
            _blueLabel = new Label()
            {
                TextAlign = ContentAlignment.MiddleCenter,
                Text = Ui.GetTranslatedText("ColorEditBox.Label.Blue", "B"),
            };

            ShowResetButton = true;

            // Stored before the handlers are attached and the first value is applied; OnReset and
            // the palette read it later.
            _defaultValue = defaultValue;

            //(RGB)NumericUpDown_ValueChanged
            _alphaNum.ValueChanged += AlphaNumericUpDownValueChanged;
            _redNum.ValueChanged += RedNumericUpDownValueChanged;
            _greenNum.ValueChanged += GreenNumericUpDownValueChanged;
            _blueNum.ValueChanged += BlueNumericUpDownValueChanged;


            Controls.AddRange(new Control[] {
                _displayNameControl,
                _colorRectangle,
                _alphaNum,
                _alphaLabel,
                _redNum,
                _redLabel,
                _greenNum,
                _greenLabel,
                _blueNum,
                _blueLabel,
                _resetButton,
                _prefix,
                _descriptionControl,
            });

            // 当て初期化
            Value = _defaultValue;
            // Value starts as Color.Empty, whose ToArgb is 0, so a default of transparent black
            // would be skipped by the setter; this explicit call makes sure the swatch and boxes
            // are filled at least once.
            OnValueChanged();

            ResumeLayout(false);
        }

        /// <summary>
        /// Each press builds a fresh context menu holding a palette seeded with the default and
        /// current colors, and opens it at the swatch's top-right corner.
        /// </summary>
        private void _colorRectangle_MouseDown(object sender, MouseEventArgs e)
        {
            var cms = new ContextMenuStrip();
            var tscp = new ToolStripColorPalette(ColorPaletteOption.PalettesAllUsedAndRecentlyUsed, _defaultValue, Value);
            tscp.ColorChanged += tscp_ColorChanged;
            tscp.ChooseColor += tscp_ChooseColor;

            cms.Items.Add(tscp);
            cms.Show(this, new Point(_colorRectangle.Right, _colorRectangle.Top));
        }

        /// <summary>
        /// Opens the full color dialog starting from the current value; a cancel leaves Value
        /// untouched.
        /// </summary>
        private void tscp_ChooseColor(object sender, EventArgs e)
        {
            var cd = new ColorDialog
            {
                Color = Value,
                FullOpen = true,
                SolidColorOnly = false,
            };

            if (cd.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            Value = cd.Color;
        }

        private void tscp_ColorChanged(object sender, ColorEventArgs e)
        {
            Value = e.Color;
        }

        /// <summary>
        /// Places controls right to left from the edge returned by LayoutResetButton: blue, green
        /// and red columns each labelWidth wide, labels on the top row and boxes on the row
        /// beneath, then a gap of hMargin and the alpha column. For example, with an edge at 400
        /// and labelWidth 34, blue spans 366 to 400, green 332 to 366 and red 298 to 332.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            int rPos;
            int labelWidth = Ui.ScaleWidth(34);
            Size nudSize;
            Size colorRectSize;
            int vPos = BeginLayout();
            int lPosFirst = Ui.indent;

            rPos = LayoutResetButton(this._resetButton, vPos);

            int labelHeight, labelTop, nudTop;
            {
                var labelSize = this._blueLabel.GetPreferredSize(new Size(labelWidth, 0));
                labelHeight = labelSize.Height;
                labelTop = vPos;
                nudTop = vPos + labelHeight;
            }

            {
                _blueNum.Bounds = new Rectangle(rPos - labelWidth, nudTop, labelWidth, _blueNum.Height);
                _blueLabel.Bounds = new Rectangle(_blueNum.Left, labelTop, labelWidth, labelHeight);
                rPos = _blueNum.Left;

                _greenNum.Bounds = new Rectangle(rPos - labelWidth, nudTop, labelWidth, _greenNum.Height);
                _greenLabel.Bounds = new Rectangle(_greenNum.Left, labelTop, labelWidth, labelHeight);
                rPos = _greenNum.Left;

                _redNum.Bounds = new Rectangle(rPos - labelWidth, nudTop, labelWidth, _redNum.Height);
                _redLabel.Bounds = new Rectangle(_redNum.Left, labelTop, labelWidth, labelHeight);
                rPos = _redNum.Left - Ui.hMargin;


                // The alpha column is always given bounds, but rPos moves past it only when it is
                // shown.
                _alphaNum.Visible = _cst == ColorSelectType.AlphaHsvRgb;
                _alphaLabel.Visible = _alphaNum.Visible;

                _alphaNum.Bounds = new Rectangle(rPos - labelWidth, nudTop, labelWidth, _alphaNum.Height);
                _alphaLabel.Bounds = new Rectangle(_alphaNum.Left, labelTop, labelWidth, labelHeight);
                if (_alphaNum.Visible)
                {
                    rPos = _alphaNum.Left - Ui.hMargin;
                }
            }

            var prefixIsEmpty = String.IsNullOrEmpty(_prefix.Text);
            _prefix.PerformLayout();
            nudSize = _prefix.GetPreferredSize(new Size(rPos, 1));
            _prefix.Left = lPosFirst;
            // An empty prefix collapses to zero height; a nonempty one takes its preferred height,
            // with its width set to basePrefixWidth just below.
            _prefix.Size = prefixIsEmpty ? new Size(rPos - lPosFirst, 0) : nudSize;
            if (!prefixIsEmpty)
            {
                _prefix.Width = Ui.basePrefixWidth;
            }
            lPosFirst += prefixIsEmpty ? 0 : _prefix.Width + Ui.hMargin;

            colorRectSize = Ui.ScaleSize(new Size(28, 28));
            // The 28 by 28 size is scaled and the swatch is centred vertically across the label
            // and box rows; with an empty prefix it is centred horizontally in a basePrefixWidth
            // slot, otherwise it starts just after that slot. For example, a span of 50 and a size
            // of 28 puts it 11 below vPos.
            _colorRectangle.Bounds = new Rectangle(Ui.indent + (prefixIsEmpty ? (Ui.basePrefixWidth - colorRectSize.Width) / 2 : Ui.basePrefixWidth),
                            vPos + (_blueNum.Bottom - _blueLabel.Top - colorRectSize.Width) / 2,
                            colorRectSize.Width, colorRectSize.Height);

            _prefix.Top = vPos;

            // The reset button is aligned with and sized to the box row, not the label row.
            _resetButton.Top = this._blueNum.Top;
            _resetButton.Height = this._blueNum.Height;

            // Every candidate bottom edge goes to EndLayout, since which one is lowest depends on
            // the prefix and font sizes.
            EndLayout(_prefix.Bottom, _colorRectangle.Bottom, _resetButton.Bottom, _blueLabel.Bottom, _blueNum.Bottom);
            base.OnLayout(levent);
        }

        protected override void OnReset()
        {
            Value = _defaultValue;
        }

        protected override void OnValueChanged()
        {
            // Writing a box fires its handler, which rebuilds the very color already in _value and
            // so stops at the setter; the checks below also skip writes whose value already
            // matches.
            _colorRectangle.RectangleColor = Color.FromArgb(Value.A, Value.R, Value.G, Value.B);
            if (_alphaNum.Value != Value.A)
            {
                _alphaNum.Value = Value.A;
            }
            if (_redNum.Value != Value.R)
            {
                _redNum.Value = Value.R;
            }
            if (_greenNum.Value != Value.G)
            {
                _greenNum.Value = Value.G;
            }
            if (_blueNum.Value != Value.B)
            {
                _blueNum.Value = Value.B;
            }
            base.OnValueChanged();
        }

        /// <summary>
        /// Each handler changes only its own channel and keeps the other three from Value; for
        /// example, red set to 200 on (255, 10, 20, 30) gives (255, 200, 20, 30).
        /// </summary>
        private void AlphaNumericUpDownValueChanged(object sender, EventArgs e)
        {
            Value = Color.FromArgb((int)_alphaNum.Value, Value.R, Value.G, Value.B);
        }

        private void RedNumericUpDownValueChanged(object sender, EventArgs e)
        {
            Value = Color.FromArgb(Value.A, (int)_redNum.Value, Value.G, Value.B);
        }

        private void GreenNumericUpDownValueChanged(object sender, EventArgs e)
        {
            Value = Color.FromArgb(Value.A, Value.R, (int)_greenNum.Value, Value.B);
        }

        private void BlueNumericUpDownValueChanged(object sender, EventArgs e)
        {
            Value = Color.FromArgb(Value.A, Value.R, Value.G, (int)_blueNum.Value);
        }

        /// <summary>
        /// Saved as an ARGB integer; ValuesToOption and GetItemValue cast the stored object back to
        /// int and rebuild the color from it.
        /// </summary>
        public override void OptionDefaultToValues(OptionDictionary values)
        {
            values[Id] = _defaultValue.ToArgb();
        }

        public override void OptionToValues(OptionDictionary values)
        {
            values[Id] = Value.ToArgb();
        }

        public override void ValuesToOption(OptionDictionary values)
        {
            Value = Color.FromArgb((int)values[Id]);
        }

        /// <summary>
        /// Reads the saved color straight from the dictionary, keyed by the enum name.
        /// </summary>
        public static Color GetItemValue(Enum optId, OptionDictionary values)
        {
            return Color.FromArgb((int)values[optId.ToString()]);
        }
    }//class OptionColorEditBox
}//namespace OptionControls
