/*
 * Opens a WinUSB device from its interface path, reads its device and string descriptors, picks
 * one bulk IN and one bulk OUT pipe, and moves raw bytes over them. The constructor only parses
 * the path, so Open must succeed before Send, Receive or Flush. Open(true) starts the inherited
 * thread running ExecuteTask, which fills the shared buffer under lock(buffer). While that thread
 * runs, Receive drains the buffer; otherwise it reads the pipe directly. Close stops the thread
 * before freeing the handles it reads from.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using Selvinex.Common;
using Selvinex.Wrapping;

namespace Selvinex.IO
{
    public class WinUsbPipe : Common.TaskThread
    {
        internal const string DEVICE_PREFIX = "DEV";

        private const uint GENERIC_READ_WRITE = 0xC0000000u;
        private const uint OPEN_EXISTING = 3u;
        private const uint FILE_FLAG_OVERLAPPED = 0x40000000u;
        private const int INVALID_HANDLE_VALUE = -1;
        private const int ERROR_DEV_NOT_EXIST = 55;
        private const int ERROR_SEM_TIMEOUT = 121;
        private const int ERROR_PIPE_NOT_CONNECTED = 233;
        private const byte DESCRIPTOR_TYPE_DEVICE = 1;
        private const byte DESCRIPTOR_TYPE_STRING = 3;

        public string Path { get; private set; }

        public ushort Vid { get; private set; }

        public ushort Pid { get; private set; }

        public string Unique { get; private set; }

        public Guid Guid { get; private set; }

        private readonly byte[] buffer = new byte[4096];
        /// <summary>
        /// Count of valid bytes at the front of buffer, written by the reader thread and consumed
        /// by Receive, always under lock(buffer).
        /// </summary>
        private int charge;

        private IntPtr device;
        private IntPtr usb;

        private WinusbPipeInformation output;
        private WinusbPipeInformation input;

        public WinUsbPipe(string path)
        {
            var parts = (Path = path).Split('#');
            Vid = UInt16.Parse(parts[1].Substring(parts[1].IndexOf("VID_", StringComparison.InvariantCultureIgnoreCase) + 4, 4), NumberStyles.HexNumber);
            Pid = UInt16.Parse(parts[1].Substring(parts[1].IndexOf("PID_", StringComparison.InvariantCultureIgnoreCase) + 4, 4), NumberStyles.HexNumber);
            Unique = parts[2];
            Guid = Guid.Parse(parts[3]);
        }

        public override string ToString()
        {
            return Path;
        }

        protected override void ExecuteTask()
        {
            charge = 0;
            // Sized to one packet of the IN pipe, so Open must have found that pipe before the
            // thread starts.
            var rx = new byte[input.MaxPacketSize];
            while (!Terminating)
            {
                int unit;
                // Free space is computed under the lock. When the buffer is full, unit is 0 and
                // the loop only yields until Receive makes room.
                lock (buffer)
                    unit = Math.Min(buffer.Length - charge, rx.Length);
                if (unit > 0)
                {
                    // Blocks for up to the 200 ms IN timeout set in Open, and reuses unit for the
                    // count actually read.
                    if (Winusb.WinUsb_ReadPipe(usb, input.Id, rx, unit, out unit, IntPtr.Zero))
                    {
                        lock (buffer)
                        {
                            Buffer.BlockCopy(rx, 0, buffer, charge, unit);
                            charge += unit;
                        }
                    }
                    else
                    {
                        // A timeout just means no data arrived, so the loop reads again at once.
                        // Any other error backs off for 100 ms rather than spinning.
                        switch (Marshal.GetLastWin32Error())
                        {
                            default:
                                Thread.Sleep(100);
                                break;

                            case ERROR_SEM_TIMEOUT:
                                break;
                        }
                    }
                }
                else
                {
                    Thread.Sleep(0);
                }
            }
        }

        public WinUsbPipeDeviceSummary Open(bool launch)
        {
            var path = Path;
            // A Unique such as "DEV2" selects the third path that ListDevices returns for Guid.
            // Too few devices gives ERROR_DEV_NOT_EXIST. Any other Unique opens Path as given.
            if (Unique.StartsWith(DEVICE_PREFIX) && Byte.TryParse(Unique.Substring(DEVICE_PREFIX.Length), out var device))
            {
                var list = Common.Utils.ListDevices(Guid, true);
                if (list.Length > device)
                    path = list[device];
                else
                    throw new Win32Exception(ERROR_DEV_NOT_EXIST);
            }
            // WinUSB requires the file to be opened with FILE_FLAG_OVERLAPPED.
            if ((this.device = Kernel32.CreateFile(path, GENERIC_READ_WRITE, 0, IntPtr.Zero, OPEN_EXISTING, FILE_FLAG_OVERLAPPED, IntPtr.Zero)).ToInt32() == INVALID_HANDLE_VALUE)
                throw new Win32Exception(Marshal.GetLastWin32Error());
            // The nested handlers undo setup in reverse order: a failure after WinUsb_Initialize
            // frees the WinUSB handle, then the outer handler closes the file handle.
            try
            {
                if (!Winusb.WinUsb_Initialize(this.device, out usb))
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                try
                {
                    // The device descriptor is read into the receive buffer, which is free to use
                    // here because the reader thread has not started.
                    if (!Winusb.WinUsb_GetDescriptor(usb, DESCRIPTOR_TYPE_DEVICE, 0, 0, buffer, buffer.Length, out int length))
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                    var summary = new WinUsbPipeDeviceSummary()
                    {
                        DeviceDescriptor = (WinusbDeviceDescriptor)Bytes.ToStructure(buffer, typeof(WinusbDeviceDescriptor))
                    };
                    summary.ManufacturerName = GetStringDescriptor(summary.DeviceDescriptor.ManufacturerStringIndex);
                    summary.ProductName = GetStringDescriptor(summary.DeviceDescriptor.ProductStringIndex);
                    summary.SerialNumber = GetStringDescriptor(summary.DeviceDescriptor.SerialStringIndex);
                    if (!Winusb.WinUsb_QueryInterfaceSettings(usb, 0, out WinusbInterfaceDescriptor interfaces))
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                    // Bit 7 of a USB endpoint address marks IN, so an Id below 0x80 is OUT. If
                    // there are several bulk pipes in one direction, the last one found is kept.
                    for (int index = 0; index < interfaces.EndPoints; ++index)
                    {
                        if (Winusb.WinUsb_QueryPipe(usb, 0, (byte)index, out WinusbPipeInformation pipe)
                            && pipe.Type == WinusbPipeType.Bulk)
                        {
                            int wait;
                            if (pipe.Id < 0x80)
                            {
                                output = pipe;
                                wait = 1000;
                            }
                            else
                            {
                                input = pipe;
                                wait = 200;
                            }
                            Winusb.WinUsb_SetPipePolicy(usb, pipe.Id, WinusbPolicyType.PipeTransferTimeout, sizeof(int), BitConverter.GetBytes(wait));
                            Winusb.WinUsb_SetPipePolicy(usb, pipe.Id, WinusbPolicyType.RawIo, sizeof(Byte), BitConverter.GetBytes(true));
                        }
                    }
                    // An unassigned pipe struct keeps Id 0, so this detects a missing direction.
                    if (output.Id == 0 || input.Id == 0)
                        throw new Win32Exception(ERROR_PIPE_NOT_CONNECTED);
                    // Reads until a read fails, normally on the IN timeout, so stale data never
                    // reaches the first Receive.
                    var trash = new byte[input.MaxPacketSize];
                    while (Winusb.WinUsb_ReadPipe(usb, input.Id, trash, trash.Length, out length, IntPtr.Zero)) ;
                    if (launch)
                    {
                        Launch();
                        // Waiting for Running ensures Receive takes the buffered path as soon as
                        // Open returns.
                        while (!Running)
                            Thread.Sleep(0);
                    }
                    return summary;
                }
                catch (Exception e)
                {
                    Winusb.WinUsb_Free(usb);
                    throw e;
                }
            }
            catch (Exception e)
            {
                Kernel32.CloseHandle(this.device);
                throw e;
            }
        }

        public void Close()
        {
            if (Running)
                Terminate(1000);
            Winusb.WinUsb_Free(usb);
            Kernel32.CloseHandle(device);
        }

        public void Flush()
        {
            // Discards pending input up to 255 bytes at a time until nothing is returned. In
            // direct mode that takes one IN timeout.
            while (Receive(Byte.MaxValue, out byte[] data))
                Thread.Sleep(1);
        }

        public void Send(byte[] data)
        {
            int remain = data.Length;
            while (remain > 0)
            {
                // Writes in chunks of at most one packet. For example, 150 bytes with a 64-byte
                // packet go out as 64, 64 and 22. A failed write throws after earlier chunks have
                // already been sent.
                var extract = Bytes.Extract(data, data.Length - remain, Math.Min(remain, (int)output.MaxPacketSize));
                if (!Winusb.WinUsb_WritePipe(usb, output.Id, extract, extract.Length, out int transferred, IntPtr.Zero))
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                remain -= extract.Length;
            }
        }

        public bool Receive(int limit, out byte[] data)
        {
            data = null;
            if (Running)
                lock (buffer)
                {
                    if (charge > 0)
                    {
                        // Takes up to limit bytes from the front and shifts the rest down. With
                        // charge 100 and limit 30, data gets 30 bytes and the remaining 70 move to
                        // offset 0, leaving charge 70.
                        data = Bytes.Extract(buffer, Math.Min(charge, limit));
                        Buffer.BlockCopy(buffer, data.Length, buffer, 0, charge -= data.Length);
                    }
                }
            else
            {
                // A direct read returns at most one packet, capped by limit. A timeout returns
                // false, and any other error throws.
                var raw = new byte[input.MaxPacketSize];
                var unit = Math.Min(raw.Length, limit);
                if (Winusb.WinUsb_ReadPipe(usb, input.Id, raw, unit, out unit, IntPtr.Zero))
                    data = Bytes.Extract(raw, unit);
                else
                {
                    switch (Marshal.GetLastWin32Error())
                    {
                        case ERROR_SEM_TIMEOUT:
                            break;

                        default:
                            throw new Win32Exception(Marshal.GetLastWin32Error());
                    }
                }
            }
            return data != null;
        }

        public string GetStringDescriptor(byte index)
        {
            if (index == 0)
                return String.Empty;
            var temp = new byte[byte.MaxValue];
            // String index 0 returns the language ID list, and its first ID at bytes 2–3 is used
            // for the real request. The two header bytes are then skipped before decoding UTF-16.
            if (Winusb.WinUsb_GetDescriptor(usb, DESCRIPTOR_TYPE_STRING, 0, 0, temp, temp.Length, out int length)
                && Winusb.WinUsb_GetDescriptor(usb, DESCRIPTOR_TYPE_STRING, index, BitConverter.ToUInt16(temp, 2), temp, temp.Length, out length))
                return Strings.FromUnicode(temp, 2, length - 2);
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }
    }
}
