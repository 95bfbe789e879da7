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

    /// <summary>
    /// Reads the next value of the given number of bits, most significant bit first; past the
    /// end of the data it reads zero bits.
    /// </summary>
    public int ReadBits(int bits)
    {
        int value = 0;
        for (int i = 0; i < bits; i++)
        {
            if (count == 0)
            {
                flag = pos < buffer.Length ? buffer[pos] : (byte)0;
                pos++;
                count = 8;
            }
            count--;
            value = (value << 1) | ((flag >> count) & 1);
        }
        return value;
    }

    /// <summary>
    /// Appends the low bits of value, most significant bit first; the buffer must be large enough.
    /// </summary>
    public void WriteBits(int value, int bits)
    {
        for (int i = bits - 1; i >= 0; i--)
        {
            flag = (byte)((flag << 1) | ((value >> i) & 1));
            if (++count == 8)
            {
                buffer[pos++] = flag;
                flag = 0;
                count = 0;
            }
        }
    }

    /// <summary>
    /// The bytes written so far, the last one filled up with zero bits.
    /// </summary>
    public byte[] ToArray()
    {
        if (count > 0)
            WriteBits(0, 8 - count);
        byte[] result = new byte[pos];
        Array.Copy(buffer, result, pos);
        return result;
    }

    private bool disposed;
    private byte[] buffer;
    private int pos;
    private byte flag;
    private byte count;
}
