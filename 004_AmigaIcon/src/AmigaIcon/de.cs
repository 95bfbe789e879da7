/*
 * Declares three serializable enums whose members have explicit numeric values, so stored or cast
 * numbers map to fixed members.
 */
using System;

namespace AmigaIcon
{
    [Serializable]
    public enum HighlightMode
    {
        Complement = 0x00000004,
        Backfill = 0x00000005,
        Image = 0x00000006
    }

    [Serializable]
    public enum IconVersion
    {
        AmigaOS1x = 0,
        AmigaOS2x = 1
    }

    [Serializable]
    public enum IconType
    {
        /// <summary>
        /// IconType has no member for zero, so default(IconType) is not a named value.
        /// </summary>
        Disk = 0x00000001,
        Drawer = 0x00000002,
        Tool = 0x00000003,
        Project = 0x00000004,
        Trashcan = 0x00000005,
        Device = 0x00000006,
        Kickstart = 0x00000007,
        AppIcon = 0x00000008
    }
}
