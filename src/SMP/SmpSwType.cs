/*
 * Firmware kinds stored in one byte of a configuration file header (the header is 12 bytes).
 * The code pins no numbers: they follow the order of the legacy catalogue RobustConfiguration.
 */
namespace Selvinex.SMP {
    public enum SmpSwType : byte {
        PTA,
        PTA_DEBUG,
        ERS,
        ERS_DEBUG,
        EVG,
        EVG_DEBUG,
        WEB,
        WEB_DEBUG,
        MAIL,
        MAIL_DEBUG,
        WEB_MAIL,
        WEB_MAIL_DEBUG
    }
}
