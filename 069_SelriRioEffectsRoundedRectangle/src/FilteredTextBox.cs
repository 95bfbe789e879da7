/*
 * A TextBox that deletes every character not allowed by the current FilterType each time its text
 * changes. The FilterType setter and the constructor (which defaults to INT) choose a regex that
 * matches one disallowed character. OnKeyPress records the caret before a keystroke edits Text.
 * OnTextChanged strips the matches and puts the caret back at that recorded spot. Assigning the
 * cleaned Text raises TextChanged once more, but that pass finds nothing to remove, so it stops
 * there.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace SelriRio.Effects.RoundedRectangle
{
    class FilteredTextBox : TextBox
    {
        public FilterType FilterType
        {
            get { return filter_type; }
            set
            {
                // Only a different value re-selects the pattern, so assigning the current type
                // does nothing.
                if (value != filter_type)
                {
                    filter_type = value;
                    SetFilterRegex();
                }
            }
        }

        /// <summary>
        /// Each pattern is a negated character class matching one character to drop; with INT,
        /// typing "a-1b2" leaves "-12".
        /// </summary>
        private string int_regex = @"[^\-\d]";
        private string uint_regex = @"[^\d]";
        private string float_regex = @"[^\-\.\d]";
        private string ufloat_regex = @"[^\.\d]";

        private string filter;
        private FilterType filter_type;
        private int caret_position;

        public FilteredTextBox()
        {
            filter_type = FilterType.INT;
            SetFilterRegex();
        }

        private void SetFilterRegex()
        {
            switch (filter_type)
            {
                case FilterType.INT:
                    filter = int_regex;
                    break;

                case FilterType.UINT:
                    filter = uint_regex;
                    break;

                case FilterType.FLOAT:
                    filter = float_regex;
                    break;

                case FilterType.UFLOAT:
                    filter = ufloat_regex;
                    break;

                // An unlisted value leaves the previous pattern in place.
                default:
                    break;
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Fetch SelectionStart before the change is made to the Text property
            caret_position = SelectionStart;
            base.OnKeyPress(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // Remove all characters the filter disallows from Text
            string clean = Regex.Replace(Text, filter, "");

            // Reassigning only when something was removed keeps the nested TextChanged from
            // looping.
            if (Text != clean)
            {
                Text = clean;
                // Set the caret position back to where it was
                SelectionStart = caret_position;
            }
            base.OnTextChanged(e);
        }
    }
}
