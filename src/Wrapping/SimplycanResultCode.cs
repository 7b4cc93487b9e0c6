/*
 * Adapter API results as a 16-bit value: Ok is 0 and each failure is a negative number from -1 to
 * -15, so result < 0 means failure.
 */
namespace Selvinex.Wrapping
{
    public enum SimplycanResultCode : short
    {
        Ok = 0,
        UnableOpenPort = -1,
        PortAccessDenied = -2,
        PortClosed = -3,
        SerialError = -4,
        UnknownCommand = -5,
        ResponseTimeout = -6,
        UnexpectedResponse = -7,
        ResponseError = -8,
        InvalidProtocol = -9,
        InvalidFirmware = -10,
        InvalidProduct = -11,
        InvalidCanState = -12,
        InvalidBaudRate = -13,
        TxBusy = -14,
        ApiBusy = -15
    }
}
