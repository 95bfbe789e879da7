/*
 * Declares byte-packed structures laid out in declaration order without alignment padding, so each
 * marshalled size is the plain sum of its field sizes.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// With Pack=1, NextGadget starts at byte offset 4, right after Magic and Version.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack=1)]
internal struct DiskObject
{
    public ushort Magic;
    public ushort Version;
    public uint NextGadget;
    public short Left;
    public short Top;
    public ushort Width;
    public ushort Height;
    public ushort Flags;
    public ushort ActivationFlags;
    public ushort GadgetType;
    public uint GadgetRender;
    public uint SelectRender;
    public uint Text;
    public uint MutualExclude;
    public uint SpecialInfo;
    public ushort GadgetId;
    public uint UserData;
    public byte Type;
    public byte PadByte;
    public uint DefaultTool;
    public uint ToolTypes;
    public int CurrentX;
    public int CurrentY;
    public uint DrawerData;
    public uint ToolWindow;
    public uint StackSize;
}

[StructLayout(LayoutKind.Sequential, Pack=1)]
internal struct SectionEntry
{
    public uint Offset;
    public uint Length;
}

/// <summary>
/// Marshalled size is 10 bytes: a 4-byte uint, four single bytes and a 2-byte ushort.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack=1)]
internal struct IconMetadata
{
    public uint Timestamp;
    public byte Flags1;
    public byte Flags2;
    public byte Category;
    public byte Priority;
    public ushort DataLength;
}

/// <summary>
/// Totals 20 bytes; without packing, the uint after Flags would move from offset 10 to a 4-byte
/// boundary.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack=1)]
internal struct GadgetLayout
{
    public short Left;
    public short Top;
    public ushort Width;
    public ushort Height;
    public ushort Flags;
    public uint ImageData;
    public byte Depth;
    public byte PlaneCount;
    public uint PlanePick;
}

/// <summary>
/// Marshalled size is 14 bytes: 4 for ImageData, 6 single bytes, then 2 each for Width and Height.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack=1)]
internal struct ImageHeader
{
    public uint ImageData;
    public byte Depth;
    public byte PlaneCount;
    public byte PlanePick;
    public byte OnOffPlane;
    public byte Flags;
    public byte Reserved;
    public ushort Width;
    public ushort Height;
}
