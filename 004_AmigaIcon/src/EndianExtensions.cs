/*
 * Reverses the byte order of 16- and 32-bit integers, so applying a swap twice gives back the
 * original value.
 */
using System;

internal static class EndianExtensions
{
    #region Endian Swap

    /// <summary>
    /// Example: 0x12345678 becomes 0x78563412, whatever the machine's own byte order.
    /// </summary>
    internal static uint SwapEndian(this uint input)
    {
        byte[] bytes = BitConverter.GetBytes(input);
        Array.Reverse(bytes);
        return BitConverter.ToUInt32(bytes, 0);
    }

    internal static ushort SwapEndian(this ushort input)
    {
        byte[] bytes = BitConverter.GetBytes(input);
        Array.Reverse(bytes);
        return BitConverter.ToUInt16(bytes, 0);
    }

    internal static short SwapEndian(this short input)
    {
        byte[] bytes = BitConverter.GetBytes(input);
        Array.Reverse(bytes);
        return BitConverter.ToInt16(bytes, 0);
    }

    internal static int SwapEndian(this int input)
    {
        byte[] bytes = BitConverter.GetBytes(input);
        Array.Reverse(bytes);
        return BitConverter.ToInt32(bytes, 0);
    }

    /// <summary>
    /// A boxed uint, ushort, short or int is swapped by its typed overload and returned boxed. Any
    /// other value, including null, comes back unchanged.
    /// </summary>
    internal static object SwapEndian(this object input)
    {
        if (input is uint)
        {
            return SwapEndian((uint)input);
        }
        if (input is ushort)
        {
            return SwapEndian((ushort)input);
        }
        if (input is short)
        {
            return SwapEndian((short)input);
        }
        if (input is int)
        {
            return SwapEndian((int)input);
        }
        return input;
    }

    #endregion
}
