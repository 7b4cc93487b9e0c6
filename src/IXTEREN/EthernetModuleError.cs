using System;

namespace Selvinex.IXTEREN
{
    /// <summary>Represents an error which caused a failure of a <see cref="EthernetModule"/>.</summary>
    public class EthernetModuleError : Common.ErrorInfo
    {
        #region Properties (public)

        /// <summary>Gets the responsible instance of <see cref="EthernetModule"/>.</summary>
        public EthernetModule Module { get; private set; }

        #endregion

        #region Construction (internal)

        /// <summary>
        /// Module keeps the instance that failed, so handlers can tell which device raised the
        /// error.
        /// </summary>
        internal EthernetModuleError(string message, EthernetModule module, Exception inner) : base(message, inner)
        {
            Module = module;
        }

        internal EthernetModuleError(EthernetModuleErrorCode code, EthernetModule module, Exception inner) : this(Common.Localizer.GetString(code), module, inner)
        {

        }

        #endregion
    }
}
