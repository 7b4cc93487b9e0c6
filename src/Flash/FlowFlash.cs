/*
 * Binds the flash protocol to a FlowPort and forwards outgoing and incoming bytes to it unchanged.
 * The constructor accepts only a FlowPort, so the casts in SendData and ReceiveData find one
 * unless a null port was passed.
 */
using Selvinex.IO;
using System.Linq;

namespace Selvinex.Flash
{
    /// <summary>
    /// Provides methods and members for defining a flow flash protocol.
    /// </summary>
    public class FlowFlash : FlashProtocol
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FlowFlash"/> class using the specified <see cref="CommunicationPort"/>.
        /// </summary>
        /// <param name="port">The communication port used for the protocol.</param>
        public FlowFlash(FlowPort port) : base(port)
        {
        }

        /// <summary>
        /// Sends the specified data to the target.
        /// </summary>
        /// <param name="data">The data bytes to send.</param>
        protected override void SendData(byte[] data)
        {
            (this.Port as FlowPort).Send(data);
        }

        /// <summary>
        /// Receives data from the target.
        /// </summary>
        /// <param name="data">When this function returns, contains the bytes received from the target.</param>
        /// <returns><c>true</c> if any data was received; otherwise, <c>false</c>.</returns>
        protected override bool ReceiveData(out byte[] data)
        {
            // The base class's polling loops parse the data when this returns true and sleep when
            // it returns false; 0xFF is passed unchanged as the first argument of
            // FlowPort.Receive.
            return (this.Port as FlowPort).Receive(0xFF, out data);
        }
    }
}
