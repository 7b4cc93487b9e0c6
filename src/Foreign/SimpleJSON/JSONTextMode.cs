namespace Selvinex.Foreign.SimpleJSON
{
    /// <summary>
    /// Picks compact or indented output; Compact is 0 and is the default for an unset field.
    /// </summary>
    public enum JSONTextMode
    {
        Compact,
        Indent
    }
}
