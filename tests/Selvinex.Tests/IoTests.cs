using System;
using System.Runtime.InteropServices;
using Selvinex.IO;
using Selvinex.Wrapping;
using Xunit;

namespace Selvinex.Tests
{
    public class IoTests
    {
        // Every port family's text is recognised as its own class and printed back as given.
        [Theory]
        [InlineData("Serial Generic COM3 @115200", typeof(GenericSerial))]
        [InlineData("Serial SELVINEX USB2 @9600", typeof(SelvinexSerial))]
        [InlineData("Modbus RTU COM4 @19200", typeof(RtuModbus))]
        [InlineData("TCP Generic 127.0.0.1:5000", typeof(TcpPort))]
        [InlineData("CAN ESD Net1 @500000", typeof(EsdCan))]
        [InlineData("CAN Vector Channel2 @250000", typeof(VectorCan))]
        [InlineData("CAN PEAK Usb1 @1000000", typeof(PeakCan))]
        [InlineData("CAN IXXAT Id42 @125000", typeof(IxxatCan))]
        [InlineData("CAN IXXAT COM7 @500000", typeof(IxxatSimplyCan))]
        [InlineData("CAN Softing CAN-USB_1 @50000", typeof(SoftingCan))]
        [InlineData("Profibus Hilscher Card1", typeof(HilscherProfibus))]
        [InlineData("Profibus Siemens Card2", typeof(SiemensProfibus))]
        [InlineData("Profinet Hilscher Card1", typeof(HilscherProfinet))]
        [InlineData("EtherNetIP Hilscher Card1", typeof(HilscherEthernetip))]
        [InlineData("EtherCAT Hilscher Card3", typeof(HilscherEthercat))]
        [InlineData("USB SELVINEX DEV0", typeof(SelvinexUsb))]
        [InlineData("USB Generic SELVINEX", typeof(MultiUsbPort))]
        [InlineData("IOLink TMG COM5", typeof(TmgIolink))]
        [InlineData("IOLink IQ2 COM6", typeof(Iq2Iolink))]
        [InlineData("Ethernet Generic Web", typeof(GenericEthernet))]
        public void PortTextParsesAndPrintsBack(string text, Type type)
        {
            Assert.True(CommunicationPort.TryParse(text, out CommunicationPort port));
            Assert.IsType(type, port);
            Assert.Equal(text, port.ToString());
        }

        [Theory]
        [InlineData("CAN ESD Net1 @KBaud500", "CAN ESD Net1 @500000")]
        [InlineData("  TCP   Generic 127.0.0.1:5000 ", "TCP Generic 127.0.0.1:5000")]
        public void PortTextInOtherSpellingPrintsCanonically(string text, string printed)
        {
            Assert.True(CommunicationPort.TryParse(text, out CommunicationPort port));
            Assert.Equal(printed, port.ToString());
        }

        [Theory]
        [InlineData("")]
        [InlineData("CAN ESD Net1")]
        [InlineData("CAN ESD Net256 @500000")]
        [InlineData("USB Generic OTHER")]
        [InlineData("USB Generic 0")]
        [InlineData("Profibus Hilscher Slot1")]
        [InlineData("IOLink ACME COM5")]
        public void UnknownPortTextIsRejected(string text)
        {
            Assert.False(CommunicationPort.TryParse(text, out CommunicationPort port));
            Assert.Null(port);
        }

        [Fact]
        public void NativeRecordsHaveTheDriversLayout()
        {
            Assert.Equal(16, Marshal.OffsetOf(typeof(LmdfuDeviceInfo), nameof(LmdfuDeviceInfo.DfuMode)).ToInt32());
            Assert.Equal(20, Marshal.OffsetOf(typeof(LmdfuDeviceInfo), nameof(LmdfuDeviceInfo.PartNumber)).ToInt32());
            Assert.Equal(20, Marshal.SizeOf(typeof(SimplycanCanMessage)));
            Assert.Equal(9, Marshal.OffsetOf(typeof(SimplycanCanMessage), nameof(SimplycanCanMessage.Frame)).ToInt32());
            Assert.Equal(52, Marshal.SizeOf(typeof(Canl2CanMessage)));
            Assert.Equal(1596, Marshal.SizeOf(typeof(Cifx32dllPacket)));
            Assert.Equal(249, Marshal.SizeOf(typeof(DpbaseAcyclicMessage)));
        }
    }
}
