/*
 * Keeps application settings in an XML document shaped like a .NET config file, reading and
 * writing named string values under the first child of configuration/userSettings.
 * LoadUserSettings must run before any read or write, since it creates the document and the node
 * that every accessor searches. It tries a per-user file under local application data, then the
 * executable's .config, then a user.config beside the executable. Typed writers and readers
 * convert through strings, and SaveUserSettings always writes to the per-user path.
 */
using System;
using System.Xml;
using IxriVia.Utilities.XML;
using System.Windows.Forms;
using System.IO;

namespace IxriVia.ApplicationSettings
{
    public class XMLApplicationSettings
    {
        public static XMLApplicationSettings Setup;

        private XmlDocument xmlDoc;
        private XmlNode userSettings;

        /// <summary>
        /// Returns the first child of the setting element whose name attribute matches, expected to
        /// be its value element, or null when no such setting exists.
        /// </summary>
        private XmlNode findValue(string name)
        {
            XmlNode nd = XMLHelper.FindNodeWithAttr(userSettings, "setting", "name", name);
            if (nd == null) return null;

            return nd.FirstChild;
        }

        /// <summary>
        /// A missing setting is appended at the end of userSettings with its name attribute and an
        /// empty value element; the change lives only in memory until SaveUserSettings runs.
        /// </summary>
        private XmlNode findOrCreateValue(string name)
        {
            XmlNode nd = findValue(name);
            if (nd == null)
            {
                XmlNode tnd = userSettings.AppendChild(xmlDoc.CreateElement("setting"));
                
                XmlAttribute attr = xmlDoc.CreateAttribute("name");
                attr.Value = name;
                tnd.Attributes.SetNamedItem(attr);

                nd = tnd.AppendChild(xmlDoc.CreateElement("value"));
            }

            return nd;
        }

        private void LoadFromFile(String fileName)
        {
            xmlDoc = new XmlDocument();
            // With no resolver, loading does not fetch external resources such as DTDs.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(fileName);

            // If configuration or userSettings is absent this throws, which lets the callers'
            // catch blocks move on to the next candidate file.
            userSettings =
                xmlDoc.SelectSingleNode("configuration").
                SelectSingleNode("userSettings").FirstChild;
        }

        private void SaveToFile(String fileName)
        {
            xmlDoc.Save(fileName);
        }

        private void LoadDefault()
        {
            try
            {
                LoadFromFile(Application.ExecutablePath + ".config");
            }
            catch
            {
                // If this last candidate also fails, the exception leaves LoadUserSettings
                // uncaught.
                LoadFromFile(Path.GetDirectoryName(Application.ExecutablePath) + "\\user.config");
            }
        }

        private static String GetUserSettingsPath()
        {
            // For an executable named App.exe this builds the local application data folder
            // followed by IxriVia\App\.
            String pathLAS = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\";

            pathLAS += "IxriVia\\";
            pathLAS += Path.GetFileNameWithoutExtension(Application.ExecutablePath) + "\\";
           
            return pathLAS;
        }

        private static String GetUserConfigFileName()
        {
            return GetUserSettingsPath() + "user.config";
        }

        public void LoadUserSettings()
        {
            try
            {
                LoadFromFile(GetUserConfigFileName());
                // everything's fine!
            }
            catch
            {
                LoadDefault();
            }
        }

        public void SaveUserSettings()
        {
            // The folder must exist before saving, so it is created first; this does nothing if it
            // is already there.
            System.IO.Directory.CreateDirectory(GetUserSettingsPath());
            SaveToFile(GetUserConfigFileName());
        }

        public void WriteString(String name, String value)
        {
            findOrCreateValue(name).InnerText = value;
        }

        public void WriteInteger(String name, Int32 value)
        {
            WriteString(name, value.ToString());
        }

        public void WriteDouble(String name, Double value)
        {
            // ToString uses the current culture, matching the culture used by double.Parse in
            // GetDouble, so a file moved between cultures may no longer parse.
            WriteString(name, value.ToString());
        }

        public void WritePoint(String name, System.Drawing.Point pt)
        {
            // A point saved as "Main" is stored as two settings, Main.X and Main.Y.
            WriteString(name + ".X", pt.X.ToString());
            WriteString(name + ".Y", pt.Y.ToString());
        }

        public bool ReadString(String name, out String value)
        {
            XmlNode nd = findValue(name);
            if (nd == null)
            {
                value = "";
                return false;
            }

            value = nd.InnerText;
            return true;
        }

        public string GetString(string name)
        {
            string str;
            // The defaulting overloads rely on this exception to fall back to their default.
            if (!ReadString(name, out str)) throw new Exception("Value not found");
            return str;
        }

        public int GetInteger(string name)
        {
            return int.Parse(GetString(name));
        }

        public double GetDouble(string name)
        {
            return double.Parse(GetString(name));
        }

        public String GetString(String name, String defaultValue)
        {
            String value;
            if (ReadString(name, out value))
                return value;
            else
                return defaultValue;
        }

        /// <summary>
        /// Any failure, whether a missing setting or text that is not a valid Int32 such as "12a"
        /// or "99999999999", returns defaultValue.
        /// </summary>
        public int GetInteger(String name, Int32 defaultValue)
        {
            try 
            {
                return GetInteger(name);
            }
            catch
            {
                return defaultValue;
            }
        }

        public double GetDouble(String name, Double defaultValue)
        {
            try
            {
                return double.Parse(GetString(name));
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// If either coordinate is missing or invalid, the whole default point is returned rather
        /// than mixing a stored X with a default Y.
        /// </summary>
        public System.Drawing.Point GetPoint(String name, System.Drawing.Point defaultValue)
        {
            try
            {
                return new System.Drawing.Point(
                        GetInteger(name + ".X"),
                        GetInteger(name + ".Y"));
            }
            catch
            {
                return defaultValue;
            }
        }
    }
}
