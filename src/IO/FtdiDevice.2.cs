using Selvinex.Common;
using Selvinex.Wrapping;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Selvinex.IO
{
    // doc: http://www.ftdichip.com/Documents/ProgramGuides/D2XX_Programmers_Guide(FT_000071).pdf

    public class FtdiDevice
    {
        // note: the VID might vary depending on which driver it is using

        public const UInt16 FTDI_VID = 0x0403;

        // properties

        public Byte Index { get; private set; }

        // private fields

        private IntPtr handle;

        // methods

        public FtdiDevice(Byte index)
        {
            this.Index = index;
        }

        public FtdiDeviceSummary Open()
        {
            // The list is taken before opening and indexed with the same number passed to FT_Open,
            // so the returned summary assumes the driver list order matches open indexes.
            FtdiDeviceSummary[] summary = FtdiDevice.GetDeviceList();
            Ftd2xx.Assert(Ftd2xx.FT_Open(this.Index, out this.handle));
            return summary[this.Index];
        }

        public void Close()
        {
            // The handle is not cleared, so calls made after Close still pass the old handle.
            Ftd2xx.Assert(Ftd2xx.FT_Close(this.handle));
        }

        public void Flush()
        {
            Ftd2xx.Assert(Ftd2xx.FT_Purge(this.handle, Ftd2xx.FT_PURGE_RX | Ftd2xx.FT_PURGE_TX));
        }

        public void Send(Byte[] data)
        {
            UInt32 bytes;

            // The count actually written is ignored, so a short write is not reported.
            Ftd2xx.Assert(Ftd2xx.FT_Write(this.handle, data, data.Length, out bytes));
        }

        public Boolean Receive(Int32 limit, out Byte[] data)
        {
            data = null; UInt32 remaining; 
            
            // Only bytes already queued are read, capped at limit. For example, 100 queued with
            // limit 64 reads 64 and leaves 36 for the next call.
            Ftd2xx.Assert(Ftd2xx.FT_GetQueueStatus(this.handle, out remaining));

            remaining = Math.Min(remaining, (UInt32)limit);

            if (remaining > 0)
            {
                UInt32 bytes;

                data = new Byte[remaining];
                Ftd2xx.Assert(Ftd2xx.FT_Read(this.handle, data, (UInt32)data.Length, out bytes));

                // Returns false when nothing was queued or the read returned nothing. A partial
                // read is trimmed to the bytes received.
                if (bytes == 0)
                {
                    data = null;

                }
                else if (bytes < data.Length)
                {
                    data = Selvinex.Common.Bytes.Extract(data, 0, (Int32)bytes);
                }
            }

            return (data != null);
        }

        public void SetCommunicationParameters(UInt32 rate, Byte bits, Byte stop, Byte parity, UInt32 read, UInt32 write)
        {
            // Settings are applied in this order and each is asserted, so a failure leaves the
            // earlier ones in effect.
            Ftd2xx.Assert(Ftd2xx.FT_SetBaudRate(this.handle, rate));
            Ftd2xx.Assert(Ftd2xx.FT_SetDataCharacteristics(this.handle, bits, stop, parity));
            Ftd2xx.Assert(Ftd2xx.FT_SetTimeouts(this.handle, read, write));
        }

        #region Eeprom

        public void ReadEepromFT232R(out FtdiDeviceCommonEeprom common, out FtdiDeviceExtensionFT232R extension)
        {
            Ftd2xxEepromData eepromData = new Ftd2xxEepromData();

            // These header values go to the driver with the structure, and both read and program
            // fill in the same ones.
            eepromData.Signature1 = 0x00000000;
            eepromData.Signature2 = 0xFFFFFFFF;
            eepromData.Version = 0x00000002;

            try
            {
                // The driver copies the strings into these buffers, so their sizes cap each
                // string: 32, 16, 64 and 16 bytes, including the terminator.
                eepromData.Manufacturer = Marshal.AllocHGlobal(32);
                eepromData.ManufacturerID = Marshal.AllocHGlobal(16);
                eepromData.Description = Marshal.AllocHGlobal(64);
                eepromData.SerialNumber = Marshal.AllocHGlobal(16);

                Ftd2xx.Assert(Ftd2xx.FT_EE_Read(this.handle, ref eepromData));

                common = new FtdiDeviceCommonEeprom();
                common.VendorIdentifier = eepromData.VendorID;
                common.ProductIdentifier = eepromData.ProductID;
                common.ManufacturerName = Marshal.PtrToStringAnsi(eepromData.Manufacturer);
                common.ManufacturerIdentifier = Marshal.PtrToStringAnsi(eepromData.ManufacturerID);
                common.DeviceName = Marshal.PtrToStringAnsi(eepromData.Description);
                common.SerialNumber = Marshal.PtrToStringAnsi(eepromData.SerialNumber);
                common.MaximumPower = eepromData.MaxPower;
                // Any nonzero flag reads as true.
                common.PlugAndPlay = Convert.ToBoolean(eepromData.PnP);
                common.SelfPowered = Convert.ToBoolean(eepromData.SelfPowered);
                common.RemoteWakeup = Convert.ToBoolean(eepromData.RemoteWakeup);
                extension = new FtdiDeviceExtensionFT232R();
                extension.UseExternalOscillator = Convert.ToBoolean(eepromData.UseExtOsc);
                extension.HighDriveIO = Convert.ToBoolean(eepromData.HighDriveIOs);
                extension.EndpointSize = eepromData.EndpointSize;
                extension.PullDownEnabled = Convert.ToBoolean(eepromData.PullDownEnableR);
                extension.SerialNumberEnabled = Convert.ToBoolean(eepromData.SerNumEnableR);
                extension.InvertTXD = Convert.ToBoolean(eepromData.InvertTXD);
                extension.InvertRXD = Convert.ToBoolean(eepromData.InvertRXD);
                extension.InvertRTS = Convert.ToBoolean(eepromData.InvertRTS);
                extension.InvertCTS = Convert.ToBoolean(eepromData.InvertCTS);
                extension.InvertDTR = Convert.ToBoolean(eepromData.InvertDTR);
                extension.InvertDSR = Convert.ToBoolean(eepromData.InvertDSR);
                extension.InvertDCD = Convert.ToBoolean(eepromData.InvertDCD);
                extension.InvertRI = Convert.ToBoolean(eepromData.InvertRI);
                extension.CBus0 = eepromData.Cbus0;
                extension.CBus1 = eepromData.Cbus1;
                extension.CBus2 = eepromData.Cbus2;
                extension.CBus3 = eepromData.Cbus3;
                extension.CBus4 = eepromData.Cbus4;
                extension.UseVCP = Convert.ToBoolean(eepromData.RIsD2XX);
            }
            finally
            {
                // FreeHGlobal ignores a zero pointer, so buffers never allocated before a failure
                // cause no error here.
                Marshal.FreeHGlobal(eepromData.Manufacturer);
                Marshal.FreeHGlobal(eepromData.ManufacturerID);
                Marshal.FreeHGlobal(eepromData.Description);
                Marshal.FreeHGlobal(eepromData.SerialNumber);
            }
        }

        public void WriteEepromFT232R(FtdiDeviceCommonEeprom common, FtdiDeviceExtensionFT232R extension)
        {
            Ftd2xxEepromData eepromData = new Ftd2xxEepromData();

            eepromData.Signature1 = 0x00000000;
            eepromData.Signature2 = 0xFFFFFFFF;
            eepromData.Version = 0x00000002;

            try
            {
                eepromData.VendorID = common.VendorIdentifier;
                eepromData.ProductID = common.ProductIdentifier;
                // A null string yields a zero pointer, which the finally block frees without
                // error.
                eepromData.Manufacturer = Marshal.StringToHGlobalAnsi(common.ManufacturerName);
                eepromData.ManufacturerID = Marshal.StringToHGlobalAnsi(common.ManufacturerIdentifier);
                eepromData.Description = Marshal.StringToHGlobalAnsi(common.DeviceName);
                eepromData.SerialNumber = Marshal.StringToHGlobalAnsi(common.SerialNumber);
                eepromData.MaxPower = common.MaximumPower;
                // True is stored as 1 and false as 0.
                eepromData.PnP = Convert.ToUInt16(common.PlugAndPlay);
                eepromData.SelfPowered = Convert.ToUInt16(common.SelfPowered);
                eepromData.RemoteWakeup = Convert.ToUInt16(common.RemoteWakeup);
                eepromData.UseExtOsc = Convert.ToByte(extension.UseExternalOscillator);
                eepromData.HighDriveIOs = Convert.ToByte(extension.HighDriveIO);
                eepromData.EndpointSize = extension.EndpointSize;
                eepromData.PullDownEnableR = Convert.ToByte(extension.PullDownEnabled);
                eepromData.SerNumEnableR = Convert.ToByte(extension.SerialNumberEnabled);
                eepromData.InvertTXD = Convert.ToByte(extension.InvertTXD);
                eepromData.InvertRXD = Convert.ToByte(extension.InvertRXD);
                eepromData.InvertRTS = Convert.ToByte(extension.InvertRTS);
                eepromData.InvertCTS = Convert.ToByte(extension.InvertCTS);
                eepromData.InvertDTR = Convert.ToByte(extension.InvertDTR);
                eepromData.InvertDSR = Convert.ToByte(extension.InvertDSR);
                eepromData.InvertDCD = Convert.ToByte(extension.InvertDCD);
                eepromData.InvertRI = Convert.ToByte(extension.InvertRI);
                eepromData.Cbus0 = extension.CBus0;
                eepromData.Cbus1 = extension.CBus1;
                eepromData.Cbus2 = extension.CBus2;
                eepromData.Cbus3 = extension.CBus3;
                eepromData.Cbus4 = extension.CBus4;
                eepromData.RIsD2XX = Convert.ToByte(extension.UseVCP);

                // Fields not set above keep their default values when programmed.
                Ftd2xx.Assert(Ftd2xx.FT_EE_Program(this.handle, ref eepromData));
            }
            finally
            {
                Marshal.FreeHGlobal(eepromData.Manufacturer);
                Marshal.FreeHGlobal(eepromData.ManufacturerID);
                Marshal.FreeHGlobal(eepromData.Description);
                Marshal.FreeHGlobal(eepromData.SerialNumber);
            }
        }

        #endregion
    
        public static FtdiDeviceSummary[] GetDeviceList()
        {
            List<FtdiDeviceSummary> summary = new List<FtdiDeviceSummary>();

            UInt32 count;
            // This call builds the driver's device list and returns its size. The second call
            // fills the entries and updates count.
            Ftd2xx.Assert(Ftd2xx.FT_CreateDeviceInfoList(out count));

            Ftd2xxDeviceList devices;
            Ftd2xx.Assert(Ftd2xx.FT_GetDeviceInfoList(out devices, out count));

            for (UInt32 i = 0; i < count; ++i)
            {
                FtdiDeviceSummary available = new FtdiDeviceSummary();

                // Index is the position in this list, the same number FtdiDevice passes to
                // FT_Open.
                available.Index = (Byte)i;
                // Id holds the VID in the high 16 bits and the PID in the low 16. For example,
                // 0x04036001 gives Vid 0x0403 and Pid 0x6001.
                available.Vid = (UInt16)(devices.Devices[i].Id >> 16);
                available.Pid = (UInt16)(devices.Devices[i].Id & 0xFFFF);
                available.Chip = devices.Devices[i].Chip.ToString();
                available.Serial = devices.Devices[i].Serial;
                available.Description = devices.Devices[i].Description;

                summary.Add(available);
            }

            return summary.ToArray();
        }
    }
}
