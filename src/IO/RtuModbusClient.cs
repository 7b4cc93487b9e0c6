/*
 * Baud rate choices for serial links; each member's value is the rate itself in bits per second,
 * so a cast to int yields the number a serial port takes.
 */
using System;
using System.IO.Ports;

namespace Selvinex.IO
{
    public enum SerialPortBaudRate
    {
        Baud1200 = 1200,
        Baud2400 = 2400,
        Baud4800 = 4800,
        Baud9600 = 9600,
        Baud19200 = 19200,
        Baud38400 = 38400,
        Baud57600 = 57600,
        Baud115200 = 115200
    }

    /// <summary>
    /// Holds only Modbus RTU rates. 19200 and 115200 also exist in SerialPortBaudRate, but 230400
    /// and above do not, so converting between the two enums fails for those rates.
    /// </summary>
    public enum RtuModbusBaudRate
    {
        // All Rtu Modbus have a default baudrate for E-Series and Click+Grip.
        Baud19200 = 19200,
        // All Rtu Modbus have a default baudrate for C2000 (Type sn 0375.5050) and CPowRo (Type sn 0375001)
        Baud115200 = 115200,
        // All Rtu Modbus have a default baudrate for C2000 (Type sn 0375.5051) and DOR
        Baud230400 = 230400,
        // All Rtu Modbus have a default baudrate for XWG.
        Baud460800 = 460800,
        // Only C2000 Rtu Modbus supports a baudrate as max rate with Type sn 0375.5050 or high speed limit with Type sn 0375.5051.
        Baud921600 = 921600
    }
}
