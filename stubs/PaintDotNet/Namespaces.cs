// Stand-in for the host: namespaces the parts import. Threading, Rendering, Collections and
// Data hold nothing the parts call; SystemLayer holds the memory helper they do.
namespace PaintDotNet.Threading
{
    internal static class NamespaceMarker
    {
    }
}

namespace PaintDotNet.Rendering
{
    internal static class NamespaceMarker
    {
    }
}

namespace PaintDotNet.Collections
{
    internal static class NamespaceMarker
    {
    }
}

namespace PaintDotNet.Data
{
    internal static class NamespaceMarker
    {
    }
}

namespace PaintDotNet.SystemLayer
{
    public static class Memory
    {
        public static unsafe void SetToZero(void* dst, ulong length)
        {
            byte* p = (byte*)dst;
            for (ulong i = 0; i < length; i++) p[i] = 0;
        }
    }
}
