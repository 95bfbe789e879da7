/*
 * Derives a 64-bit key from this assembly's identity and the metadata tokens of its own nested
 * types, and XORs byte arrays with that key. GetAssemblyKey computes the key, keeps it in
 * TeaCipherState only in enciphered form, and returns the deciphered value on later calls.
 * ApplyKeyMask uses the key to mask data in place. Each entry point first checks that the calling
 * assembly is this one and that a frame higher up the stack belongs to it; otherwise it returns
 * zero or does nothing. Because the seed mixers read metadata tokens, adding, removing or
 * reordering types in the assembly can change the key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

internal static class IntegrityGuard
{
    /// <summary>
    /// Shared by all callers and also used as the lock, so the key is derived and stored by one
    /// thread at a time.
    /// </summary>
    private static IntegrityGuard.TeaCipherState cipherState = new IntegrityGuard.TeaCipherState();

    /// <summary>
    /// NoInlining keeps this method as its own stack frame, which the frame count in
    /// IsCalledFromOwnAssembly relies on.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static long GetAssemblyKey()
    {
        if (Assembly.GetCallingAssembly() != typeof(IntegrityGuard).Assembly || !IsTrustedCaller())
            return 0L;
        long result;
        lock (cipherState)
        {
            long num = cipherState.Decrypt();
            // A zero result means no key is stored yet, so the key is derived here and stored.
            if (num == 0L)
            {
                Assembly executingAssembly = Assembly.GetExecutingAssembly();
                List<byte> list = new List<byte>();
                AssemblyName assemblyName;
                try
                {
                    assemblyName = executingAssembly.GetName();
                }
                catch
                {
                    // If GetName throws, the name is rebuilt from the full display name instead.
                    assemblyName = new AssemblyName(executingAssembly.FullName);
                }
                // An empty public key token is treated like no token, so only a token with bytes
                // enters the hash.
                byte[] array = assemblyName.GetPublicKeyToken();
                if (array != null && array.Length == 0)
                {
                    array = null;
                }
                if (array != null)
                {
                    list.AddRange(array);
                }
                list.AddRange(Encoding.Unicode.GetBytes(assemblyName.Name));
                int tk = GetMetadataToken(typeof(IntegrityGuard));
                int tk2 = IntegrityGuard.SeedMixerQ.ComputeSeed();
                // The eight bytes of the two tokens are interleaved in a fixed order, starting
                // with the high byte of tk. Changing this order changes the key.
                list.Add((byte)(tk >> 24));
                list.Add((byte)(tk2 >> 16));
                list.Add((byte)(tk >> 8));
                list.Add((byte)tk2);
                list.Add((byte)(tk >> 16));
                list.Add((byte)(tk2 >> 8));
                list.Add((byte)tk);
                list.Add((byte)(tk2 >> 24));
                int count = list.Count;
                ulong hash = 0uL;
                // Each byte is added and then spread by shifts, and ulong arithmetic wraps without
                // error. Each list entry is zeroed after use.
                for (int i = 0; i != count; i++)
                {
                    hash += list[i];
                    hash += hash << 20;
                    hash ^= hash >> 12;
                    list[i] = 0;
                }
                // Final mixing rounds spread the last bytes' influence across all 64 bits before
                // the constant is XORed in.
                hash += hash << 6;
                hash ^= hash >> 22;
                hash += hash << 30;
                num = (long)hash;
                num ^= -3683584077123414001L;
                cipherState.Encrypt(num);
            }
            result = num;
        }
        return result;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void ApplyKeyMask(byte[] data)
    {
        if (Assembly.GetCallingAssembly() != typeof(IntegrityGuard).Assembly || !IsTrustedCaller())
        {
            return;
        }

        long num = GetAssemblyKey();
        byte[] array = new byte[8];
        // The key's bytes are placed in a fixed shuffled order: low byte first, then the bytes at
        // bits 40, 56, 48, 32, 24, 16 and 8.
        array[0] = (byte)num;
        array[1] = (byte)(num >> 40);
        array[2] = (byte)(num >> 56);
        array[3] = (byte)(num >> 48);
        array[4] = (byte)(num >> 32);
        array[5] = (byte)(num >> 24);
        array[6] = (byte)(num >> 16);
        array[7] = (byte)(num >> 8);
        int length = data.Length;
        for (int j = 0; j != length; j++)
        {
            // Byte j is XORed with key byte j mod 8 plus j, truncated to a byte; for j = 9 that is
            // array[1] + 9. Applying the mask twice restores the data.
            data[j] ^= (byte)(array[j & 7] + j);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool IsTrustedCaller()
    {
        return IsCalledFromOwnAssembly();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool IsCalledFromOwnAssembly()
    {
        // Frame 0 is this method, 1 is IsTrustedCaller and 2 is the guarded method, so frame 3 is
        // whatever called the guarded method. NoInlining on each method keeps that count fixed.
        StackFrame frame = new StackTrace().GetFrame(3);
        MethodBase methodBase = (frame == null) ? null : frame.GetMethod();
        Type type = (methodBase == null) ? null : methodBase.DeclaringType;
        // A frame declared on RuntimeMethodHandle is rejected, and so is a missing frame or
        // method.
        return type != typeof(RuntimeMethodHandle) &&
          (type != null && type.Assembly == typeof(IntegrityGuard).Assembly);
    }

    private static int GetMetadataToken(Type type)
    {
        return type.MetadataToken;
    }

    private sealed class SeedMixerQ
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ComputeSeed()
        {
            // Combines three type tokens with SeedMixW's result. The mixers call one another down
            // to SeedMixX, which uses only tokens, so the chain ends without recursion.
            return IntegrityGuard.MixingOps.BlendFold(IntegrityGuard.MixingOps.BlendRight(IntegrityGuard.GetMetadataToken(typeof(IntegrityGuard.SeedMixerU)), IntegrityGuard.MixingOps.BlendFold(IntegrityGuard.GetMetadataToken(typeof(IntegrityGuard.SeedMixerQ)), IntegrityGuard.GetMetadataToken(typeof(IntegrityGuard.SeedMixerT)))), IntegrityGuard.SeedMixerW.SeedMixW());
        }
    }

    /// <summary>
    /// Holds a 64-bit value as two enciphered 32-bit halves, using a 32-round TEA-style cipher with
    /// a fixed four-word key.
    /// </summary>
    private sealed class TeaCipherState
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal long Decrypt()
        {
            // A caller from another assembly, or one that fails the stack check, gets a fixed
            // number instead of the stored value.
            if (Assembly.GetCallingAssembly() != typeof(IntegrityGuard.TeaCipherState).Assembly)
            {
                return 2918384L;
            }
            if (!IntegrityGuard.IsTrustedCaller())
            {
                return 2918384L;
            }
            int[] array = new int[4];
            array[3] = 0x44444444;
            array[1] = 0x22222222;
            array[2] = 0x33333333;
            array[0] = 0x11111111;
            int num = this.low;
            int num2 = this.high;
            int num3 = unchecked(-~~-(-~-~~1640531528));
            int num4 = unchecked(-~~-~-~-~-~957401308);
            // Mirrors Encrypt's rounds in reverse order: the halves are updated in the opposite
            // sequence using subtraction, and the running sum counts down.
            for (int i = 0; i != 32; i++)
            {
                num2 -= (num << 4 ^ num >> 5) + num ^ num4 + array[num4 >> 11 & 3];
                num4 -= num3;
                num -= (num2 << 4 ^ num2 >> 5) + num2 ^ num4 + array[num4 & 3];
            }
            // The key words are cleared once used.
            for (int j = 0; j != 4; j++)
            {
                array[j] = 0;
            }
            ulong num5 = (ulong)num2 << 32;
            // The low half is cast to uint so that sign extension does not overwrite the high
            // half.
            num5 |= (uint)num;
            return (long)num5;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Encrypt(long value)
        {
            if (Assembly.GetCallingAssembly() != typeof(IntegrityGuard.TeaCipherState).Assembly)
            {
                return;
            }
            if (!IntegrityGuard.IsTrustedCaller())
            {
                return;
            }
            int[] array = new int[4];
            array[1] = 0x22222222;
            array[0] = 0x11111111;
            array[2] = 0x33333333;
            array[3] = 0x44444444;
            int num = unchecked(-~~-~-(-~-~~1640531527));
            // Splits the value into its low and high 32-bit halves, the same split Decrypt joins
            // back together.
            int num2 = (int)value;
            int num3 = (int)(value >> 32);
            int num4 = 0;
            for (int i = 0; i != 32; i++)
            {
                num2 += (num3 << 4 ^ num3 >> 5) + num3 ^ num4 + array[num4 & 3];
                num4 += num;
                num3 += (num2 << 4 ^ num2 >> 5) + num2 ^ num4 + array[num4 >> 11 & 3];
            }
            for (int j = 0; j != 4; j++)
            {
                array[j] = 0;
            }
            this.low = num2;
            this.high = num3;
        }

        private int low;
        private int high;
    }

    /// <summary>
    /// Wrapping int mixes used by the seed mixers. Subtracting a bitwise complement ~c is the same
    /// as adding c + 1.
    /// </summary>
    private static class MixingOps
    {
        internal static int BlendLeft(int first, int second)
        {
            return first ^ (second - unchecked(-~~-~-(-~-~~-1399568816)));
        }

        internal static int BlendRight(int first, int second)
        {
            int num = first - ~unchecked(-~-(-~~-(-~~-866639859)));
            return num ^ (second + unchecked(-~-~~-(-~~-1422732270)));
        }

        internal static int BlendFold(int first, int second)
        {
            int num = second - ~unchecked(-(-~~-(-~~-~-792242909)));
            return first ^ (num ^ (first - second));
        }
    }

    private sealed class SeedMixerT
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int SeedMixT()
        {
            // Calls both SeedMixV and SeedMixU, and SeedMixV calls SeedMixU again, so the U and X
            // values are computed more than once per seed.
            return IntegrityGuard.MixingOps.BlendRight(IntegrityGuard.MixingOps.BlendRight(IntegrityGuard.SeedMixerV.SeedMixV(), IntegrityGuard.MixingOps.BlendLeft(IntegrityGuard.GetMetadataToken(typeof(IntegrityGuard.SeedMixerT)), IntegrityGuard.SeedMixerU.SeedMixU())), IntegrityGuard.GetMetadataToken(typeof(IntegrityGuard.SeedMixerW)));
        }
    }

    private sealed class SeedMixerU
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int SeedMixU()
        {
            return IntegrityGuard.MixingOps.BlendLeft(IntegrityGuard.GetMetadataToken(typeof(IntegrityGuard.SeedMixerV)), IntegrityGuard.GetMetadataToken(typeof(IntegrityGuard.SeedMixerX)) ^ IntegrityGuard.MixingOps.BlendRight(IntegrityGuard.GetMetadataToken(typeof(IntegrityGuard.SeedMixerU)), IntegrityGuard.MixingOps.BlendFold(IntegrityGuard.GetMetadataToken(typeof(IntegrityGuard.SeedMixerW)), IntegrityGuard.SeedMixerX.SeedMixX())));
        }
    }

    private sealed class SeedMixerV
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int SeedMixV()
        {
            return unchecked(IntegrityGuard.MixingOps.BlendFold(IntegrityGuard.MixingOps.BlendLeft(IntegrityGuard.SeedMixerU.SeedMixU() ^ ~-~-(-~~-~-527758449), IntegrityGuard.GetMetadataToken(typeof(IntegrityGuard.SeedMixerX))), IntegrityGuard.MixingOps.BlendRight(IntegrityGuard.GetMetadataToken(typeof(IntegrityGuard.SeedMixerQ)) ^ IntegrityGuard.GetMetadataToken(typeof(IntegrityGuard.SeedMixerW)), -~-~~-(-~~-511709333))));
        }
    }

    private sealed class SeedMixerW
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int SeedMixW()
        {
            return IntegrityGuard.MixingOps.BlendLeft(IntegrityGuard.GetMetadataToken(typeof(IntegrityGuard.SeedMixerW)), IntegrityGuard.MixingOps.BlendFold(IntegrityGuard.MixingOps.BlendRight(IntegrityGuard.GetMetadataToken(typeof(IntegrityGuard.SeedMixerT)), IntegrityGuard.GetMetadataToken(typeof(IntegrityGuard.SeedMixerQ))), IntegrityGuard.MixingOps.BlendFold(IntegrityGuard.GetMetadataToken(typeof(IntegrityGuard.SeedMixerV)) ^ unchecked(-~~-~-~-~-1870819753), IntegrityGuard.SeedMixerT.SeedMixT())));
        }
    }

    private sealed class SeedMixerX
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int SeedMixX()
        {
            // End of the chain: it combines only the metadata tokens of the mixer types and calls
            // no other mixer.
            return IntegrityGuard.MixingOps.BlendFold(IntegrityGuard.GetMetadataToken(typeof(IntegrityGuard.SeedMixerX)), IntegrityGuard.MixingOps.BlendLeft(IntegrityGuard.GetMetadataToken(typeof(IntegrityGuard.SeedMixerQ)), IntegrityGuard.MixingOps.BlendRight(IntegrityGuard.GetMetadataToken(typeof(IntegrityGuard.SeedMixerU)), IntegrityGuard.MixingOps.BlendFold(IntegrityGuard.GetMetadataToken(typeof(IntegrityGuard.SeedMixerV)), IntegrityGuard.MixingOps.BlendLeft(IntegrityGuard.GetMetadataToken(typeof(IntegrityGuard.SeedMixerT)), IntegrityGuard.GetMetadataToken(typeof(IntegrityGuard.SeedMixerW)))))));
        }
    }
}
