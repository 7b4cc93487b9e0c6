namespace Selvinex.WPF {
    /// <summary>
    /// None is 0, so a dialog shows no picture unless one is set.
    /// </summary>
    public enum WpfMessageDialogPicture {
        None,
        Information,
        Question,
        Success,
        Warning,
        Error
    }
}
