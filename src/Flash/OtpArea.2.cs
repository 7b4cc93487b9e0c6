using System;
using System.Net.NetworkInformation;
using Selvinex.Common;

namespace Selvinex.Flash
{
    /// <summary>
    /// Fixed 100-byte record with fields at fixed offsets; bytes 0x06-0x07 and 0x0C are never
    /// written and stay zero after Initialize.
    /// </summary>
    public class OtpArea
    {
        /// <summary>
        /// Written into bytes 0x00-0x01 by Initialize; a reader can compare it before trusting the
        /// rest of the layout.
        /// </summary>
        public const UInt16 STRUCTURE_VERSION = 0x0100;
        public const Byte DATA_LENGTH = 100;
        public Byte[] Data { get; private set; }
        public UInt16 StructureVersion
        {
            get { return BitConverter.ToUInt16(Data, 0x00); }
            // BitConverter uses the host byte order, so on x86 this is little-endian: 0x0100 is
            // stored as 00 01.
            set { Buffer.BlockCopy(BitConverter.GetBytes(value), 0, Data, 0x00, 2); }
        }
        public Byte BuildYear
        {
            get { return Data[0x02]; }
            set { Data[0x02] = value; }
        }

        public Byte BuildWeek
        {
            get { return Data[0x03]; }
            set { Data[0x03] = value; }
        }

        public UInt16 BoardVersion
        {
            get { return BitConverter.ToUInt16(Data, 0x04); }
            set { Buffer.BlockCopy(BitConverter.GetBytes(value), 0, Data, 0x04, 2); }
        }

        public Byte FlashCentury
        {
            get { return Data[0x08]; }
            set { Data[0x08] = value; }
        }

        public Byte FlashYear
        {
            get { return Data[0x09]; }
            set { Data[0x09] = value; }
        }

        public Byte FlashMonth
        {
            get { return Data[0x0A]; }
            set { Data[0x0A] = value; }
        }

        public Byte FlashDay
        {
            get { return Data[0x0B]; }
            set { Data[0x0B] = value; }
        }

        public Byte FlashHour
        {
            get { return Data[0x0D]; }
            set { Data[0x0D] = value; }
        }

        public Byte FlashMinute
        {
            get { return Data[0x0E]; }
            set { Data[0x0E] = value; }
        }

        public Byte FlashSecond
        {
            get { return Data[0x0F]; }
            set { Data[0x0F] = value; }
        }

        public PhysicalAddress FlashMac
        {
            get { return new PhysicalAddress(Bytes.Extract(Data, 0x10, 6)); }
            // Copies at most 6 bytes, so a longer address is cut off; a shorter one leaves the old
            // trailing bytes in place.
            set { Buffer.BlockCopy(value.GetAddressBytes(), 0, Data, 0x10, Math.Min(value.GetAddressBytes().Length, 6)); }
        }

        public String FlashUser
        {
            // The user string spans 0x16 to 0x2E, so it must fit in that span including its
            // terminator.
            get { return Strings.FromNullTerminated(Data, 0x16, 0x2E); }
            set { Strings.ToNullTerminated(value, Data, 0x16, 0x2E); }
        }

        public DateTime FlashTimestamp
        {
            // Throws if the stored bytes do not form a valid date, for example on an all-zero
            // record where month and day are 0.
            get { return new DateTime(FlashCentury * 100 + FlashYear, FlashMonth, FlashDay, FlashHour, FlashMinute, FlashSecond); }
            set
            {
                // The year is split into century and year, e.g. 2024 gives century 20 and year 24.
                FlashCentury = (Byte)(value.Year / 100);
                FlashYear = (Byte)(value.Year % 100);
                FlashMonth = (Byte)value.Month;
                FlashDay = (Byte)value.Day;
                FlashHour = (Byte)value.Hour;
                FlashMinute = (Byte)value.Minute;
                FlashSecond = (Byte)value.Second;
            }
        }

        public OtpArea()
        {
            Data = new Byte[DATA_LENGTH];
        }

        /// <summary>
        /// Only the first 100 bytes are kept; a longer buffer is accepted and the rest ignored.
        /// </summary>
        public OtpArea(Byte[] data)
        {
            if (data.Length < DATA_LENGTH) throw new ArgumentOutOfRangeException();
            Data = Bytes.Extract(data, DATA_LENGTH);
        }

        public void Initialize(Byte year, Byte week, UInt16 board)
        {
            // Clearing first keeps unused bytes and the tail of a shorter user string at zero.
            Array.Clear(Data, 0, Data.Length);
            StructureVersion = STRUCTURE_VERSION;
            BuildYear = year;
            BuildWeek = week;
            BoardVersion = board;
            FlashTimestamp = DateTime.Now;
            // Takes the first Ethernet adapter in enumeration order; with none, the address stays
            // all zero.
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.NetworkInterfaceType != NetworkInterfaceType.Ethernet) continue;
                FlashMac = nic.GetPhysicalAddress();
                break;
            }
            // The result is user@machine.
            FlashUser = String.Format("{0}@{1}", Environment.UserName, Environment.MachineName);
        }
    }
}
