/*
 * Parameter sections of GET_CONFIG and SET_CONFIG; SECT_CONFIG = 254 is pinned, the code names no
 * other section.
 */
namespace Selvinex.SMP {
    public enum SmpParamList : byte {
        SECT_CONFIG = 254
    }
}
