using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace ControlExtensions
{
    /// <summary>
    /// Shared helpers of the option controls: logging, the library's own translations, layout
    /// measures (scaled to the screen's dpi), and slider and layout utilities.
    /// </summary>
    public static class Ui
    {
        #region Logging

        public static void Debug(string message)
        {
            System.Diagnostics.Debug.WriteLine(message);
        }

        public static void Test(string message)
        {
            System.Diagnostics.Debug.WriteLine("Test: " + message);
        }

        public static void Warning(Type type, string message)
        {
            Trace.TraceWarning(type.Name + ": " + message);
        }

        #endregion

        #region Translation

        private static Dictionary<string, string> _dictionary;

        /// <summary>
        /// The library's own text for key, from the .dlc file beside this assembly; without an
        /// entry, defaultText.
        /// </summary>
        public static string GetTranslatedText(string key, string defaultText)
        {
            if (_dictionary == null)
            {
                string path = typeof(Ui).Assembly.Location;
                _dictionary = ReadDictionary(CultureInfo.CurrentUICulture.Name, path, Path.ChangeExtension(path, ".dlc"));
            }
            string value;
            return _dictionary.TryGetValue(key, out value) ? value : defaultText;
        }

        public static string GetTranslatedText(string key)
        {
            return GetTranslatedText(key, key);
        }

        /// <summary>
        /// Reads a .dlc translation file (a relative dlcPath is taken from the assembly's folder).
        /// Each entry is a "[key]" line followed by "language=text" lines; the text for the exact
        /// language ("de-CH") is taken, else for its neutral language ("de"), else the English
        /// one. A missing file gives an empty dictionary.
        /// </summary>
        public static Dictionary<string, string> ReadDictionary(string language, string assemblyPath, string dlcPath)
        {
            var dictionary = new Dictionary<string, string>();
            string path = Path.Combine(Path.GetDirectoryName(assemblyPath), dlcPath);
            if (!File.Exists(path))
            {
                return dictionary;
            }
            string neutral = language.Split('-')[0];
            string key = null;
            int rank = 0;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    key = line.Substring(1, line.Length - 2);
                    rank = 0;
                    continue;
                }
                int eq = line.IndexOf('=');
                if (key == null || eq <= 0)
                {
                    continue;
                }
                string lang = line.Substring(0, eq).Trim();
                int lineRank = lang == language ? 3 : lang == neutral ? 2 : lang == "en" ? 1 : 0;
                if (lineRank > rank)
                {
                    dictionary[key] = line.Substring(eq + 1).Trim();
                    rank = lineRank;
                }
            }
            return dictionary;
        }

        #endregion

        #region Layout measures

        public static readonly int vMargin = ScaleWidth(4);
        public static readonly int hMargin = ScaleWidth(6);
        public static readonly int indent = ScaleWidth(8);
        public static readonly int rightMargin = ScaleWidth(4);
        public static readonly int vOptionMargin = ScaleWidth(10);
        public static readonly int basePrefixWidth = ScaleWidth(100);
        public static readonly int baseNudWidth = ScaleWidth(72);
        public static readonly int baseIconButtonWidth = ScaleWidth(24);
        public static readonly int baseIconButtonHeight = ScaleWidth(24);
        public static readonly int baseCheckBoxWidth = ScaleWidth(16);
        public static readonly int baseCheckBoxHeight = ScaleWidth(16);
        public static readonly int baseSquareWidth = ScaleWidth(60);
        public static readonly int baseSquareHeight = ScaleWidth(60);

        /// <summary>
        /// True gives the look of the host's property-based dialogs: no reset buttons beside
        /// check boxes, radio buttons and selectors, and more space between rows.
        /// </summary>
        public static bool propertyBasedLook = false;

        public static readonly Image resetButtonImage = new Bitmap(typeof(Ui), "ResetButton.png");

        private static float _dpiScale;

        /// <summary>A width at 96 dpi, scaled to the screen's dpi.</summary>
        public static int ScaleWidth(int width)
        {
            if (_dpiScale == 0)
            {
                using (var bitmap = new Bitmap(1, 1))
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    _dpiScale = g.DpiX / 96f;
                }
            }
            return (int)Math.Round(width * _dpiScale);
        }

        public static Size ScaleSize(Size size)
        {
            return new Size(ScaleWidth(size.Width), ScaleWidth(size.Height));
        }

        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }

        /// <summary>The width of the combo box's widest item, with room for the drop-down button.</summary>
        public static int ComboBoxItemsWidth(ComboBox comboBox)
        {
            int width = 0;
            foreach (object item in comboBox.Items)
            {
                width = Math.Max(width, TextRenderer.MeasureText(comboBox.GetItemText(item), comboBox.Font).Width);
            }
            return width + SystemInformation.VerticalScrollBarWidth + ScaleWidth(8);
        }

        #endregion

        #region Sliders

        // The exponential scale has 1000 slider steps; step p stands for
        // min + (max - min) * (2^(p/100) - 1) / 1023, so the first steps are fine and the last coarse.
        private const double ExpSteps = 100.0;
        private const double ExpSpan = 1023.0;

        public static int ToSliderValueExp(double value, double minValue, double maxValue, int decimalPlaces)
        {
            double t = (value - minValue) / (maxValue - minValue);
            return (int)Math.Round(ExpSteps * Math.Log(1 + ExpSpan * t, 2));
        }

        /// <summary>The inverse of ToSliderValueExp, rounded to the decimal places.</summary>
        public static double FromSliderValueExp(int sliderValue, double minValue, double maxValue, int decimalPlaces)
        {
            double t = (Math.Pow(2, sliderValue / ExpSteps) - 1) / ExpSpan;
            return Math.Round(minValue + (maxValue - minValue) * t, decimalPlaces);
        }

        /// <summary>The slider at x, y with the given width and the height its tick marks need.</summary>
        public static Rectangle GetGoodSliderBounds(TrackBar trackBar, int x, int y, int width)
        {
            return new Rectangle(x, y, width, ScaleWidth(trackBar.TickStyle == TickStyle.None ? 24 : 32));
        }

        /// <summary>About ten tick marks over the slider's range, at least one step apart.</summary>
        public static int GetGoodSliderTickFrequency(TrackBar trackBar)
        {
            return Math.Max(1, (trackBar.Maximum - trackBar.Minimum) / 10);
        }

        #endregion

        #region Layout utility and events

        public enum AutoSizeStrategy
        {
            ExpandHeightToContentAndKeepWidth,
        }

        [Flags]
        public enum EdgeSnapOptions
        {
            None = 0,
        }

        public static class LayoutUtility
        {
            /// <summary>
            /// Keeps the control's width and sets its height to that of its text wrapped in it
            /// (beside the room for a check box or radio button glyph).
            /// </summary>
            public static void PerformAutoLayout(Control control, AutoSizeStrategy strategy, EdgeSnapOptions edgeSnapOptions)
            {
                int glyph = control is ButtonBase ? ScaleWidth(20) : 0;
                Size text = TextRenderer.MeasureText(control.Text, control.Font, new Size(Math.Max(1, control.Width - glyph), 0),
                    TextFormatFlags.WordBreak);
                control.Height = Math.Max(text.Height + control.Padding.Vertical + ScaleWidth(4), ScaleWidth(20));
            }
        }

        public delegate void IndexEventHandler(object sender, IndexEventArgs e);

        public class IndexEventArgs : EventArgs
        {
            public IndexEventArgs(int index)
            {
                Index = index;
            }

            public int Index { get; private set; }
        }

        #endregion
    }
}
