using System;

namespace Selvinex.WPF {
    /// <summary>
    /// Each port kind owns one bit, and the group members are ORs of those bits. Uses uint as the
    /// underlying type.
    /// </summary>
    [Flags]
    public enum WpfPortDialogFilter : uint {
        None                    = 0x00000000,

        GenericSerial           = 0x00000001,

        SelvinexSerial            = 0x00000002,

        /// <summary>
        /// GenericSerial | SelvinexSerial = 0x1 | 0x2.
        /// </summary>
        Serial                  = 0x00000003,

        EsdCan                  = 0x00000004,

        VectorCan               = 0x00000008,

        PeakCan                 = 0x00000010,

        IxxatCan                = 0x00000020,

        SoftingCan              = 0x00000040,

        /// <summary>
        /// EsdCan through SoftingCan = 0x04 + 0x08 + 0x10 + 0x20 + 0x40.
        /// </summary>
        Can                     = 0x0000007C,

        HilscherProfibus        = 0x00000080,

        SiemensProfibus         = 0x00000100,

        /// <summary>
        /// HilscherProfibus | SiemensProfibus = 0x80 | 0x100.
        /// </summary>
        Profibus                = 0x00000180,

        HilscherProfinet        = 0x00000200,

        /// <summary>
        /// Has the same bit as HilscherProfinet, so the two names cannot be told apart when a value
        /// is tested.
        /// </summary>
        Profinet                = 0x00000200,

        SingleSelvinexUsbByName   = 0x00000400,

        SingleSelvinexUsbByIndex  = 0x00000800,

        MultiSelvinexUsb          = 0x00001000,

        /// <summary>
        /// Sum of the three USB bits, 0x400 + 0x800 + 0x1000.
        /// </summary>
        Usb                     = 0x00001C00,

        /// <summary>
        /// Every bit from 0x1 to 0x1000. A new port bit must also be added here.
        /// </summary>
        All                     = 0x00001FFF
    }
}
