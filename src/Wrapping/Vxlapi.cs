using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

using Selvinex.Common;
using Selvinex.IO;

namespace Selvinex.Wrapping
{
    /// <summary>
    /// Wrapper for ``vxlapi.dll`` file.
    /// https://vector.com/portal/medien/cmc/software/XLAPI/XL_Driver_Library_REFERENCE_19.30.pdf
    /// https://vector.com/portal/medien/cmc/application_notes/AN-IMC-1-120_VX1000_VX1000-Py_Python_Script.pdf
    /// </summary>
    public static class Vxlapi
    {
        /// <summary>
        /// Name of the driver library.
        /// </summary>
        public const string DLL_NAME = "vxlapi.dll";

        #region Vector xlApiAll functions

        /// <summary>
        /// Opens the driver. This function encapsulates a [vector DLL
        /// function](https://vector.com/portal/medien/cmc/software/XLAPI/XL_Driver_Library_REFERENCE_19.30.pdf).
        /// </summary>
        /// <returns>Return code of DLL function.</returns>
        [DllImport(DLL_NAME)]
        public static extern VxlapiReturnCode xlOpenDriver();

        /// <summary>
        /// Closes the driver. This function encapsulates a [vector DLL
        /// function](https://vector.com/portal/medien/cmc/software/XLAPI/XL_Driver_Library_REFERENCE_19.30.pdf).
        /// </summary>
        /// <returns>Return code of DLL function.</returns>
        [DllImport(DLL_NAME)]
        public static extern VxlapiReturnCode xlCloseDriver();

        /// <summary>
        /// Returns current hardware configuration. This function encapsulates a
        /// [vector DLL
        /// function](https://vector.com/portal/medien/cmc/software/XLAPI/XL_Driver_Library_REFERENCE_19.30.pdf).
        /// </summary>
        /// <param name="configuration">Configuration.</param>
        /// <returns>Return code of DLL function.</returns>
        [DllImport(DLL_NAME)]
        public static extern VxlapiReturnCode xlGetDriverConfig(
                                              ref VxlapiDriverConfiguration configuration);

        /// <summary>
        /// Assigns a port. This function encapsulates a [vector DLL
        /// function](https://vector.com/portal/medien/cmc/software/XLAPI/XL_Driver_Library_REFERENCE_19.30.pdf).
        /// </summary>
        /// <param name="handle">Port handle.</param>
        /// <param name="application">Application name.</param>
        /// <param name="access">Mask for channel access rights.</param>
        /// <param name="permission">Mask for channel init access
        /// permission.</param>
        /// <param name="queue">Queue size.</param>
        /// <param name="api">XL_INTERFACE_VERSION.</param>
        /// <param name="bus">Bus type (computer).</param>
        /// <returns>Return code of DLL function.</returns>
        [DllImport(DLL_NAME)]
        public static extern VxlapiReturnCode xlOpenPort(
                                              out IntPtr handle,
                                              byte[] application,
                                              ulong access,
                                              ref ulong permission,
                                              uint queue,
                                              uint api,
                                              VxlapiBusType bus);

        /// <summary>
        /// Unassigns a port. This function encapsulates a [vector DLL
        /// function](https://vector.com/portal/medien/cmc/software/XLAPI/XL_Driver_Library_REFERENCE_19.30.pdf).
        /// </summary>
        /// <param name="handle">Port handle.</param>
        /// <returns>Return code of DLL function.</returns>
        [DllImport(DLL_NAME)]
        public static extern VxlapiReturnCode xlClosePort(IntPtr handle);

        /// <summary>
        /// Sets or resets channels activation state. This function
        /// encapsulates a [vector DLL
        /// function](https://vector.com/portal/medien/cmc/software/XLAPI/XL_Driver_Library_REFERENCE_19.30.pdf).
        /// </summary>
        /// <param name="handle">Port handle.</param>
        /// <param name="access">Mask for channels to reset.</param>
        /// <param name="bus">Bus type (computer).</param>
        /// <param name="flags">Flags.</param>
        /// <returns>Return code of DLL function.</returns>
        [DllImport(DLL_NAME)]
        public static extern VxlapiReturnCode xlActivateChannel(
                                              IntPtr handle,
                                              ulong access,
                                              VxlapiBusType bus,
                                              uint flags);

