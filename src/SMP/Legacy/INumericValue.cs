using System;

namespace Selvinex.SMP.Legacy
{
    /// <summary>
    /// Gives numeric parameter values a common decimal accessor that can be both read and written.
    /// </summary>
    public interface INumericValue
    {
        Decimal Number {
            get;
            set;
        }
    }
}
