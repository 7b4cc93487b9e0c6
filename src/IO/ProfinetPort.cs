/*
 * Provides the abstract base for Profinet cyclic ports and fixes the interface type, so subclasses
 * supply only vendor and channel. Its parser turns a port description into the matching vendor
 * implementation. Parsing is delegated to HilscherProfinet, the only vendor tried, and a failed
 * parse leaves result null. ProfinetPortDiagnostics passes raw diagnostic bytes straight to the
 * cyclic diagnostics base.
 */
using Selvinex.Common;

namespace Selvinex.IO
{
    public abstract class ProfinetPort : CyclicPort
    {
        /// <summary>
        /// Specifies the communication port interface type of Profinet ports.
        /// </summary>
        public new const CommunicationPortInterfaceType INTERFACE_TYPE = CommunicationPortInterfaceType.Profinet;

        /// <summary>
        /// Protected, so instances come only from vendor subclasses such as HilscherProfinet.
        /// </summary>
        protected ProfinetPort(CommunicationPortInterfaceVendor vendor, string channel)
            : base(CommunicationPortInterfaceType.Profinet, vendor, channel)
        {

        }

        /// <summary>
        /// Attempts to convert the string representation of the Profinet port specification into an instance's reference that is equivalent to it.
        /// </summary>
        /// <param name="s">An interface description that contains the interface type, vendor, channel and baud rate respectively, delimited by the default separators ("\t " or "\r\n").</param>
        /// <param name="result">When this method returns, it contains the port that corresponds to the Profinet port specification if the parsing operation succeeded; otherwise the value is undefined.</param>
        /// <returns>A value that indicates whether the conversion succeeded.</returns>
        public static new bool TryParse(string s, out ProfinetPort result)
        {
            result = null;

            if (HilscherProfinet.TryParse(s, out HilscherProfinet hilscherProfinet))
            {
                result = hilscherProfinet;
            }

            return result != null;
        }
    }

    public class ProfinetPortDiagnostics : CyclicPortDiagnostics
    {
        /// <summary>
        /// Internal, so diagnostics objects are built only inside this assembly.
        /// </summary>
        internal ProfinetPortDiagnostics(byte[] data)
            : base(data)
        {

        }
    }
}
