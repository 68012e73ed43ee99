/*
 * Declares plain data types for native interop: a 32-bit tag enumeration, name and id entries, and
 * two byte-packed structures whose marshalled layout must match native memory. Header and Record
 * use sequential layout with Pack = 1, so field order alone sets each offset, and Record embeds
 * two Bounds values inline.
 */
using System;
using System.Runtime.InteropServices;

namespace App.Interop
{
    /// <summary>
    /// Backed by uint, so None and Maximum are the lowest and highest values a member can hold.
    /// </summary>
    public enum Tag : uint
    {
        None = 0x00000000U,

        AToB0 = 0x41324230U,

        AToB1 = 0x41324231U,

        AToB2 = 0x41324232U,

        BlueColorant = 0x6258595AU,

        BlueTrc = 0x62545243U,

        BToA0 = 0x42324130U,

        BToA1 = 0x42324131U,

        BToA2 = 0x42324132U,

        CalibrationDateTime = 0x63616C74U,

        CharTarget = 0x74617267U,

        ChromaticAdaptation = 0x63686164U,

        Chromaticity = 0x6368726DU,

        Copyright = 0x63707274U,

        ProfileDescription = 0x64657363U,

        MultiLocalizedDescription = 0x6473636DU,

        Maximum = 0xFFFFFFFFU,
    }

    public struct NameEntry
    {
        public string Title;

        public string Path;

        public uint Flags;
    }

    public struct IdEntry
    {
        public uint Id;

        public string Label;

        public uint Length;
    }

    public struct Point3
    {
        public int X;

        public int Y;

        public int Z;
    }

    /// <summary>
    /// No padding is inserted, so reordering or retyping any field shifts every later offset; the
    /// fields sum to 24 + 12 + 20 + 8 + 4 + 12 + 4 + 44 = 128 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Header
    {
        public uint Version;

        public uint Reserved1;

        public uint Reserved2;

        public uint Reserved3;

        public uint Reserved4;

        public uint Reserved5;

        /// <summary>
        /// Marshalled inline as three 32-bit values, 12 bytes, not as a pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.U4)]
        public uint[] Reserved6;

        public uint Reserved7;

        public uint Reserved8;

        public uint Reserved9;

        public uint Reserved10;

        public uint Reserved11;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.U4)]
        public uint[] Reserved12;

        public uint Reserved13;

        public Point3 Origin;

        public uint Reserved14;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 44, ArraySubType = UnmanagedType.U1)]
        public byte[] Payload;
    }

    /// <summary>
    /// Under the default Ansi character set this spans 4 + 16 + 16 + 4 + 32 = 72 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Record
    {
        public uint Kind;

        public Bounds Minimum;

        public Bounds Maximum;

        public uint Flags;

        /// <summary>
        /// Stored inline in 32 characters including the terminating null, so longer text is
        /// truncated.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string Text;
    }

    /// <summary>
    /// Rectangular position coordinates information structure.
    /// </summary>
    public struct Bounds
    {
        /// <summary>
        /// The left position.
        /// </summary>
        public int Left;

        /// <summary>
        /// The top position.
        /// </summary>
        public int Top;

        /// <summary>
        /// The right position.
        /// </summary>
        public int Right;

        /// <summary>
        /// The bottom position.
        /// </summary>
        public int Bottom;
    }
}
