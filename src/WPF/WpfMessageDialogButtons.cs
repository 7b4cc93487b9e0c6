namespace Selvinex.WPF {
    /// <summary>
    /// Ok is 0, so a dialog shows a single Ok button by default.
    /// </summary>
    public enum WpfMessageDialogButtons {
        Ok,
        OkCancel,
        YesNo,
        YesNoCancel
    }
}
