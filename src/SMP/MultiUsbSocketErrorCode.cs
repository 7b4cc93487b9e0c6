namespace Selvinex.SMP
{
    /// <summary>
    /// Has a single member, UnknownMember, with value 0.
    /// </summary>
    internal enum MultiUsbSocketErrorCode
    {
        UnknownMember
    }
}
