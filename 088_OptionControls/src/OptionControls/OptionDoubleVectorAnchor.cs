/*
 * Edits a two-dimensional anchor point through four linked views: a clickable anchor square, a
 * drop-down of the nine anchor positions, and a numeric field per axis. Every change, whatever
 * view it comes from, goes through SetValues, which checks the range, snaps values in the limited
 * modes, stores them and calls OnValueChanged once. OnValueChanged then writes the stored values
 * back into all four views; those writes can re-enter the event handlers, but they feed the stored
 * values back, so SetValues finds no change and the loop ends. Values are exported under three
 * keys, X, Y and the derived anchor edge, and imported from X and Y only.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PaintDotNet;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using ControlExtensions;

namespace OptionControls
{
   public sealed class OptionDoubleVectorAnchor : OptionControl
   {
      /// <summary>
      /// SetValues lets Limited and LimitedVisible hold only min, middle or max per axis; OnLayout
      /// shows the numeric fields only outside Limited and makes them editable only in Unlimited.
      /// </summary>
      public enum AnchorMode
      {
         Limited,
         LimitedVisible,
         Unlimited
      }

      const double _anchorScale = 1.0;  // size factor of anchor control

      private readonly ControlExtensions.ControlAnchor _anchor;
      private readonly ComboBox _comboBox;
      private readonly ControlExtensions.ControlNumericUpDown _xNud;
      private readonly Button _xResetButton;
      private readonly ControlExtensions.ControlNumericUpDown _yNud;
      private readonly Button _yResetButton;

      /// <summary>
      /// Values and ranges are kept as double while the numeric fields work in decimal; the casts
      /// happen in the constructor, OnValueChanged and the field handlers.
      /// </summary>
      private double _valueX, _defaultValueX, _minValueX, _maxValueX;
      private double _valueY, _defaultValueY, _minValueY, _maxValueY;
      /// <summary>
      /// Starts as Limited, the first enum value, unless Mode is set, so the constructor's
      /// SetValues call snaps the defaults as in Limited mode.
      /// </summary>
      private AnchorMode _anchorMode;

      /// <summary>
      /// Returns true only if at least one axis changed, and raises OnValueChanged once for both
      /// axes. Out-of-range input throws. Outside Unlimited mode any value not exactly min or max
      /// becomes the middle: with range 0 to 1, 0.3 turns into 0.5 while 1 stays 1.
      /// </summary>
      public bool SetValues(double valueX, double valueY)
      {
         bool setValue = false;

         if (valueX < _minValueX || valueX > _maxValueX)
            throw new ArgumentOutOfRangeException(
               string.Format("OptionDoubleVectorAnchor ValueX {0} out of range [{1} {2}]", valueX, _minValueX, _maxValueX));

         if (_anchorMode != AnchorMode.Unlimited && valueX != _minValueX && valueX != _maxValueX)
            valueX = MiddleX; // only min or max allowed

         // Exact comparison, so storing the same value again reports no change; this is what stops
         // the round trip through OnValueChanged and the view handlers.
         if (_valueX != valueX)
         {
            _valueX = valueX;
            setValue = true;
         }

         if (valueY < _minValueY || valueY > _maxValueY)
            throw new ArgumentOutOfRangeException(
               string.Format("OptionDoubleVectorAnchor ValueY {0} out of range [{1} {2}]", valueY, _minValueY, _maxValueY));

         if (_anchorMode != AnchorMode.Unlimited && valueY != _minValueY && valueY != _maxValueY)
            valueY = MiddleY; // only min or max allowed

         if (_valueY != valueY)
         {
            _valueY = valueY;
            setValue = true;
         }

         if (setValue)
            OnValueChanged();

         return setValue;
      }

      public double ValueX
      {
         get
         {
            return _valueX;
         }

         set
         {
            // Goes through SetValues so Y is kept as it is while the range check and mode snapping
            // still apply to X.
            SetValues(value, _valueY);
         }
      }

      /// <summary>
      /// Centre of the X range, e.g. -1 + (3 - -1) / 2 = 1 for the range -1 to 3;
      /// VectorToAnchorEdge compares against it exactly.
      /// </summary>
      double MiddleX
      {
         get
         {
            return _minValueX + (_maxValueX - _minValueX) / 2; // (min + max) / 2
         }
      }

      public double ValueY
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

      double MiddleY
      {
         get
         {
            return _minValueY + (_maxValueY - _minValueY) / 2; // (min + max) / 2
         }
      }

      /// <summary>
      /// Setting the mode neither re-snaps the current values nor requests a layout here; it takes
      /// effect at the next SetValues call and the next OnLayout.
      /// </summary>
      public AnchorMode Mode
      {
         get
         {
            return _anchorMode;
         }
         set
         {
            _anchorMode = value;
         }
      }

      /// <summary>
      /// The unit text is held by the numeric field itself, so there is no separate field for it.
      /// </summary>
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
      /// Write-only shortcut that gives both axes the same unit.
      /// </summary>
      public string Unit
      {
         set
         {
            UnitX = value;
            UnitY = value;
         }
      }

      /// <summary>
      /// Passed to the numeric field as decimal; the field's own code decides how it affects the
      /// shown number.
      /// </summary>
      public double ViewFactorX
      {
         get
         {
            return (double)_xNud.ViewFactor;
         }
         set
         {
            _xNud.ViewFactor = (decimal)value;
         }
      }

      public double ViewFactorY
      {
         get
         {
            return (double)_yNud.ViewFactor;
         }
         set
         {
            _yNud.ViewFactor = (decimal)value;
         }
      }

      public double ViewFactor
      {
         set
         {
            ViewFactorX = value;
            ViewFactorY = value;
         }
      }

      public double UpDownIncrementX
      {
         get
         {
            return (double)_xNud.Increment;
         }

         set
         {
            _xNud.Increment = (decimal)value;
         }
      }

      public double UpDownIncrementY
      {
         get
         {
            return (double)_yNud.Increment;
         }

         set
         {
            _yNud.Increment = (decimal)value;
         }
      }

      public double UpDownIncrement
      {
         set
         {
            UpDownIncrementX = value;
            UpDownIncrementY = value;
         }
      }

      /// <summary>
      /// Kept here as well as in both numeric fields so the getter works and the constructor can
      /// apply it to the fields it creates.
      /// </summary>
      int _decimalPlaces = 2;

      public int DecimalPlaces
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
            // Re-runs OnValueChanged so the numeric fields show the current values with the new
            // number of places and the base change handling runs.
            OnDecimalPlacesChanged();
         }
      }

      public void OnDecimalPlacesChanged()
      {
         OnValueChanged();
      }

      /// <summary>
      /// Defaults to the centre point 0.5, 0.5 in the range 0 to 1 on both axes.
      /// </summary>
      public OptionDoubleVectorAnchor(Enum optId, OptionContext optContext) :
             this(optId, optContext, 0.5, 0, 1, 0.5, 0, 1)
      {
      }

      /// <summary>
      /// Builds the 0 to 1 control, then replaces the defaults with the position of the given edge,
      /// e.g. BottomRight gives 1, 1. With AnchorEdge.None the mapping returns the current values,
      /// so the defaults stay at 0.5, 0.5.
      /// </summary>
      public OptionDoubleVectorAnchor(Enum optId, OptionContext optContext, ControlExtensions.AnchorEdge anchorEdge) :
             this(optId, optContext, 0.5, 0, 1, 0.5, 0, 1)
      {
         _defaultValueX = AnchorEdgeToValueX(anchorEdge);
         _defaultValueY = AnchorEdgeToValueY(anchorEdge);
         SetValues(_defaultValueX, _defaultValueY);
      }

      public OptionDoubleVectorAnchor(Enum optId,
                                OptionContext optContext,
                                double defaultValueX, double minValueX,
                                double maxValueX, double defaultValueY,
                                double minValueY, double maxValueY,
                                bool readOnly) :
             this(optId, optContext, defaultValueX, minValueX, maxValueX, defaultValueY, minValueY, maxValueY)
      {
         // ReadOnly is set only after full construction, including the first SetValues call.
         this.ReadOnly = readOnly;
      }

      public OptionDoubleVectorAnchor(Enum optId,
                                OptionContext optContext,
                                double defaultValueX, double minValueX,
                                double maxValueX, double defaultValueY,
                                double minValueY, double maxValueY) : base(optId, optContext)
      {
         // Equal bounds are rejected as well as reversed ones.
         if (minValueX >= maxValueX || minValueY >= maxValueY)
            throw new ArgumentOutOfRangeException("OptionDoubleVectorAnchor minValue >= maxValue");

         if (defaultValueX < minValueX || defaultValueX > maxValueX)
            throw new ArgumentOutOfRangeException(
               String.Format("OptionDoubleVectorAnchor defaultValueX {0} must be in the range [{1} {2}]", 
                             defaultValueX, minValueX, maxValueX));

         if (defaultValueY < minValueY || defaultValueY > maxValueY)
            throw new ArgumentOutOfRangeException(
               String.Format("OptionDoubleVectorAnchor defaultValueY {0} must be in the range [{1} {2}]", 
                             defaultValueY, minValueY, maxValueY));

         SuspendLayout();

         _anchor = new ControlExtensions.ControlAnchor();
         _anchor.Name = "valueAnchor";
         _anchor.AnchorEdgeChanged += AnchorEdgeChanged;

         _comboBox = new ComboBox();
         _comboBox.Name = "comboBox";
         _comboBox.FlatStyle = FlatStyle.System;
         _comboBox.SelectedIndexChanged += ComboBoxSelectedIndexChanged;
         _comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
         // Items are added in enum order with None skipped, which AnchorEdgeToItemIndex relies on
         // when it uses an edge's integer value as the item index.
         foreach (ControlExtensions.AnchorEdge ae in Enum.GetValues(typeof(ControlExtensions.AnchorEdge)))
            if (ae != ControlExtensions.AnchorEdge.None)
               _comboBox.Items.Add(AnchorEdgeToItemText(ae));

         _xNud = new ControlExtensions.ControlNumericUpDown();
         _xNud.Name = "numericUpDownX";
         // The numeric fields get the same bounds as the stored ranges, converted to decimal.
         _xNud.Minimum = (decimal)minValueX;
         _xNud.Maximum = (decimal)maxValueX;
         _xNud.DecimalPlaces = _decimalPlaces;
         _xNud.TextAlign = HorizontalAlignment.Right;
         _xNud.ValueChanged += NumericUpDownXValueChanged;

         _yNud = new ControlExtensions.ControlNumericUpDown();
         _yNud.Name = "numericUpDownY";
         _yNud.Minimum = (decimal)minValueY;
         _yNud.Maximum = (decimal)maxValueY;
         _yNud.DecimalPlaces = _decimalPlaces;
         _yNud.TextAlign = HorizontalAlignment.Right;
         _yNud.ValueChanged += NumericUpDownYValueChanged;

         _xResetButton = CreateResetButton(ResetButtonXClick);
         _yResetButton = CreateResetButton(ResetButtonYClick);

         Controls.AddRange(new Control[] 
             { 
                _displayNameControl,
                _anchor,
                _comboBox,
                _xNud,
                _xResetButton,
                _yNud,
                _yResetButton,
                _descriptionControl
             }
         );

         // Ranges are stored only after the child controls exist, because SetValues ends in
         // OnValueChanged, which writes into all of them.
         _defaultValueX = defaultValueX;
         _defaultValueY = defaultValueY;
         _minValueX = minValueX;
         _minValueY = minValueY;
         _maxValueX = maxValueX;
         _maxValueY = maxValueY;
         // The stored values start at 0, so defaults of 0, 0 make SetValues report no change;
         // OnValueChanged is then called directly so the views are still synchronised.
         if (!SetValues(_defaultValueX, _defaultValueY))
            OnValueChanged();

         ResumeLayout(false);
         PerformLayout();
      }

      /// <summary>
      /// Lays out two rows at the right edge, X above Y, each a numeric field left of its reset
      /// button, and fills the space to their left with the anchor square and the combo box.
      /// </summary>
      protected override void OnLayout(LayoutEventArgs levent)
      {
         // Both flags are fixed to true, so the anchor always sits at the indent and the combo box
         // always stretches to the numeric fields.
         bool WideCb = true;
         bool StackXY = true;

         int top = BeginLayout();

         // y = VectorX
         int hMargin = Ui.hMargin * 2;
         int y = top;
         int xRight = LayoutResetButton(_xResetButton, y);
         _xNud.PerformLayout();
         _xNud.Width = Ui.baseNudWidth;
         _xNud.Location = new Point(xRight - _xNud.Width, y);
         // In Limited both fields are hidden; in LimitedVisible they show the snapped values but
         // cannot be edited.
         _xNud.Enabled = _anchorMode == AnchorMode.Unlimited;
         _xNud.Visible = _anchorMode != AnchorMode.Limited;

         // y = VectorY
         y = Math.Max(_xResetButton.Bottom, _xNud.Bottom) + Ui.vMargin;
         xRight = LayoutResetButton(_yResetButton, y);
         // Only the Y reset button is hidden in Limited; the X one stays visible and resets both
         // axes there.
         _yResetButton.Visible = _anchorMode != AnchorMode.Limited;
         _yNud.PerformLayout();
         _yNud.Width = Ui.baseNudWidth;
         _yNud.Location = new Point(xRight - _yNud.Width, y);
         _yNud.Enabled = _anchorMode == AnchorMode.Unlimited;
         _yNud.Visible = _anchorMode != AnchorMode.Limited;
         // Moves the right limit left past the numeric field and a double margin; the anchor and
         // combo box end before it.
         xRight -= Ui.baseNudWidth + hMargin;

         // The anchor square is the base square size scaled by _anchorScale, truncated to whole
         // pixels.
         _anchor.Size = new Size((int)((double)Ui.baseSquareWidth * _anchorScale), (int)((double)Ui.baseSquareHeight * _anchorScale));
         int cbWidth = Ui.ComboBoxItemsWidth(_comboBox);
         int width = xRight - Ui.indent;
         _anchor.Location = new Point(Ui.indent + (StackXY ? 0 : ((width - cbWidth - hMargin - _anchor.Width) / 2)), top);
         _comboBox.Location = new Point(_anchor.Right + hMargin, top);
         // The combo box spans from the right of the anchor to the reduced xRight, ignoring its
         // measured item width.
         _comboBox.Width = WideCb ? xRight - _comboBox.Left : cbWidth;
         _comboBox.PerformLayout();

         EndLayout(_anchor.Bottom, _comboBox.Bottom);

         base.OnLayout(levent);
      }

      /// <summary>
      /// Pushes the stored values into every view: the anchor edge, the combo item (index -1 when
      /// the point is not one of the nine positions) and both numeric fields. Each write may raise
      /// that view's change event, whose handler passes the values back into SetValues; since they
      /// match the stored values nothing changes and no further OnValueChanged follows.
      /// </summary>
      protected override void OnValueChanged()
      {
         ControlExtensions.AnchorEdge ae = VectorToAnchorEdge(ValueX, ValueY);
         _anchor.AnchorEdge = ae;
         _comboBox.SelectedIndex = AnchorEdgeToItemIndex(ae);
         _xNud.Value = (decimal)ValueX;
         _yNud.Value = (decimal)ValueY;
         base.OnValueChanged();
      }

      /// <summary>
      /// Turns the clicked edge into min, middle or max per axis through the two mapping methods;
      /// None keeps the current values.
      /// </summary>
      void AnchorEdgeChanged(object sender, EventArgs e)
      {
         ControlExtensions.AnchorEdge ae = _anchor.AnchorEdge;
         SetValues(AnchorEdgeToValueX(ae), AnchorEdgeToValueY(ae));
      }

      /// <summary>
      /// A cleared selection, index -1, maps to None and so leaves the values unchanged.
      /// </summary>
      void ComboBoxSelectedIndexChanged(object sender, EventArgs e)
      {
         ControlExtensions.AnchorEdge ae = ItemIndexToAnchorEdge(_comboBox.SelectedIndex);
         SetValues(AnchorEdgeToValueX(ae), AnchorEdgeToValueY(ae));
      }

      /// <summary>
      /// Outside Unlimited SetValues snaps a typed value to min, middle or max, and OnValueChanged
      /// then writes the snapped value back into the field.
      /// </summary>
      void NumericUpDownXValueChanged(object sender, EventArgs e)
      {
         ValueX = (double)_xNud.Value;
      }

      void NumericUpDownYValueChanged(object sender, EventArgs e)
      {
         ValueY = (double)_yNud.Value;
      }

      /// <summary>
      /// In Limited the Y row, including its reset button, is hidden, so this button restores both
      /// defaults; otherwise it restores only X.
      /// </summary>
      void ResetButtonXClick(object sender, EventArgs e)
      {
         if (_anchorMode == AnchorMode.Limited)
            SetValues(_defaultValueX, _defaultValueY);
         else
            ValueX = _defaultValueX;
      }

      void ResetButtonYClick(object sender, EventArgs e)
      {
         ValueY = _defaultValueY;
      }

      /// <summary>
      /// Restores both defaults in one SetValues call, so at most one change notification is
      /// raised.
      /// </summary>
      protected override void OnReset()
      {
         SetValues(_defaultValueX, _defaultValueY);
      }

      /// <summary>
      /// The edge's integer value is used directly as the combo item index; None maps to -1, the
      /// no-selection index.
      /// </summary>
      int AnchorEdgeToItemIndex(ControlExtensions.AnchorEdge ae)
      {
         if (ae == ControlExtensions.AnchorEdge.None) return -1;
         return (int)ae;
      }

      ControlExtensions.AnchorEdge ItemIndexToAnchorEdge(int itemIndex)
      {
         if (itemIndex < 0) return ControlExtensions.AnchorEdge.None;

         return (ControlExtensions.AnchorEdge)itemIndex;
      }

      /// <summary>
      /// Maps a point to one of nine anchor positions by exact comparison with each axis' min,
      /// middle and max; any other point gives None. With both ranges 0 to 1, (0, 0.5) gives Left,
      /// (0.5, 1) gives Bottom and (0.3, 0) gives None.
      /// </summary>
      public ControlExtensions.AnchorEdge VectorToAnchorEdge(double valueX, double valueY)
      {
         if (valueX == _minValueX)
         {
            if (valueY == _minValueY) return ControlExtensions.AnchorEdge.TopLeft;
            if (valueY == _maxValueY) return ControlExtensions.AnchorEdge.BottomLeft;
            if (valueY == MiddleY) return ControlExtensions.AnchorEdge.Left;
            return ControlExtensions.AnchorEdge.None;
         }
         if (valueX == _maxValueX)
         {
            if (valueY == _minValueY) return ControlExtensions.AnchorEdge.TopRight;
            if (valueY == _maxValueY) return ControlExtensions.AnchorEdge.BottomRight;
            if (valueY == MiddleY) return ControlExtensions.AnchorEdge.Right;
            return ControlExtensions.AnchorEdge.None;
         }

         if (valueX == MiddleX)
         {
            if (valueY == _minValueY) return ControlExtensions.AnchorEdge.Top;
            if (valueY == _maxValueY) return ControlExtensions.AnchorEdge.Bottom;
            if (valueY == MiddleY) return ControlExtensions.AnchorEdge.Middle;
            return ControlExtensions.AnchorEdge.None;
         }

         return ControlExtensions.AnchorEdge.None;
      }

      /// <summary>
      /// Left-column edges give min, right-column edges max and the centre column the middle; for
      /// None or any other value the current X is returned, so the point does not move
      /// horizontally.
      /// </summary>
      public double AnchorEdgeToValueX(ControlExtensions.AnchorEdge ae)
      {
         switch (ae)
         {
            case ControlExtensions.AnchorEdge.TopLeft: 
            case ControlExtensions.AnchorEdge.Left: 
            case ControlExtensions.AnchorEdge.BottomLeft:
               return _minValueX;   
            case ControlExtensions.AnchorEdge.TopRight: 
            case ControlExtensions.AnchorEdge.Right: 
            case ControlExtensions.AnchorEdge.BottomRight:
               return _maxValueX;   
            case ControlExtensions.AnchorEdge.Top:
            case ControlExtensions.AnchorEdge.Middle: 
            case ControlExtensions.AnchorEdge.Bottom: 
               return MiddleX;
            default:
               return ValueX; // keep X       
         }      
      } 

      /// <summary>
      /// Same scheme as the X mapping with rows instead of columns: top row min, bottom row max,
      /// middle row the middle.
      /// </summary>
      public double AnchorEdgeToValueY(ControlExtensions.AnchorEdge ae)
      {
         switch (ae)
         {
            case ControlExtensions.AnchorEdge.TopLeft: 
            case ControlExtensions.AnchorEdge.Top: 
            case ControlExtensions.AnchorEdge.TopRight:
               return _minValueY;   
            case ControlExtensions.AnchorEdge.BottomLeft: 
            case ControlExtensions.AnchorEdge.Bottom: 
            case ControlExtensions.AnchorEdge.BottomRight:
               return _maxValueY;
            case ControlExtensions.AnchorEdge.Left: 
            case ControlExtensions.AnchorEdge.Middle: 
            case ControlExtensions.AnchorEdge.Right: 
               return MiddleY;
            default:
               return ValueY; // no change   
         }         
      }

      /// <summary>
      /// Combo items show translated names looked up by one key per edge; an edge outside the nine
      /// falls back to the TopLeft text.
      /// </summary>
      string AnchorEdgeToItemText(ControlExtensions.AnchorEdge ae)
      {
         switch (ae)
         {
            case ControlExtensions.AnchorEdge.TopLeft:
               return Ui.GetTranslatedText("AnchorEdge.TopLeft");

            case ControlExtensions.AnchorEdge.Top:
               return Ui.GetTranslatedText("AnchorEdge.Top");

            case ControlExtensions.AnchorEdge.TopRight:
               return Ui.GetTranslatedText("AnchorEdge.TopRight");

            case ControlExtensions.AnchorEdge.Left:
               return Ui.GetTranslatedText("AnchorEdge.Left");

            case ControlExtensions.AnchorEdge.Middle:
               return Ui.GetTranslatedText("AnchorEdge.Middle");

            case ControlExtensions.AnchorEdge.Right:
               return Ui.GetTranslatedText("AnchorEdge.Right");

            case ControlExtensions.AnchorEdge.BottomLeft:
               return Ui.GetTranslatedText("AnchorEdge.BottomLeft");

            case ControlExtensions.AnchorEdge.Bottom:
               return Ui.GetTranslatedText("AnchorEdge.Bottom");

            case ControlExtensions.AnchorEdge.BottomRight:
               return Ui.GetTranslatedText("AnchorEdge.BottomRight");

            default:
               return Ui.GetTranslatedText("AnchorEdge.TopLeft");
         }
      }

      /// <summary>
      /// Writes three entries under the option's Id: the default X, the default Y and the edge they
      /// map to, which is None when the defaults are not one of the nine positions.
      /// </summary>
      public override void OptionDefaultToValues(OptionDictionary values)
      {
         values[Id + ".X"] = _defaultValueX;
         values[Id + ".Y"] = _defaultValueY;
         values[Id + ".Anchor"] = VectorToAnchorEdge(_defaultValueX, _defaultValueY);
      }

      /// <summary>
      /// Same three keys as OptionDefaultToValues, filled from the current values.
      /// </summary>
      public override void OptionToValues(OptionDictionary values)
      {
         values[Id + ".X"] = ValueX;
         values[Id + ".Y"] = ValueY;
         values[Id + ".Anchor"] = VectorToAnchorEdge(ValueX, ValueY);
      }

      /// <summary>
      /// Reads back X and Y only; the Anchor entry is derived from them. Both entries are unboxed
      /// as double, so they must be stored as double, and SetValues applies the range check and
      /// snapping.
      /// </summary>
      public override void ValuesToOption(OptionDictionary values)
      {
         SetValues((double)values[Id + ".X"],
                   (double)values[Id + ".Y"]);
      }

      /// <summary>
      /// Reads a stored value without a control instance; optId + ".X" must give the same key as Id
      /// + ".X" used when the entries were written.
      /// </summary>
      public static double GetItemValueX(Enum optId, OptionDictionary values)
      {
         return (double)values[optId + ".X"];
      }

      public static double GetItemValueY(Enum optId, OptionDictionary values)
      {
         return (double)values[optId + ".Y"];
      }

      public static ControlExtensions.AnchorEdge GetItemValueAnchor(Enum optId, OptionDictionary values)
      {
         return (ControlExtensions.AnchorEdge)values[optId + ".Anchor"];
      }
    }
}
