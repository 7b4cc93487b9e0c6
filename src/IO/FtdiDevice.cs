/*
 * Wraps one FTDI chip, chosen by its position in the driver's device list, around one native
 * handle that Open fills and every later call uses. Open must come first. Send, Receive, Flush,
 * the line settings and the EEPROM read and write then act on that handle until Close. Each driver
 * call's status is handed to Ftd2xx.Assert. The EEPROM methods copy between the driver's flat
 * record, with its unmanaged string buffers, and two managed objects: one for shared fields and
 * one for FT232R-specific fields. The string buffers are freed whatever happens. GetDeviceList is
 * static and needs no open device.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using FT_HANDLE = System.IntPtr;

namespace Selvinex.IO
{
    using FtDeviceEeprom = Selvinex.Wrapping.Ftd2xxEepromData;

    /// <summary>
    /// A wrapper class for a FTDI port.
    /// </summary>
    public class FtdiDevice
    {
        /// <summary>
        /// The FTDI vendor ID.
        /// </summary>
        public const ushort FTDI_VID = 0x0403;

        /// <summary>
        /// The device index.
        /// </summary>
        public byte Index { get; private set; }

        /// <summary>
        /// Represents a device of FT232H chip with certain index.
        /// </summary>
        /// <param name="index">The chip index.</param>
        public FtdiDevice(byte index)
        {
            // The index is only stored here. Nothing is opened or checked until Open.
            Index = index;
        }

        /// <summary>
        /// Opens the device for communication by the host computer.
        /// </summary>
        /// <returns>The device summary ot the opened device.</returns>
        public FtdiDeviceSummary Open()
        {
            // The list is taken first so that the returned summary describes the same position
            // that FT_Open uses. Index must be below the number of listed devices for the lookup
            // at the end to succeed.
            FtdiDeviceSummary[] summaries = GetDeviceList();

            // The handle written here is kept in the field and reused by every other instance
            // method until Close.
            Wrapping.Ftd2xx.Assert(Wrapping.Ftd2xx.FT_Open(Index, out handle));

            return summaries[Index];
        }

        /// <summary>
        /// Closes the device.
        /// </summary>
        public void Close()
        {
            // The handle field keeps its value after closing, so Open must run again before any
            // further calls.
            Wrapping.Ftd2xx.Assert(Wrapping.Ftd2xx.FT_Close(handle));
        }

        /// <summary>
        /// Clears all data in the receive and transmit device buffers.
        /// </summary>
        public void Flush()
        {
            Wrapping.Ftd2xx.Assert(Wrapping.Ftd2xx.FT_Purge(handle, 3u));
        }

        /// <summary>
        /// Sends data to a connected device.
        /// </summary>
        /// <param name="data">The data to be transmitted.</param>
        public void Send(byte[] data)
        {
            // The whole array is passed in one call with its full length. data must not be null,
            // because its Length is read.
            Wrapping.Ftd2xx.Assert(Wrapping.Ftd2xx.FT_Write(handle, data, data.Length, out uint count));
        }

        /// <summary>
        /// Receives data from a connected device.
        /// </summary>
        /// <param name="data">The received data.</param>
        /// <param name="limit">The maximum number of consequent sequential bytes to be read.</param>
        /// <returns>True if data were received within a given timeout.</returns>
        public bool Receive(int limit, out byte[] data)
        {
            data = null;

            // Only bytes already waiting in the driver's receive queue are read, so the read below
            // is sized to what is available rather than to the limit.
            Wrapping.Ftd2xx.Assert(Wrapping.Ftd2xx.FT_GetQueueStatus(handle, out uint count));

            // Example: with 10 bytes queued and a limit of 4, count becomes 4 and the other 6 stay
            // queued for the next call. A limit of 0 gives count 0 and no read. A negative limit
            // converts to a large unsigned value and caps nothing.
            count = Math.Min(count, (uint)limit);

            if (count > 0)
            {
                data = new byte[count];

                Wrapping.Ftd2xx.Assert(Wrapping.Ftd2xx.FT_Read(handle, data, (uint)data.Length, out count));

                // A read that returns fewer bytes than requested is trimmed to the bytes actually
                // received. A read of zero bytes counts as no data, so callers never see unfilled
                // tail bytes.
                if (count == 0) { data = null; }
                else if (count < (uint)data.Length) { data = Common.Bytes.Extract(data, 0, (int)count); }
            }

            // False means data is null: nothing was queued, the limit was zero, or the read
            // returned nothing.
            return data != null;
        }

        /// <summary>
        /// Sets the communication parameters of the device.
        /// </summary>
        public void SetCommunicationParameters(uint rate, byte bits, byte stop, byte parity, uint read, uint write)
        {
            // Rate, data characteristics and timeouts are applied in that order, each as its own
            // driver call. read and write are the timeout values passed to FT_SetTimeouts.
            Wrapping.Ftd2xx.Assert(Wrapping.Ftd2xx.FT_SetBaudRate(handle, rate));
            Wrapping.Ftd2xx.Assert(Wrapping.Ftd2xx.FT_SetDataCharacteristics(handle, bits, stop, parity));
            Wrapping.Ftd2xx.Assert(Wrapping.Ftd2xx.FT_SetTimeouts(handle, read, write));
        }

        /// <summary>
        /// Reads EEPROM.
        /// </summary>
        public void ReadEepromFT232R(out FtdiDeviceCommonEeprom common, out FtdiDeviceExtensionFT232R extension)
        { 
            // The same signature and version values are set here and in WriteEepromFT232R, so keep
            // the two in step if either changes.
            FtDeviceEeprom data = new FtDeviceEeprom { Signature1 = 0x00000000, Signature2 = 0xFFFFFFFF, Version = 0x00000002 };

            try
            {
                // The driver fills these unmanaged buffers of 32, 16, 64 and 16 bytes. They are
                // read back below as ANSI strings and released in the finally block even when the
                // read fails.
                data.Manufacturer   = Marshal.AllocHGlobal(32);
                data.ManufacturerID = Marshal.AllocHGlobal(16);
                data.Description    = Marshal.AllocHGlobal(64);
                data.SerialNumber   = Marshal.AllocHGlobal(16);

                Wrapping.Ftd2xx.Assert(Wrapping.Ftd2xx.FT_EE_Read(handle, ref data));

                // Numeric flags become booleans through Convert.ToBoolean, so any nonzero value
                // reads as true, not only 1.
                common = new FtdiDeviceCommonEeprom
                {
                    VendorIdentifier  = data.VendorID,
                    ProductIdentifier = data.ProductID,

                    ManufacturerName       = Marshal.PtrToStringAnsi(data.Manufacturer),
                    ManufacturerIdentifier = Marshal.PtrToStringAnsi(data.ManufacturerID),
                    DeviceName             = Marshal.PtrToStringAnsi(data.Description),
                    SerialNumber           = Marshal.PtrToStringAnsi(data.SerialNumber),

                    MaximumPower   = data.MaxPower,
                    PlugAndPlay    = Convert.ToBoolean(data.PnP),
                    SelfPowered    = Convert.ToBoolean(data.SelfPowered),
                    RemoteWakeup   = Convert.ToBoolean(data.RemoteWakeup),

                };

                // Only the flag fields are converted. EndpointSize and the five CBus values are
                // copied unchanged as raw values.
                extension = new FtdiDeviceExtensionFT232R
                {
                    UseExternalOscillator = Convert.ToBoolean(data.UseExtOsc),
                    HighDriveIO =           Convert.ToBoolean(data.HighDriveIOs),

                    EndpointSize = data.EndpointSize,

                    PullDownEnabled     = Convert.ToBoolean(data.PullDownEnableR),
                    SerialNumberEnabled = Convert.ToBoolean(data.SerNumEnableR),

                    InvertTXD = Convert.ToBoolean(data.InvertTXD),
                    InvertRXD = Convert.ToBoolean(data.InvertRXD),
                    InvertRTS = Convert.ToBoolean(data.InvertRTS),
                    InvertCTS = Convert.ToBoolean(data.InvertCTS),
                    InvertDTR = Convert.ToBoolean(data.InvertDTR),
                    InvertDSR = Convert.ToBoolean(data.InvertDSR),
                    InvertDCD = Convert.ToBoolean(data.InvertDCD),
                    InvertRI = Convert.ToBoolean(data.InvertRI),

                    CBus0 = data.Cbus0,
                    CBus1 = data.Cbus1,
                    CBus2 = data.Cbus2,
                    CBus3 = data.Cbus3,
                    CBus4 = data.Cbus4,

                    UseVCP = Convert.ToBoolean(data.RIsD2XX)
                };
            }
            finally
            {
                // If an allocation above threw, the pointers after it are still zero, and
                // FreeHGlobal does nothing for a zero pointer.
                Marshal.FreeHGlobal(data.Manufacturer);
                Marshal.FreeHGlobal(data.ManufacturerID);
                Marshal.FreeHGlobal(data.Description);
                Marshal.FreeHGlobal(data.SerialNumber);
            }
        }

        /// <summary>
        /// Writes EEPROM.
        /// </summary>
        public void WriteEepromFT232R(FtdiDeviceCommonEeprom common, FtdiDeviceExtensionFT232R extension)
        {
            // Every field is filled from the two objects before the single FT_EE_Program call
            // below.
            FtDeviceEeprom data = new FtDeviceEeprom { Signature1 = 0x00000000, Signature2 = 0xFFFFFFFF, Version = 0x00000002 };

            try
            {
                data.VendorID  = common.VendorIdentifier;
                data.ProductID = common.ProductIdentifier;

                // StringToHGlobalAnsi copies each string into new unmanaged memory, which only the
                // finally block releases.
                data.Manufacturer   = Marshal.StringToHGlobalAnsi(common.ManufacturerName);
                data.ManufacturerID = Marshal.StringToHGlobalAnsi(common.ManufacturerIdentifier);
                data.Description    = Marshal.StringToHGlobalAnsi(common.DeviceName);
                data.SerialNumber   = Marshal.StringToHGlobalAnsi(common.SerialNumber);

                data.MaxPower     = common.MaximumPower;
                // Booleans become 1 or 0: as 16-bit values for the common flags and as bytes for
                // the FT232R flags.
                data.PnP          = Convert.ToUInt16(common.PlugAndPlay);
                data.SelfPowered  = Convert.ToUInt16(common.SelfPowered);
                data.RemoteWakeup = Convert.ToUInt16(common.RemoteWakeup);

                data.UseExtOsc    = Convert.ToByte(extension.UseExternalOscillator);
                data.HighDriveIOs = Convert.ToByte(extension.HighDriveIO);

                data.EndpointSize = extension.EndpointSize;

                data.PullDownEnableR = Convert.ToByte(extension.PullDownEnabled);
                data.SerNumEnableR   = Convert.ToByte(extension.SerialNumberEnabled);

                data.InvertTXD = Convert.ToByte(extension.InvertTXD);
                data.InvertRXD = Convert.ToByte(extension.InvertRXD);
                data.InvertRTS = Convert.ToByte(extension.InvertRTS);
                data.InvertCTS = Convert.ToByte(extension.InvertCTS);
                data.InvertDTR = Convert.ToByte(extension.InvertDTR);
                data.InvertDSR = Convert.ToByte(extension.InvertDSR);
                data.InvertDCD = Convert.ToByte(extension.InvertDCD);
                data.InvertRI  = Convert.ToByte(extension.InvertRI);

                data.Cbus0 = extension.CBus0;
                data.Cbus1 = extension.CBus1;
                data.Cbus2 = extension.CBus2;
                data.Cbus3 = extension.CBus3;
                data.Cbus4 = extension.CBus4;

                data.RIsD2XX = Convert.ToByte(extension.UseVCP);

                // Nothing reaches the chip before this call, so a failure while the record is
                // being filled leaves the EEPROM unchanged.
                Wrapping.Ftd2xx.Assert(Wrapping.Ftd2xx.FT_EE_Program(handle, ref data));
            }
            finally
            {
                Marshal.FreeHGlobal(data.Manufacturer);
                Marshal.FreeHGlobal(data.ManufacturerID);
                Marshal.FreeHGlobal(data.Description);
                Marshal.FreeHGlobal(data.SerialNumber);
            }
        }

        /// <summary>
        /// Retrives a list of all the devices connected to the host computer.
        /// </summary>
        /// <returns>The list of devices.</returns>
        public static FtdiDeviceSummary[] GetDeviceList()
        {
            List<FtdiDeviceSummary> list = new List<FtdiDeviceSummary>();

            // FT_CreateDeviceInfoList builds the driver's list and reports a count.
            // FT_GetDeviceInfoList then overwrites count, and that second value bounds the loop.
            Wrapping.Ftd2xx.Assert(Wrapping.Ftd2xx.FT_CreateDeviceInfoList(out uint count));

            Wrapping.Ftd2xx.Assert(Wrapping.Ftd2xx.FT_GetDeviceInfoList(out Wrapping.Ftd2xxDeviceList data, out count));

            for (int i = 0; i < count; i++)
            {
                // Index is the loop position, the same index that the constructor and FT_Open
                // take, and positions past 255 wrap when cast to byte. Id holds the vendor ID in
                // its upper 16 bits and the product ID in the lower 16: an Id of 0x04036001 gives
                // Vid 0x0403, the FTDI_VID value, and Pid 0x6001.
                FtdiDeviceSummary item = new FtdiDeviceSummary()
                {
                    Index = (byte)(i),
                    Vid   = (ushort)(data.Devices[i].Id >> 16),
                    Pid   = (ushort)(data.Devices[i].Id & 0xFFFF),
                    Chip = data.Devices[i].Chip.ToString(),
                    Serial = data.Devices[i].Serial,
                    Description = data.Devices[i].Description
                };

                list.Add(item);
            }

            return list.ToArray();
        }

        /// <summary>
        /// Stays zero until Open assigns it. Every instance method except the constructor and Open
        /// passes it to the driver.
        /// </summary>
        private FT_HANDLE handle;
    }
}
