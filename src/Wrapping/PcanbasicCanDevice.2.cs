namespace Selvinex.Wrapping
{

// PEAK-System PCAN device enumeration
// This identifier is used to specify the connected device
public enum PcanbasicCanDevice: byte
{
  // PCAN-PCI interface for slot 1
  Pci1            = 0x41,

  // PCAN-PCI interface for slot 2
  Pci2            = 0x42,

  // PCAN-PCI interface for slot 3
  Pci3            = 0x43,

  // PCAN-PCI interface for slot 4
  Pci4            = 0x44,

  // PCAN-PCI interface for slot 5
  Pci5            = 0x45,

  // PCAN-PCI interface for slot 6
  Pci6            = 0x46,

  // PCAN-PCI interface for slot 7
  Pci7            = 0x47,

  // PCAN-PCI interface for slot 8
  Pci8            = 0x48,

  // PCAN-USB interface for slot 1
  Usb1            = 0x51,

  // PCAN-USB interface for slot 2
  Usb2            = 0x52,

  // PCAN-USB interface for slot 3
  Usb3            = 0x53,

  // PCAN-USB interface for slot 4
  Usb4            = 0x54,

  // PCAN-USB interface for slot 5
  Usb5            = 0x55,

  // PCAN-USB interface for slot 6
  Usb6            = 0x56,

  // PCAN-USB interface for slot 7
  Usb7            = 0x57,

  // PCAN-USB interface for slot 8
  Usb8            = 0x58,

  // PCAN-PC-Card interface for slot 1
  PcCard1         = 0x61,

  // PCAN-PC-Card interface for slot 2
  PcCard2         = 0x62,
}

}
