/*
 * Pairs a found communication port with a display label and a default flag for the dialog's rate
 * list. A serial port at 9600 baud, a CAN port at 500 kbit, any Profibus port and a single USB
 * port count as default. Every other port shows a generic default label.
 */
using Selvinex.Common;
using Selvinex.IO;

namespace Selvinex.WPF
{
    class WpfPortDialogItem
    {
        public CommunicationPort Port { get; private set; }
        public bool IsDefault
        {
            get
            {
                return Port is SerialPort && (Port as SerialPort).Rate == SerialPortBaudRate.Baud9600 ||
                       Port is CanPort && (Port as CanPort).Rate == CanPortBaudRate.KBaud500 ||
                       Port is ProfibusPort ||
                       Port is SingleUsbPort;
            }
        }

        public WpfPortDialogItem(CommunicationPort port)
        {
            Port = port;
        }

        public override string ToString()
        {
            if (Port is SerialPort)
                return Localizer.GetString(Localizer.TEXT_LABEL_BAUD_X, (int)(Port as SerialPort).Rate);
            else if (Port is CanPort)
                return Localizer.GetString(Localizer.TEXT_LABEL_KBIT_X, (int)(Port as CanPort).Rate / 1000);
            else
                return Localizer.GetString(Localizer.TEXT_WORD_DEFAULT);
        }
    }
}
