/*
 * Request flags for SHGetFileInfo.
 */
using System;
namespace Selvinex.Wrapping
{
    [Flags]
    public enum Shell32FileInfoFlags : uint
    {
        /// <summary>
        /// LargeIcon is zero, so it is chosen by leaving SmallIcon clear, and HasFlag(LargeIcon) is
        /// always true.
        /// </summary>
        LargeIcon = 0,
        SmallIcon = 1,
        OpenIcon = 2,
        ShellIconSize = 4,
        PIDL = 8,
        UseFileAttributes = 16,
        AddOverlays = 32,
        OverlayIndex = 64,
        Icon = 256,
        DisplayName = 512,
        TypeName = 1024,
        Attributes = 2048,
        IconLocation = 4096,
        ExeType = 8192,
        SysIconIndex = 16384,
        LinkOverlay = 32768,
        Selected = 65536,
        SpecifiedAttributes = 131072,
    }
}
