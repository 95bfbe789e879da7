/*
 * Holds two read-only displays and a layout helper they share. OptionTypeViewBox shows one value
 * in a text box, and OptionTypeVectorViewBox shows an X/Y pair in two boxes with an infix label
 * between them; in both, subclasses only turn a value into text. Neither keeps a default, so reset
 * does nothing and the default written to a dictionary is simply the current value. Both lay their
 * boxes out from the right edge, keeping back the reset button's space when OptionShowResetButton
 * is true, and use OptionPrefix to place the prefix label.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ControlExtensions;

namespace OptionControls
{
    /// <summary>
    /// Read-only display of one value in a text box. Subclasses turn the value into its text.
    /// </summary>
    public abstract class OptionTypeViewBox<TValue> : OptionControl where TValue : struct
    {
        private readonly ControlTextBox _valueBox;
        private TValue _value;

        protected abstract string ToBoxString(TValue value);

        protected OptionTypeViewBox(Enum optId, OptionContext optContext, TValue value)
            : base(optId, optContext)
        {
            SuspendLayout();
            // The box is read-only, so there is no change handler; text only flows from the value
            // into the box.
            _valueBox = new ControlTextBox { Name = "textBox", ReadOnly = true, TextAlign = HorizontalAlignment.Right };
            Controls.AddRange(new Control[] { _displayNameControl, _prefix, _valueBox, _descriptionControl });
            _value = value;
            OnValueChanged();
            ResumeLayout(false);
        }

        public TValue Value
        {
            get { return _value; }
            set
            {
                if (!_value.Equals(value))
                {
                    _value = value;
                    OnValueChanged();
                }
            }
        }

        protected override void OnValueChanged()
        {
            // The text is rebuilt on every change with the subclass's formatting.
            _valueBox.Text = ToBoxString(_value);
            base.OnValueChanged();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            int top = BeginLayout();
            // No reset button is created, but its column is kept free when OptionShowResetButton
            // says so.
            int right = ClientSize.Width - (OptionShowResetButton() ? Ui.baseIconButtonWidth + Ui.hMargin : 0);
            _valueBox.Bounds = new Rectangle(right - Ui.baseNudWidth, top, Ui.baseNudWidth, _valueBox.Height);
            // The prefix may run from the indent up to the value box's left edge.
            OptionPrefix.Layout(_prefix, top, _valueBox.Height, _valueBox.Left);
            EndLayout(_prefix.Bottom, _valueBox.Bottom);
            base.OnLayout(levent);
        }

        /// <summary>A view has nothing to reset.</summary>
        protected override void OnReset()
        {
        }

        public override void OptionDefaultToValues(OptionDictionary values)
        {
            // With no stored default, the current value stands in for it.
            values[Id] = _value;
        }

        public override void OptionToValues(OptionDictionary values)
        {
            values[Id] = _value;
        }

        public override void ValuesToOption(OptionDictionary values)
        {
            Value = (TValue)values[Id];
        }
    }

    /// <summary>
    /// Read-only display of an X/Y pair in two text boxes, each with its unit, or "n/a" where a
    /// value is not available.
    /// </summary>
    public abstract class OptionTypeVectorViewBox<TValue> : OptionControl where TValue : struct
    {
        private readonly ControlTextBox _xBox;
        private readonly Label _infix;
        private readonly ControlTextBox _yBox;
        /// <summary>
        /// These setters have no equality check, so each assignment rewrites both boxes and raises
        /// a change even when nothing differs.
        /// </summary>
        private TValue _valueX, _valueY;
        private string _unitX, _unitY;
        private bool _notAvailableX, _notAvailableY;

        protected abstract string ToBoxString(TValue value);

        protected OptionTypeVectorViewBox(Enum optId, OptionContext optContext, TValue valueX, TValue valueY)
            : base(optId, optContext)
        {
            SuspendLayout();
            _xBox = new ControlTextBox { Name = "textBoxX", ReadOnly = true, TextAlign = HorizontalAlignment.Right };
            // The text between the boxes is looked up under Id + ".Infix", with a single space as
            // the fallback.
            _infix = new Label { Name = "vectorInfix", AutoSize = true, Text = optContext.GetTranslatedText(Id + ".Infix", " ") };
            _yBox = new ControlTextBox { Name = "textBoxY", ReadOnly = true, TextAlign = HorizontalAlignment.Right };
            Controls.AddRange(new Control[] { _displayNameControl, _prefix, _xBox, _infix, _yBox, _descriptionControl });
            _valueX = valueX;
            _valueY = valueY;
            OnValueChanged();
            ResumeLayout(false);
        }

        public TValue ValueX
        {
            get { return _valueX; }
            set { _valueX = value; OnValueChanged(); }
        }

        public TValue ValueY
        {
            get { return _valueY; }
            set { _valueY = value; OnValueChanged(); }
        }

        public string UnitX
        {
            get { return _unitX; }
            set { _unitX = value; OnValueChanged(); }
        }

        public string UnitY
        {
            get { return _unitY; }
            set { _unitY = value; OnValueChanged(); }
        }

        /// <summary>
        /// Write-only; it sets both units and so redraws the boxes twice.
        /// </summary>
        public string Unit
        {
            set { UnitX = value; UnitY = value; }
        }

        public bool NotAvailableX
        {
            get { return _notAvailableX; }
            set { _notAvailableX = value; OnValueChanged(); }
        }

        public bool NotAvailableY
        {
            get { return _notAvailableY; }
            set { _notAvailableY = value; OnValueChanged(); }
        }

        public bool NotAvailable
        {
            // True only when both sides are unavailable; setting it marks or unmarks both.
            get { return _notAvailableX && _notAvailableY; }
            set { NotAvailableX = value; NotAvailableY = value; }
        }

        private string BoxText(TValue value, string unit, bool notAvailable)
        {
            // "n/a" wins over the value and unit; otherwise the unit follows after a space, so
            // 12.5 with unit "px" gives the subclass's text for 12.5 followed by " px", and a null
            // or empty unit adds nothing.
            return notAvailable ? "n/a" : string.IsNullOrEmpty(unit) ? ToBoxString(value) : ToBoxString(value) + " " + unit;
        }

        protected override void OnValueChanged()
        {
            _xBox.Text = BoxText(_valueX, _unitX, _notAvailableX);
            _yBox.Text = BoxText(_valueY, _unitY, _notAvailableY);
            base.OnValueChanged();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            int top = BeginLayout();
            int right = ClientSize.Width - (OptionShowResetButton() ? Ui.baseIconButtonWidth + Ui.hMargin : 0);
            // The row is built right to left: the Y box at the right edge, the infix just left of
            // it, then the X box left of the infix.
            _yBox.Bounds = new Rectangle(right - Ui.baseNudWidth, top, Ui.baseNudWidth, _yBox.Height);
            Size infix = _infix.GetPreferredSize(new Size(1, 1));
            // The infix is centred on the box's height: a box 23 high and infix text 15 high put
            // it 4 pixels below the top.
            _infix.Bounds = new Rectangle(new Point(_yBox.Left - infix.Width, top + (_yBox.Height - infix.Height) / 2), infix);
            _xBox.Bounds = new Rectangle(_infix.Left - Ui.baseNudWidth, top, Ui.baseNudWidth, _xBox.Height);
            OptionPrefix.Layout(_prefix, top, _xBox.Height, _xBox.Left);
            // The X box shares the Y box's top, so the Y box's bottom stands for the pair.
            EndLayout(_prefix.Bottom, _yBox.Bottom);
            base.OnLayout(levent);
        }

        protected override void OnReset()
        {
        }

        public override void OptionDefaultToValues(OptionDictionary values)
        {
            // With no stored default, the current pair is written as the default.
            OptionToValues(values);
        }

        public override void OptionToValues(OptionDictionary values)
        {
            // The pair goes under two keys, Id + ".X" and Id + ".Y"; nothing is written under Id
            // itself.
            values[Id + ".X"] = _valueX;
            values[Id + ".Y"] = _valueY;
        }

        public override void ValuesToOption(OptionDictionary values)
        {
            // The fields are set directly so the boxes are redrawn once for both values, not once
            // per setter.
            _valueX = (TValue)values[Id + ".X"];
            _valueY = (TValue)values[Id + ".Y"];
            OnValueChanged();
        }
    }

    internal static class OptionPrefix
    {
        /// <summary>Puts the prefix at the indent, centred on a row of the given height, up to right.</summary>
        internal static void Layout(Label prefix, int top, int rowHeight, int right)
        {
            bool empty = string.IsNullOrEmpty(prefix.Text);
            // An empty prefix gets a zero size; otherwise it is measured against the width from
            // the indent to right less a margin, never below 2.
            Size size = empty ? Size.Empty : prefix.GetPreferredSize(new Size(Math.Max(2, right - Ui.hMargin - Ui.indent), 1));
            // Centring subtracts the prefix's height from the row's: a row 23 high and a prefix 15
            // high put it 4 pixels below top.
            prefix.Bounds = new Rectangle(new Point(Ui.indent, top + (rowHeight - size.Height) / 2), size);
        }
    }
}
