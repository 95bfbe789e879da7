/*
 * Shows a double option, by default in [-180, 180], as a rotator dial and a numeric up-down beside
 * a reset button, and keeps both tied to one stored value. Each control's ValueChanged handler
 * passes into SetValues, which checks the range and raises OnValueChanged only on a real change.
 * The override then pushes the value into whichever control differs before calling the base.
 * Reset, defaults and the option dictionary go through the same SetValues path, keyed by Id.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PaintDotNet.Effects;
using ControlExtensions;

namespace OptionControls {
   public sealed class OptionDoubleRotator : OptionControl {
      private readonly ControlRotator _valueRotator;
      private readonly ControlNumericUpDown _valueNud;
      private readonly Button _resetButton;

      private double _value;
      /// <summary>
      /// Throws ArgumentException for values outside [min, max] before storing anything; returns
      /// true only when the stored value changed, which tells callers whether OnValueChanged
      /// already ran.
      /// </summary>
      public bool SetValues (double value) {
         bool changed = false;
         if (value < _minValue || value > _maxValue)
            throw new ArgumentException (String.Format("OptionRotatorControl Value {0} of of range [{1}, {2}]", value, _minValue, _maxValue));
         if (_value != value) {
            _value = value;
            changed = true;
         }
         if (changed)
            OnValueChanged ();
         return changed;
      }
      public double Value {
         get { return _value; }
         set { SetValues (value); }
      }
      private readonly double _defaultValue;
      private readonly double _minValue;
      private readonly double _maxValue;

      public UpDownWrapMode ValueWrap {
         get { return _valueNud.Wrap; }
         set { _valueNud.Wrap = value; }
      }
      public string Unit {
         get { return _valueNud.Unit; }
         set { _valueNud.Unit = value; }
      }
      private double _rotatorScale = 1.0;
      public double RotatorScale {
         get { return _rotatorScale; }
         set {
            // The scale multiplies the 60-pixel base side of the rotator, so the dial spans 60 to
            // 120 unscaled pixels; PerformLayout applies the new size at once.
            if (value < 1.0 || value > 2.0)
               throw new ArgumentException ("OptionRotatorControl Scale range: [1.0, 2.0]");
            _rotatorScale = value;
            PerformLayout ();
         }
      }
      public OptionDoubleRotator (Enum optId, OptionContext optContext) : this (optId, optContext, 0.0) {}
      public OptionDoubleRotator (Enum optId, OptionContext optContext, Double defaultValue) : this (optId, optContext, defaultValue, -180.0, 180.0) {}
      public OptionDoubleRotator (Enum optId, OptionContext optContext, Double defaultValue, Double minValue,
                                  Double maxValue, Boolean readOnly) : this (optId, optContext, defaultValue, minValue, maxValue) {
         ReadOnly = readOnly;
      }
      public OptionDoubleRotator (Enum optId, OptionContext optContext, Double defaultValue, 
                                  Double minValue, Double maxValue) : base (optId, optContext) {
         SuspendLayout ();

         _defaultValue = defaultValue;
         _valueRotator = new ControlRotator (_defaultValue, minValue, maxValue) {
            Name = "valueRotator",
            DoubleClickSetsToDefault = true
         };
         _valueRotator.ValueChanged += new EventHandler (RotatorValueChanged);

         _valueNud = new ControlNumericUpDown {
            Name = "valueNumericUpDown",
            Minimum = (decimal)minValue,
            Maximum = (decimal)maxValue,
            DecimalPlaces = 2,
            TextAlign = HorizontalAlignment.Right,
            Wrap = UpDownWrapMode.UseIncrement
         };
         _valueNud.ValueChanged += new EventHandler (NudValueChanged);

         _resetButton = CreateResetButton ();

         Controls.AddRange (new Control[] { _displayNameControl, _prefix, _valueRotator, _valueNud, _resetButton, _descriptionControl });
         _minValue = minValue;
         _maxValue = maxValue;
         // _value starts at 0.0, so a default of 0 makes SetValues return false without notifying;
         // the explicit OnValueChanged still syncs both controls and raises the base event once.
         if (!SetValues (_defaultValue))
            OnValueChanged ();
         ResumeLayout (false);
         PerformLayout ();
      }
      protected override void OnLayout (LayoutEventArgs levent) {
         // Lays out a single row: the reset button first, so its width can bound the prefix, then
         // the numeric box pinned to the right edge, then the rotator centered in the space left
         // between them.
         int top = BeginLayout ();
         int left = Ui.indent;


            int resetWidth = LayoutResetButton (_resetButton, top);

            // Layout prefix using preferred width with an upper bound of the reset button width.
         Boolean noPrefix = String.IsNullOrEmpty (_prefix.Text);
         _prefix.PerformLayout ();
         Size prefSize = _prefix.GetPreferredSize (new Size (resetWidth, 1));
         _prefix.Location = new Point (left, top + (_valueNud.Height - prefSize.Height) / 2);
         // Empty prefix text collapses the label to zero height, and left does not advance, so the
         // rotator area starts at the indent.
         _prefix.Size = noPrefix ? new Size (resetWidth - left, 0) : prefSize;
         if (!noPrefix && _prefix.Width < Ui.basePrefixWidth)
            _prefix.Width = Ui.basePrefixWidth;
         left += noPrefix ? 0 : _prefix.Width + Ui.hMargin;

            // Layout value control to the left of the reset button.
            _valueNud.PerformLayout ();
            _valueNud.Width = Ui.baseNudWidth;
            // When the reset button is shown, its width plus a margin is reserved to the right of
            // the numeric box.
            _valueNud.Location = new Point (ClientSize.Width - (OptionShowResetButton () ? _resetButton.Width + Ui.hMargin : 0) - _valueNud.Width, top);
            _resetButton.Height = _valueNud.Height;

         // Layout rotator control center in area between prefix/rest and nud controls.
         _valueRotator.Size = Ui.ScaleSize (new Size ((int)(60.0 * _rotatorScale), (int)(60.0 * _rotatorScale)));
         int rotatorAreaLeft = left, rotatorAreaRight = _valueNud.Left - Ui.hMargin;
         // Example: an area from 10 to 210 gives a center of 110, so a 60-pixel rotator starts at
         // 110 - 30 = 80.
         double rotatorAreaCenter = (rotatorAreaLeft + rotatorAreaRight) / 2.0;
         int rotatorLeft = (int)(rotatorAreaCenter - _valueRotator.Width / 2.0);
         _valueRotator.Location = new Point (rotatorLeft, top);

            EndLayout (new int[] { _valueNud.Bottom, _resetButton.Bottom, _valueRotator.Bottom });
       
         base.OnLayout(levent);
      }
      protected override void OnValueChanged () {
         // Each control is written only where it differs, so any ValueChanged this fires comes
         // back into SetValues with an equal value and stops there instead of looping.
         if (_valueRotator.Value != Value)
            _valueRotator.Value = Value;
         if (_valueNud.Value != (decimal)Value)
            _valueNud.Value = (decimal)Value;
         base.OnValueChanged ();
      }
      private void RotatorValueChanged (object sender, EventArgs e) {
         Ui.Debug ("RotatorValueChanged to " + _valueRotator.Value);
         SetValues (_valueRotator.Value);
      }
      private void NudValueChanged (object sender, EventArgs e) {
         SetValues ((double)_valueNud.Value);
      }
      protected override void OnReset () {
         // Restores the constructor default through the same range-checked path and notifies only
         // if the value actually moves.
         SetValues (_defaultValue);
      }
      public override void OptionDefaultToValues(OptionDictionary values) {
         // Writes the default, not the current value, under this option's Id.
         values[Id] = _defaultValue;
      }
      public override void OptionToValues(OptionDictionary values) {
         values[Id] = Value;
      }
      public override void ValuesToOption(OptionDictionary values) {
         // The entry must be a boxed double within range; any other type makes the cast throw
         // InvalidCastException, and an out-of-range value throws ArgumentException.
         SetValues((double)values[Id]);
      }
      public static double GetItemValue(Enum optId, OptionDictionary values) {
         // Looks up the entry by optId.ToString(), the enum member's name, and casts the stored
         // object to double.
         return (double)values[optId.ToString()];
      }
   }
}