        /// <summary>
        /// Deactivates channels.. This function encapsulates a [vector DLL
        /// function](https://vector.com/portal/medien/cmc/software/XLAPI/XL_Driver_Library_REFERENCE_19.30.pdf).
        /// </summary>
        /// <param name="handle">Port handle.</param>
        /// <param name="access">Mask for channels to reset.</param>
        /// <returns>Return code of DLL function.</returns>
        [DllImport(DLL_NAME)]
        public static extern VxlapiReturnCode xlDeactivateChannel(
                                              IntPtr handle,
                                              ulong access);

        /// <summary>
        /// Sets bit rate of CAN channel. This function encapsulates a [vector
        /// DLL
        /// function](https://vector.com/portal/medien/cmc/software/XLAPI/XL_Driver_Library_REFERENCE_19.30.pdf).
        /// </summary>
        /// <param name="handle">Port handle.</param>
        /// <param name="access">Mask for channel to set bit rate.</param>
        /// <param name="bitrate">Bit rate to set (given as nominal bit rate in
        /// Hz).</param>
        /// <returns>Return code of DLL function.</returns>
        [DllImport(DLL_NAME)]
        public static extern VxlapiReturnCode xlCanSetChannelBitrate(
                                              IntPtr handle,
                                              ulong access,
                                              uint bitrate);

        /// <summary>
        /// Sets the operation mode of a CAN channel. This function encapsulates
        /// a [vector DLL
        /// function](https://vector.com/portal/medien/cmc/software/XLAPI/XL_Driver_Library_REFERENCE_19.30.pdf).
        /// </summary>
        /// <param name="handle">Port handle.</param>
        /// <param name="access">Mask for config channel.</param>
        /// <param name="tx">Transmit acknowledge.</param>
        /// <param name="txrq">Transmit request.</param>
        /// <returns>Return code of DLL function.</returns>
        [DllImport(DLL_NAME)]
        public static extern VxlapiReturnCode xlCanSetChannelMode(
                                              IntPtr handle,
                                              ulong access,
                                              Int32 tx,
                                              Int32 txrq);

        /// <summary>
        /// Sets the receive mode of a CAN channel. This function encapsulates a
        /// [vector DLL
        /// function](https://vector.com/portal/medien/cmc/software/XLAPI/XL_Driver_Library_REFERENCE_19.30.pdf).
        /// </summary>
        /// <param name="handle">Port handle.</param>
        /// <param name="errors">Receive error events.</param>
        /// <param name="events">Thread event notification.</param>
        /// <returns>Return code of DLL function.</returns>
        [DllImport(DLL_NAME)]
        public static extern VxlapiReturnCode xlCanSetReceiveMode(
                                              IntPtr handle,
                                              byte errors,
                                              byte events);

        /// <summary>
        /// Sets the initial acceptance filter value of a channel. This function
        /// encapsulates a [vector DLL
        /// function](https://vector.com/portal/medien/cmc/software/XLAPI/XL_Driver_Library_REFERENCE_19.30.pdf).
        /// </summary>
        /// <param name="handle">Port handle.</param>
        /// <param name="access">Mask for CAN channel.</param>
        /// <param name="code">Acceptance code.</param>
        /// <param name="mask">Acceptance mask.</param>
        /// <param name="range">Acceptance range definition.</param>
        /// <returns>Return code of DLL function.</returns>
        [DllImport(DLL_NAME)]
        public static extern VxlapiReturnCode xlCanSetChannelAcceptance(
                                              IntPtr handle,
                                              ulong access,
                                              uint code,
                                              uint mask,
                                              uint range);

        /// <summary>
        /// Adds an acceptance filter value of a channel. This function
        /// encapsulates a [vector DLL
        /// function](https://vector.com/portal/medien/cmc/software/XLAPI/XL_Driver_Library_REFERENCE_19.30.pdf).
        /// </summary>
        /// <param name="handle">Port handle.</param>
        /// <param name="access">Mask for CAN channel.</param>
        /// <param name="first">First CAN identifier to add.</param>
        /// <param name="last">Last CAN identifier to add.</param>
        /// <returns>Return code of DLL function.</returns>
        [DllImport(DLL_NAME)]
        public static extern VxlapiReturnCode xlCanAddAcceptanceRange(
                                              IntPtr handle,
                                              ulong access,
                                              uint first,
                                              uint last);

