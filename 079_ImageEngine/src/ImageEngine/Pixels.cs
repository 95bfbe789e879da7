using System.Drawing;
using System.Runtime.InteropServices;

namespace ImageEngine
{
    /// <summary>The colour bytes of a 32-bit pixel, in memory order.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ColorBBGR
    {
        public byte B;
        public byte G;
        public byte R;
    }

    /// <summary>A 32-bit ARGB pixel as it lies in a locked bitmap: its colour bytes, then alpha.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ColorBGRA
    {
        public ColorBBGR c;
        public byte A;
    }

    /// <summary>Told the finished (or stopped) collage and how far the build got.</summary>
    public delegate void DoneCallbackHandler(Bitmap result, int phase);
}
