/*
 * Holds the settings of one Amiga icon. Version, type, stack size, palette label and highlight
 * mode survive serialization. The NonSerialized flags and the raw tool and drawer byte arrays come
 * back as false or null after deserialization. Describe prints most fields as key = value lines,
 * and Clone copies every field into a fresh instance.
 */
using System;

namespace AmigaIcon
{
    [Serializable]
    public class IconInfo : ICloneable
    {
        /// <summary>
        /// Describe reports this flag under the key "truncated", not under its own name.
        /// </summary>
        [NonSerialized] internal bool IsChanged = false;
        [NonSerialized] public bool TruncateHeader = false;
        [NonSerialized] public bool TruncateToolData = false;
        [NonSerialized] public bool HasToolTypes = false;
        [NonSerialized] public bool HasDefaultTool = false;
        [NonSerialized] public bool IsAmigaOS35 = false;
        [NonSerialized] public bool Compressed = false;
        [NonSerialized] public byte[] ToolData = null;
        [NonSerialized] public byte[] DrawerData = null;

        public IconVersion Version = IconVersion.AmigaOS2x;
        public IconType IconType = IconType.Tool;
        public uint Stacksize = 4096;
        /// <summary>
        /// A free-form label, not a parsed colour count; Describe calls ToString on it, so it must
        /// not be null there.
        /// </summary>
        public string Palette = "4 colors";
        public HighlightMode Highlight = HighlightMode.Image;

        public IconInfo()
        {
        }

        internal string Describe()
        {
            string result = "ver = " + Version.ToString() + "\n";
            result += "type = " + IconType.ToString() + "\n";
            result += "high = " + Highlight.ToString() + "\n";
            result += "pal = " + Palette.ToString() + "\n";
            result += "size = " + Stacksize.ToString() + "\n";
            result += "truncated = " + IsChanged.ToString() + "\n";
            result += "hdrtrunc = " + TruncateHeader.ToString() + "\n";
            result += "tdtrunc = " + TruncateToolData.ToString() + "\n";
            result += "tools = " + HasToolTypes.ToString() + "\n";
            result += "deftool = " + HasDefaultTool.ToString() + "\n";
            result += "os35 = " + IsAmigaOS35.ToString() + "\n";
            result += "compr = " + Compressed.ToString() + "\n";
            return result;
        }

        /// <summary>
        /// Unlike serialization, this also carries over every NonSerialized flag and array.
        /// </summary>
        public object Clone()
        {
            IconInfo info = new IconInfo();

            info.Version = this.Version;
            info.IconType = this.IconType;
            info.Stacksize = this.Stacksize;
            info.Palette = this.Palette;
            info.Highlight = this.Highlight;
            info.IsChanged = this.IsChanged;
            info.TruncateHeader = this.TruncateHeader;
            info.TruncateToolData = this.TruncateToolData;
            info.HasToolTypes = this.HasToolTypes;
            info.HasDefaultTool = this.HasDefaultTool;
            // The arrays are assigned by reference, so writes to the clone's ToolData or
            // DrawerData bytes also change the original's.
            info.ToolData = this.ToolData;
            info.DrawerData = this.DrawerData;
            info.IsAmigaOS35 = this.IsAmigaOS35;
            info.Compressed = this.Compressed;

            return info;
        }
    }
}
