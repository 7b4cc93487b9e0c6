namespace Selvinex.SMP.Legacy {
    /// <summary>
    /// No is 0 and Yes is 1, so a cast from an integer maps zero to No.
    /// </summary>
    internal enum ParameterBooleanValueCode {
        No,
        Yes,
    }
}
