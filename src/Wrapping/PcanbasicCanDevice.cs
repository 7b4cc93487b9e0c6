namespace Selvinex.Wrapping
{
    /// <summary>
    /// see https://www.peak-system.com/PCAN-Basic.239.0.html?&L=1
    /// </summary>
    public enum PcanbasicCanDevice : byte
    {
        ///<summary>
        /// PCI-Card interface, channel 1
        ///</summary>
        Pci1 = 0x41,
        ///<summary>
        /// PCI-Card interface, channel 2
        ///</summary>
        Pci2 = 0x42,
        ///<summary>
        /// PCI-Card interface, channel 3
        ///</summary>
        Pci3 = 0x43,
        ///<summary>
        /// PCI-Card interface, channel 4
        ///</summary>
        Pci4 = 0x44,
        ///<summary>
        /// PCI-Card interface, channel 5
        ///</summary>
        Pci5 = 0x45,
        ///<summary>
        /// PCI-Card interface, channel 6
        ///</summary>
        Pci6 = 0x46,
        ///<summary>
        /// PCI-Card interface, channel 7
        ///</summary>
        Pci7 = 0x47,
        ///<summary>
        /// PCI-Card interface, channel 8
        ///</summary>
        Pci8 = 0x48,
        ///<summary>
        /// USB-Adapter interface, channel 1
        ///</summary>
        Usb1 = 0x51,
        ///<summary>
        /// USB-Adapter interface, channel 2
        ///</summary>
        Usb2 = 0x52,
        ///<summary>
        /// USB-Adapter interface, channel 3
        ///</summary>
        Usb3 = 0x53,
        ///<summary>
        /// USB-Adapter interface, channel 4
        ///</summary>
        Usb4 = 0x54,
        ///<summary>
        /// USB-Adapter interface, channel 5
        ///</summary>
        Usb5 = 0x55,
        ///<summary>
        /// USB-Adapter interface, channel 6
        ///</summary>
        Usb6 = 0x56,
        ///<summary>
        /// USB-Adapter interface, channel 7
        ///</summary>
        Usb7 = 0x57,
        ///<summary>
        /// USB-Adapter interface, channel 8
        ///</summary>
        Usb8 = 0x58,
        ///<summary>
        /// PCC-Card interface, channel 1
        ///</summary>
        PcCard1 = 0x61,
        ///<summary>
        /// PCC-Card interface, channel 2
        ///</summary>
        PcCard2 = 0x62,
    }
}
