/*
 * Keeps one per-user value, a Point, in the .NET settings store. It is read and written by name
 * through the ApplicationSettingsBase indexer, and a single shared instance is exposed as Default.
 */
namespace SelriRio.Effects.RoundedRectangle.Properties
{
    using System.Configuration;
    using System.Drawing;

    /// <summary>
    /// The user's settings, kept between runs: where the dialog was last closed.
    /// </summary>
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that calls from several threads are serialized.
        /// </summary>
        private static Settings defaultInstance = (Settings)ApplicationSettingsBase.Synchronized(new Settings());

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// Until a value is stored for this user, the default string "0, 0" is converted to
        /// Point(0, 0).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0, 0")]
        public Point RoundedRectangleConfigDialog_location
        {
            get
            {
                return (Point)this["RoundedRectangleConfigDialog_location"];
            }
            set
            {
                this["RoundedRectangleConfigDialog_location"] = value;
            }
        }
    }
}
