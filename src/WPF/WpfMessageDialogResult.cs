namespace Selvinex.WPF {
    /// <summary>
    /// None is 0 and stands for a dialog closed without any button result.
    /// </summary>
    public enum WpfMessageDialogResult {
        None,
        Ok,
        Yes,
        No,
        Cancel
    }
}
