/*
 * Binds the Siemens DP-Base calls (CP 5611/5613) that SiemensProfibus and its scan use: start the
 * card, open a user handle and map its process image, set the master mode, read slave parameters
 * and access references, and run DPC1 record reads and writes with their results. Every call
 * returns its error class and fills a DpbaseErrorInfo; Assert throws unless the class is Ok or
 * OkAsync.
 */
using System;
using System.Runtime.InteropServices;
using Selvinex.Common;

namespace Selvinex.Wrapping
{
    public static class Dpbase
    {
        public const string DLL_NAME = "dp_base.dll";

        [DllImport(DLL_NAME, CharSet = CharSet.Ansi)]
        public static extern DpbaseErrorClass DP_start_cp(string cp, string database, out DpbaseErrorInfo info);

        [DllImport(DLL_NAME, CharSet = CharSet.Ansi)]
        public static extern DpbaseErrorClass DP_open(string cp, out IntPtr user, out DpbaseErrorInfo info);

        [DllImport(DLL_NAME)]
        public static extern DpbaseErrorClass DP_get_pointer(IntPtr user, uint timeout, out IntPtr pointer, out DpbaseErrorInfo info);

        [DllImport(DLL_NAME)]
        public static extern DpbaseErrorClass DP_release_pointer(IntPtr user, out DpbaseErrorInfo info);

        [DllImport(DLL_NAME)]
        public static extern DpbaseErrorClass DP_close(IntPtr user, out DpbaseErrorInfo info);

        [DllImport(DLL_NAME)]
        public static extern DpbaseErrorClass DP_set_mode(IntPtr user, DpbaseDpMode mode, out DpbaseErrorInfo info);

        [DllImport(DLL_NAME)]
        public static extern DpbaseErrorClass DP_read_slv_par(IntPtr user, ushort slave, ushort type, ref ushort length, [Out] byte[] data, out DpbaseErrorInfo info);

        [DllImport(DLL_NAME)]
        public static extern DpbaseErrorClass DP_get_cref(IntPtr user, ushort slave, out uint reference, out DpbaseErrorInfo info);

        [DllImport(DLL_NAME)]
        public static extern DpbaseErrorClass DP_ds_read(IntPtr user, ref DpbaseAcyclicMessage message, out DpbaseErrorInfo info);

        [DllImport(DLL_NAME)]
        public static extern DpbaseErrorClass DP_ds_write(IntPtr user, ref DpbaseAcyclicMessage message, out DpbaseErrorInfo info);

        [DllImport(DLL_NAME)]
        public static extern DpbaseErrorClass DP_get_result(IntPtr user, uint timeout, out DpbaseConfirmationType type, ref DpbaseAcyclicMessage message, out DpbaseErrorInfo info);

        /// <summary>
        /// Ok and OkAsync (the answer to DP_ds_read and DP_ds_write) pass.
        /// </summary>
        public static void Assert(DpbaseErrorInfo info)
        {
            if (info.Class != DpbaseErrorClass.Ok && info.Class != DpbaseErrorClass.OkAsync)
                throw new ErrorInfo(Localizer.GetString(info.Class) + " " + Localizer.GetString(info.Code));
        }
    }

    /// <summary>
    /// DPC1 record read or write request and its confirmation.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DpbaseAcyclicMessage
    {
        public const int MAX_DATA = 240;

        public ushort Id;
        public uint Reference;
        public byte Slot;
        public byte Index;
        public byte Length;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_DATA)]
        public byte[] Data;

        /// <summary>
        /// A read request for length bytes.
        /// </summary>
        public DpbaseAcyclicMessage(ushort id, uint reference, byte slot, byte index, byte length)
        {
            Id = id;
            Reference = reference;
            Slot = slot;
            Index = index;
            Length = length;
            Data = new byte[MAX_DATA];
        }

        /// <summary>
        /// A write request carrying data.
        /// </summary>
        public DpbaseAcyclicMessage(ushort id, uint reference, byte slot, byte index, byte[] data)
            : this(id, reference, slot, index, (byte)data.Length)
        {
            Buffer.BlockCopy(data, 0, Data, 0, data.Length);
        }
    }

    /// <summary>
    /// Bus rate codes of the DP-Base process image.
    /// </summary>
    public enum DpbaseBaudRate : byte
    {
        Baud009_6k = 0x00,
        Baud019_2k = 0x01,
        Baud093_75k = 0x02,
        Baud187_5k = 0x03,
        Baud500k = 0x04,
        Baud750k = 0x05,
        Baud1500k = 0x06,
        Baud3000k = 0x07,
        Baud6000k = 0x08,
        Baud12000k = 0x09,
        Baud031_25k = 0x0A,
        Baud045_35k = 0x0B
    }
}
