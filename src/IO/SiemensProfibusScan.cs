/**
 *  USING
 */

using System.Collections.Generic;
using System.Management;

using Selvinex.Common;
using Selvinex.Wrapping;

/**
 *  NAMESPACE
 */

namespace Selvinex.IO
{
    /**
     *  CLASS
     */

    public class SiemensProfibusScan : TaskThread
    {
        /**
         * MEMBER
         */

        public byte[] Result = new byte[] { };

        /**
         * INTERFACE
         */

        protected override void ExecuteTask()
        {
            // Runs on the task thread; Result keeps its empty initial array until this assignment.
            Result = GetAvailable();
        }

        /**
         * METHOD
         */

        public static byte[] GetAvailable()
        {
            List<byte> cards = new List<byte>();
            // Probing happens only if a Plug and Play device matches both the manufacturer and
            // name patterns; otherwise no driver call is made and the result is empty.
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(new SelectQuery("SELECT * FROM Win32_PnPEntity WHERE Manufacturer LIKE '%SIEMENS%' AND Name LIKE '%SIMATIC CP 5%'")))
            using (ManagementObjectCollection instances = searcher.Get())
            if (instances.Count > 0)
                for (byte card = 1; card <= 2; card++)
                {
                    // Only cards 1 and 2 are tried; a card counts when DP_start_cp succeeds or its
                    // code says it was already started, else the legacy library is tried, and
                    // a successful dpn_init counts the card and is undone with dpn_reset.
                    Dpbase.DP_start_cp($"CP_L2_{card}:", null, out DpbaseErrorInfo info);
                    if (info.Class == DpbaseErrorClass.Ok || info.Code == DpbaseErrorCommon.ExchangeDllAlreadDpStarted)
                        cards.Add(card);
                    else
                    {
                        var buffer = new DplibExchangeBuffer { Reference = card, Rights = DplibAccessRights.SystemNotCentral | DplibAccessRights.RoleNotCentral };
                        Dplib.dpn_get_mode(ref buffer);
                        if (Dplib.dpn_init(ref buffer) == DplibReturnCode.Ok)
                        {
                            cards.Add(card);
                            Dplib.dpn_reset(ref buffer);
                        }
                    }
                }
            return cards.ToArray();
        }
    }
}
