/*
 * Removes a menu-style '&' mnemonic marker from display text.
 */
using System;

namespace IxriVia.Utilities.GUI
{
    public static class GUIUtils
    {
        public delegate void Method();

        public static string StripHoyKey(string text)
        {
            // Only the first '&' is considered. "&File" becomes "File", a trailing "&" is removed,
            // and "A && B" is unchanged because the doubled "&&" stands for a literal ampersand.
            // In "&&x&y" the later "&y" is kept as well.
            int key = text.IndexOf('&');
            if ((key >= 0) && (key + 1 >= text.Length || text[key + 1] != '&'))
                text = text.Remove(key, 1);

            return text;
        }
    }
}
