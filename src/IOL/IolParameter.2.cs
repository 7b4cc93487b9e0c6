/*
 * Classifies IO-Link parameters by group, by value type and by the outcome of validating a value.
 * Workpiece1 to Workpiece8 are 5 to 12, so workpiece n is group n plus 4, and Ok (0) is the
 * default validity.
 */
namespace Selvinex.IOL
{
    public enum IolParameterGroup
    {
        Identification = 0,
        Monitoring = 1,
        Status = 2,
        Common = 3,
        Counters = 4,
        Workpiece1 = 5,
        Workpiece2 = 6,
        Workpiece3 = 7,
        Workpiece4 = 8,
        Workpiece5 = 9,
        Workpiece6 = 10,
        Workpiece7 = 11,
        Workpiece8 = 12
    }

    public enum IolParameterType
    {
        TypeAsciiString = 0,
        TypeBinaryData = 1,
        TypeFloatingPointNumber = 2,
        Type32BitSignedInteger = 3,
        Type32BitUnsignedInteger = 4,
        Type16BitUnsignedInteger = 5,
        TypeBooleanValue = 6,
        TypeXBitEnumeration = 7
    }

    public enum IolParameterValidity
    {
        Ok = 0,
        NoData = 1,
        WrongLength = 2,
        InvalidValue = 3,
        OutOfRange = 4
    }
}
