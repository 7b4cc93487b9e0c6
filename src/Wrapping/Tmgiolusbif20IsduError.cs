/*
 * Error codes in blocks anchored at 0x8000, 0x8011, 0x8020, 0x8030, 0x8040 and 0x8082.
 */
namespace Selvinex.Wrapping
{
    /// <summary>
    /// Members without a value count up from the last written one: SERV_NOTAVAIL_LOCCTRL is 0x8021
    /// through IDX_NOT_WRITEABLE 0x8023, PAR_VALGTLIM is 0x8031 through FUNC_UNAVAILTEMP 0x8036,
    /// and PAR_SETINCONSIST is 0x8041. Inserting a member inside a block shifts every later member
    /// of that block. APP_DEV 0x8000 and APP_DEVNOTRDY 0x8082 share one summary but are different
    /// codes.
    /// </summary>
    public enum Tmgiolusbif20IsduError : int
    {
        /// <summary>
        /// Application not ready.
        /// </summary>
        APP_DEV = 0x8000,
        /// <summary>
        /// Index not available.
        /// </summary>
        IDX_NOTAVAIL = 0x8011,
        /// <summary>
        /// Subindex not available.
        /// </summary>
        SUBIDX_NOTAVAIL = 0x8012,
        /// <summary>
        /// Service not available.
        /// </summary>
        SERV_NOTAVAIL = 0x8020,
        /// <summary>
        /// Service not available due to local control.
        /// </summary>
        SERV_NOTAVAIL_LOCCTRL,
        /// <summary>
        /// Service not available due to device control.
        /// </summary>
        SERV_NOTAVAIL_DEVCTRL,
        /// <summary>
        /// Index not writable.
        /// </summary>
        IDX_NOT_WRITEABLE,
        /// <summary>
        /// Parameter value out of range.
        /// </summary>
        PAR_VALOUTOFRNG = 0x8030,
        /// <summary>
        /// Parameter value above limit.
        /// </summary>
        PAR_VALGTLIM,
        /// <summary>
        /// Parameter value below limit.
        /// </summary>
        PAR_VALLTLIM,
        /// <summary>
        /// Value length overrun.
        /// </summary>
        VAL_LENOVRRUN,
        /// <summary>
        /// Value length underrun.
        /// </summary>
        VAL_LENUNDRUN,
        /// <summary>
        /// Function not available
        /// </summary>
        FUNC_NOTAVAIL,
        /// <summary>
        /// Function temporary not available.
        /// </summary>
        FUNC_UNAVAILTEMP,
        /// <summary>
        /// Invalid parameter set.
        /// </summary>
        PAR_SETINVALID = 0x8040,
        /// <summary>
        /// Inconsistent parameter set.
        /// </summary>
        PAR_SETINCONSIST,
        /// <summary>
        /// Application not ready.
        /// </summary>
        APP_DEVNOTRDY = 0x8082
    }
}
