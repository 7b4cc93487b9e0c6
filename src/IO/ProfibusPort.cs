/*
 * Base for Profibus ports. It fixes the interface type and leaves the bus baud rate to each vendor
 * implementation through GetBaudRate. It parses port text by trying the Hilscher parser before the
 * Siemens one and keeps the first that succeeds.
 */
using System;

namespace Selvinex.IO
{
    public abstract class ProfibusPort : CyclicPort
    {
        public const CommunicationPortInterfaceType INTERFACE_TYPE = CommunicationPortInterfaceType.Profibus;


        public abstract UInt32 GetBaudRate();


        protected ProfibusPort(CommunicationPortInterfaceVendor vendor, string channel)
            : base(
                  CommunicationPortInterfaceType.Profibus,
                  vendor,
                  channel) { }

        public static bool TryParse(string s, out ProfibusPort result)
        {
            result = null;
            HilscherProfibus hilscherProfibus;
            if (HilscherProfibus.TryParse(s, out hilscherProfibus))
                result = hilscherProfibus;
            else
            {
                SiemensProfibus siemensProfibus;
                if (SiemensProfibus.TryParse(s, out siemensProfibus))
                    result = siemensProfibus;
            }
            return result != null;
        }
    }
}
