namespace Selvinex.SMP {
    /// <summary>
    /// Access levels for the user interface. Members before USER_NONE take implicit values 0 to 6,
    /// so inserting one shifts every later value.
    /// </summary>
    public enum SmpUserType {
        USER_DEFAULT,
        USER_DIAG,
        USER_PROFI,
        USER_ADVANCED,
        USER_ROOT,
        USER_SPECIAL,
        USER_WIZARD,
        /// <summary>
        /// Set apart at 0xFF so that new levels can be appended without reaching it.
        /// </summary>
        USER_NONE = 0xFF
    }
}
