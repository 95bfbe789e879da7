using System.Drawing;

namespace PaintDotNet.Effects {
    /// <summary>
    /// The effect's menu icon and the version shown in its dialog.
    /// </summary>
    internal static class LightRaysResource {
        public static Bitmap icon {
            get {
                return new Bitmap(typeof(LightRaysResource), "LightRays.png");
            }
        }

        public const string ver = "1.01";
    }
}
