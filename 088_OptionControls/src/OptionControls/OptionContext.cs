/*
 * Keeps one translation context per id in a static map and looks up translated strings for it. A
 * context reads its dictionary on the first GetTranslatedText call, using the current UI culture's
 * name and a .dlc file located beside the assembly, and reuses it afterwards. A missing key falls
 * back to the given default, or to the key itself. The formatting helpers apply string.Format to
 * the translation and return the unformatted text if that throws.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using ControlExtensions;

namespace OptionControls
{
    public class OptionContext
    {
        private static Dictionary<string, OptionContext> _contexts = new Dictionary<string,OptionContext>();

        private Dictionary<string, string> contextDictionary;

        public string Id { get; private set; }
        public Assembly Assembly { get; private set; }
        public string DlcName { get; private set; }    //Name of (language) DLC.

        private Dictionary<string, string> ReadDictionary(string language, Assembly assembly)
        {
            string ourName = Ui.GetTranslatedText("library");
            
            string path = assembly.Location;
            // Without DlcName, the assembly path gets a .dlc extension, so Foo.dll gives Foo.dlc.
            // With DlcName set, the file is DlcName + ".dlc", in the same folder.
            string dlcName = (string.IsNullOrEmpty(DlcName)) ?
                Path.ChangeExtension(path, ".dlc") :
                Path.Combine(Path.GetDirectoryName(path), DlcName + ".dlc");
            
            return Ui.ReadDictionary(language, path, dlcName);
        }

        public string GetTranslatedText(string key, string defaultText)
        {
            if (contextDictionary == null)
            {
                // Loaded once per context: the UI culture at the first lookup, such as "de-DE",
                // picks the language, and a later culture change does not reload it.
                contextDictionary = ReadDictionary(CultureInfo.CurrentUICulture.Name, Assembly);
            }

            string value;
            if (!contextDictionary.TryGetValue(key, out value))
            {
                return defaultText;
            }

            return value;
        }

        public string GetTranslatedText(string key)
        {
            return GetTranslatedText(key, key);
        }

        /// <summary>
        /// Gets the translated text with the Ui.Format applied.
        /// </summary>
        public string GetFormattedTranslatedTextWithDefault(string key, string defaultText, params object[] args)
        {
            string fmt = GetTranslatedText(key, defaultText);

            try
            {
              // A template "{0} of {1}" given one argument makes string.Format throw
              // FormatException, so the caller gets "{0} of {1}" back unchanged.
              fmt = string.Format(fmt, args);
            }
            catch
            {
                //it's to avoid "index out of bounds exception" or something similar, when providing bad fields
            }

            return fmt;
        }

        public string GetFormattedTranslatedText(string key, params object[] args)
        {
            return GetFormattedTranslatedTextWithDefault(key, key, args);
        }

        internal OptionContext(string name, Assembly assembly, string dlcName)
        {
            Id = name;
            Assembly = assembly;
            DlcName = dlcName;
        }

        public static OptionContext GetContext(string id, Assembly assembly, string dlcName)
        {
            OptionContext ctx;

            // The first registration wins: a later call with the same id returns the stored
            // context and ignores its assembly and dlcName arguments.
            if (!_contexts.TryGetValue(id, out ctx))
            {
                Ui.Test("GetContext: " + id + ": " + assembly.Location);
                ctx = new OptionContext(id, assembly, dlcName);
                _contexts[id] = ctx;
            }
            return ctx;
        }

        public static OptionContext GetContext(string id, Assembly assembly)
        {
            // A null DlcName makes the context look for a .dlc file named after the assembly.
            return GetContext(id, assembly, null);
        }
    }
}
