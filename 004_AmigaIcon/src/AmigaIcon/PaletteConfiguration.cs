/*
 * Holds a named, ordered list of colors; the list is created with the object and has no setter, so
 * callers change it in place.
 */
using System.Collections.Generic;
using System.Drawing;

namespace AmigaIcon
{
    public class PaletteConfiguration
    {
        private string name;
        private List<Color> colors = new List<Color>();

        public PaletteConfiguration()
        {
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public List<Color> Colors
        {
            get { return colors; }
        }
    }
}
