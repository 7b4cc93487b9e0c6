using Selvinex.Common;

namespace Selvinex.IXTEREN
{
    /// <summary>
    /// The levels go up in value from OPERATOR to ROOT, but NO_ACCESS is 3. A plain numeric "at
    /// least" comparison would therefore rank NO_ACCESS above ROOT.
    /// </summary>
    public enum IxterenUserLevel
    {
        OPERATOR = 0, 
        SERVICE = 1, 
        ROOT = 2,
        NO_ACCESS = 3
    }
} 
