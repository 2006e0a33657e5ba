/*
 * Interop types for the TWAIN scanning API: enums for data groups, container types, condition and
 * return codes, item types and capability ids, plus sequential structs packed to 2 bytes. Their
 * fields keep the declared order and are aligned to no more than 2 bytes. TwainCommand is public,
 * unlike the rest, and holds the application's own result of handling a window message.
 */
using System;
using System.Runtime.InteropServices;

namespace TwainLib
{
    #region Data Groups

    /// <summary>
    /// The members are single bits, so they combine: Control | Image is 3.
    /// </summary>
    [Flags]
    internal enum TwDG : short
    {
        Control = 0x0001,
        Image = 0x0002,
        Audio = 0x0004
    }
    #endregion

    #region Common Structures
    /// <summary>
    /// With Pack = 2, Message follows EventPtr without extra padding, so the struct is 6 bytes in a
    /// 32-bit process and 10 bytes in a 64-bit one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    internal struct TwEvent
    {
        public IntPtr EventPtr;
        public short Message;
    }

    #endregion

    #region Capability Operations and Structures

    internal enum TwOn : short
    {
        One    = (short) 5,
        Range  = (short) 6,
        Enum   = (short) 4,
        Array  = (short) 3,
        DontCare = (short) -1
    }

    #endregion

    #region Constants, Enumerations & Identities

    internal enum TwCC : short
    {
        /// <summary>
        /// Bummer through OperationError count on from 0 to 5 and BadCap is 6. BadProtocol then
        /// jumps to 9, so 7 and 8 are unused, and the rest run from BadValue 10 to
        /// CheckDeviceOnline 23.
        /// </summary>
        Success = 0,
        Bummer,
        LowMemory,
        NoDS,
        MaxConnections,
        OperationError,
        BadCap,
        BadProtocol = 9,
        BadValue,
        SeqError,
        BadDest,
        CapUnsupported,
        CapBadOperation,
        CapSeqError,
        Denied,
        FileExists,
        FileNotFound,
        NotEmpty,
        PaperJam,
        PaperDoubleFeed,
        FileWriteError,
        CheckDeviceOnline
    }

    internal enum TwRC : short
    {
        Success = 0x0000,
        Failure = 0x0001,
        CheckStatus = 0x0002,
        Cancel = 0x0003,
        DSEvent = 0x0004,
        NotDSEvent = 0x0005,
        XferDone = 0x0006,
        EndOfList = 0x0007,
        InfoNotSupported = 0x0008,
        DataNotAvailable = 0x0009
    }

    #endregion

    #region Data types and corresponding DAT_* values

    internal enum TwType : short
    {
        /// <summary>
        /// Members are listed out of numeric order; only the explicit value matters when a TwType
        /// is marshalled.
        /// </summary>
        Bool = 6,
        Fix32 = 7,
        Frame = 8,
        Int16 = 1,
        Int32 = 2,
        Int8 = 0,
        Str1024 = 13,
        Str128 = 11,
        Str255 = 12,
        Str32 = 9,
        Str512 = 14,
        Str64 = 10,
        UInt16 = 4,
        UInt32 = 5,
        UInt8 = 3
    }

    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    internal struct TwVersion
    {
        public short  MajorNum;
        public short  MinorNum;
        public short  Language;
        public short  Country;

        /// <summary>
        /// Info occupies a fixed 34-character inline buffer, which makes the struct 8 + 34 = 42
        /// bytes with the default ANSI character set. Longer text is cut to 33 characters plus the
        /// terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 34)]
        public string Info;                        /* e.g. "1.0b3 Beta release" */
    }
    #endregion

    #region Application-Defined Constants

    public enum TwainCommand
	{
		Not				= -1,
		Null			= 0,
		TransferReady	= 1,
		CloseRequest	= 2,
		CloseOk			= 3,
		DeviceEvent		= 4
	}

    #endregion

    #region Capability constants

    internal enum TwCap : short
    {
        XferCount   = 0x0001,
        ICompression= 0x0100,
        IPixelType  = 0x0101,
        IUnits      = 0x0102,			/* Units of measure (TWUN_) */
        IXferMech   = 0x0103
    }

    #endregion

}
