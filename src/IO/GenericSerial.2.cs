using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

using Selvinex.Common;
using Selvinex.Wrapping;


namespace Selvinex.IO
{
    /// <summary>
    /// Serial port opened through the Win32 API in overlapped mode, using the fixed framing 8 data
    /// bits, no parity, one stop bit.
    /// </summary>
    public class GenericSerial : SerialPort
    {
        public const CommunicationPortInterfaceVendor INTERFACE_VENDOR = CommunicationPortInterfaceVendor.Generic;

        const string COM_PREFIX = "COM";

        IntPtr handle;

        public byte Com { get; private set; }
        NativeOverlapped write = new NativeOverlapped();
        NativeOverlapped read = new NativeOverlapped();

        public GenericSerial(byte com, SerialPortBaudRate rate) : base(CommunicationPortInterfaceVendor.Generic, COM_PREFIX + com, rate) { Com = com; }

        public static bool TryParse(string s, out GenericSerial result)
        {
            result = null;

            byte com;

            SerialPortBaudRate rate;

            var word = Strings.GetWords(s);
            // Expects exactly four words, for example "Serial Generic COM3 @<rate>". Any mismatch,
            // or a COM number above 255, leaves result null.
            if(word.Length == 4 && word[0] == CommunicationPortInterfaceType.Serial.ToString() && word[1] == INTERFACE_VENDOR.ToString() && word[2].StartsWith(COM_PREFIX) && Byte.TryParse(word[2].Substring(COM_PREFIX.Length), out com) && word[3].StartsWith("@") && System.Enum.TryParse<SerialPortBaudRate>(word[3].Substring("@".Length), out rate)) result = new GenericSerial(com, rate);

            return (result != null);
        }

        protected override void OpenPort()
        {
            // The \\.\ prefix is required to open COM ports numbered above 9.
            handle = Kernel32.CreateFile(@"\\.\" + Channel, Kernel32.GENERIC_READ | Kernel32.GENERIC_WRITE, 0, IntPtr.Zero, Kernel32.OPEN_EXISTING, Kernel32.FILE_FLAG_OVERLAPPED, IntPtr.Zero);
            if(handle.ToInt32() != Kernel32.INVALID_HANDLE_VALUE)
            {
                var dcb = new Kernel32Dcb();
                if(Kernel32.GetCommState(handle, ref dcb))
                {
                    dcb.BaudRate = (uint)Rate;
                    dcb.ByteSize = 8;
                    dcb.StopBits = Kernel32.ONESTOPBIT;
                    dcb.Parity = Kernel32.NOPARITY;
                    dcb.Flags = Kernel32.DCB_BINARY;

                    var timeouts = new Kernel32CommTimeouts();

                    // All-zero timeouts are applied, and only the arrival of received characters
                    // is watched. Any failing step falls through and closes the handle.
                    if(Kernel32.SetCommState(handle, ref dcb) && Kernel32.SetCommTimeouts(handle, ref timeouts) && Kernel32.SetCommMask(handle, Kernel32.EV_RXCHAR)) return;
                }

                // The error code is read before CloseHandle, which could otherwise overwrite it.
                int error = Marshal.GetLastWin32Error();

                Kernel32.CloseHandle(handle);

                throw new Win32Exception(error);
            }
            else throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        protected override void ClosePort()
        {
            uint read;
            var status = new Kernel32CommStat();
            // Pending line errors are cleared before closing, and the result is ignored.
            Kernel32.ClearCommError(handle, out read, out status);

            Kernel32.CloseHandle(handle);
        }

        protected override void FlushPort()
        {
            Kernel32.FlushFileBuffers(handle);

            Kernel32.PurgeComm(handle, Kernel32.PURGE_TXABORT | Kernel32.PURGE_TXCLEAR | Kernel32.PURGE_RXABORT | Kernel32.PURGE_RXCLEAR);
        }

        protected override void SendData(byte[] data)
        {
            uint tx;
            var status = new Kernel32CommStat();
            // Line errors are cleared first, since a pending error can block further transfers
            // until it is cleared.
            if(!Kernel32.ClearCommError(handle, out tx, out status)) throw new Win32Exception(Marshal.GetLastWin32Error());

            uint write;
            // As in ReceiveData, the buffer is pinned and the overlapped structure kept on the
            // stack until the operation has completed.
            var overlapped = this.write;
            var pin = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                if(!Kernel32.WriteFile(handle, data, (uint)data.Length, out write, ref overlapped))
                {
                    if(Marshal.GetLastWin32Error() != Kernel32.ERROR_IO_PENDING) throw new Win32Exception(Marshal.GetLastWin32Error());

                    // A pending write is waited on to completion, so SendData returns only after the
                    // bytes have been handed off.
                    if(!Kernel32.GetOverlappedResult(handle, ref overlapped, out write, true)) throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
            finally
            {
                pin.Free();
                this.write = overlapped;
            }
        }

        protected override void ReceiveData(int limit, out byte[] data)
        {
            data = null;

            uint rx;
            var status = new Kernel32CommStat();
            if(!Kernel32.ClearCommError(handle, out rx, out status)) throw new Win32Exception(Marshal.GetLastWin32Error());

            // Reads only what is already queued, capped at limit. When nothing is queued, data
            // stays null and the call does not block.
            var read = Math.Min(status.InQueue, (uint)limit);
            if(read > 0)
            {
                data = new byte[read];
                // The buffer is pinned and the overlapped structure kept on the stack until the
                // operation has completed, so neither can be moved while the driver uses them.
                var overlapped = this.read;
                var pin = GCHandle.Alloc(data, GCHandleType.Pinned);
                try
                {
                    if(!Kernel32.ReadFile(handle, data, (uint)data.Length, out read, ref overlapped))
                    {
                        if(Marshal.GetLastWin32Error() != Kernel32.ERROR_IO_PENDING) throw new Win32Exception(Marshal.GetLastWin32Error());

                        if(!Kernel32.GetOverlappedResult(handle, ref overlapped, out read, true)) throw new Win32Exception(Marshal.GetLastWin32Error());
                    }
                }
                finally
                {
                    pin.Free();
                    this.read = overlapped;
                }

                // A short read is trimmed to its real length, and a zero-length read becomes null.
                if(read == 0) data = null;
                else if(read < data.Length) data = Bytes.Extract(data, 0, (int)read);
            }
        }

        public static byte[] Find()
        {
            var task = new GenericSerialScan();
            task.Launch();
            // The scan gets up to 3000 ms. If it does not finish, the initial empty array is
            // returned.
            task.Terminate(3000);

            return task.Result;
        }
    }

    public class GenericSerialScan : TaskThread
    {
        public byte[] Result = new byte[0];

        protected override void ExecuteTask()
        {
            Result = GetAvailable();
        }

        public static byte[] GetAvailable()
        {
            var result = new List<byte>();

            byte com;
            foreach(var port in System.IO.Ports.SerialPort.GetPortNames())
                if(Byte.TryParse(port.Substring("COM".Length), out com))
                    result.Add(com);

            result.Sort();
            return result.ToArray();
        }
    }
}
