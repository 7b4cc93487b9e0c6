/*
 * Value types numbered by position. DT_UNKNOWN is 0 and so the default, and DT_VAR32 ends the list
 * at 15.
 */
namespace Selvinex.SMP {
    public enum SmpDataType : int {
        DT_UNKNOWN,
        DT_UINT8,
        DT_INT8,
        DT_UINT16,
        DT_INT16,
        DT_UINT32,
        DT_INT32,
        DT_UINT64,
        DT_INT64,
        DT_FLOAT,
        DT_DOUBLE,
        DT_STRING,
        DT_BOOL,
        DT_BINARY,
        DT_ENUM,
        DT_VAR32
    }
}
