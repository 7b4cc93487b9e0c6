/*
 * Runs the serial port lookup on a TaskThread and keeps the list in Result; GetAvailable returns
 * the same list without a thread.
 */
using Selvinex.Common;

namespace Selvinex.IO
{
    public class RtuModbusScan : TaskThread
    {
        public byte[] Result = new byte[] { };


        protected override void ExecuteTask()
        {
            Result = GetAvailable();
        }


        public static byte[] GetAvailable()
        {
            return GenericSerialScan.GetAvailable();
        }
    }
}
