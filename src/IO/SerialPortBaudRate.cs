namespace Selvinex.IO
{
    /// <summary>
    /// Each value is the rate in baud, so casting to int gives the rate directly.
    /// </summary>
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
}