        /// <summary>
        /// Removes an acceptance filter value of a channel. This function
        /// encapsulates a [vector DLL
        /// function](https://vector.com/portal/medien/cmc/software/XLAPI/XL_Driver_Library_REFERENCE_19.30.pdf).
        /// </summary>
        /// <param name="handle">Port handle.</param>
        /// <param name="access">Mask for CAN channel.</param>
        /// <param name="first">First CAN identifier to remove.</param>
        /// <param name="last">Last CAN identifier to remove.</param>
        /// <returns>Return code of DLL function.</returns>
        [DllImport(DLL_NAME)]
        public static extern VxlapiReturnCode xlCanRemoveAcceptanceRange(
                                              IntPtr handle,
                                              ulong access,
                                              uint first,
                                              uint last);

        /// <summary>
        /// Resets the receive queue A of all assigned channels. This function
        /// encapsulates a [vector DLL
        /// function](https://vector.com/portal/medien/cmc/software/XLAPI/XL_Driver_Library_REFERENCE_19.30.pdf).
        /// </summary>
        /// <param name="handle">Port handle.</param>
        /// <returns>Return code of DLL function.</returns>
        [DllImport(DLL_NAME)]
        public static extern VxlapiReturnCode xlFlushReceiveQueue(IntPtr handle);

        /// <summary>
        /// Resets the transmit queue for CAN channels. This function
        /// encapsulates a [vector DLL
        /// function](https://vector.com/portal/medien/cmc/software/XLAPI/XL_Driver_Library_REFERENCE_19.30.pdf).
        /// </summary>
        /// <param name="handle">Port handle.</param>
        /// <param name="access">Mask for CAN channel.</param>
        /// <returns>Return code of DLL function.</returns>
        [DllImport(DLL_NAME)]
        public static extern VxlapiReturnCode xlCanFlushTransmitQueue(
                                              IntPtr handle,
                                              ulong access);

        /// <summary>
        /// Transmits events. This function encapsulates a [vector DLL
        /// function](https://vector.com/portal/medien/cmc/software/XLAPI/XL_Driver_Library_REFERENCE_19.30.pdf).
        /// </summary>
        /// <param name="handle">Port handle.</param>
        /// <param name="access">Mask for CAN channel.</param>
        /// <param name="count">Number of messages to transmit.</param>
        /// <param name="messages">Messages.</param>
        /// <returns>Return code of DLL function.</returns>
        [DllImport(DLL_NAME)]
        public static extern VxlapiReturnCode xlCanTransmit(
                                              IntPtr handle,
                                              ulong access,
                                              ref UInt32 count,
                                              VxlapiBusMessage[] messages);

        /// <summary>
        /// Retrieves number of events in the queue. This function encapsulates
        /// a [vector DLL
        /// function](https://vector.com/portal/medien/cmc/software/XLAPI/XL_Driver_Library_REFERENCE_19.30.pdf).
        /// </summary>
        /// <param name="handle">Port handle.</param>
        /// <param name="count">Number of events in receive queue.</param>
        /// <returns>Return code of DLL function.</returns>
        [DllImport(DLL_NAME)]
        public static extern VxlapiReturnCode xlGetReceiveQueueLevel(
                                              IntPtr handle,
                                              out uint count);

        /// <summary>
        /// Reads out events. This function encapsulates a [vector DLL
        /// function](https://vector.com/portal/medien/cmc/software/XLAPI/XL_Driver_Library_REFERENCE_19.30.pdf).
        /// </summary>
        /// <param name="handle">Port handle.</param>
        /// <param name="count">Number of events to read.</param>
        /// <param name="messages">Messages.</param>
        /// <returns>Return code of DLL function.</returns>
        [DllImport(DLL_NAME)]
        public static extern VxlapiReturnCode xlReceive(
                                              IntPtr handle,
                                              ref uint count,
                                              [Out] VxlapiBusMessage[] messages);

        #endregion
        #region Public

        /// <summary>
        /// Asserts if error code is not successful.
        /// </summary>
        /// <param name="code">Code.</param>
        public static void Assert(VxlapiReturnCode code)
        {
            // Every code other than Ok throws, with the message taken from the localized text
            // for that code. This lets callers wrap each DLL call in Assert instead of checking
            // return values one by one.
            if (code != VxlapiReturnCode.Ok)
            {
                throw new ErrorInfo(
                    Localizer.GetString(code));
            }
        }

        #endregion
    }
}
