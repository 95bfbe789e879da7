using AmigaIcon;
using System;

internal sealed class ByteBuffer : IDisposable
{
    public ByteBuffer(byte[] data)
    {
        this.buffer = data;
    }

    public void Dispose()
    {
        // Repeated calls do nothing; the first call only drops the array reference.
        if (this.disposed) return;
        buffer = null;
        this.disposed = true;
    }

    private bool disposed;
    private byte[] buffer;
    private int pos;
    private byte flag;
    private byte count;
}
