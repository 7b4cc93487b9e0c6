/*
 * Names the interface channels of a multi-USB port; SELVINEX is channel zero.
 */
using System.Collections.Concurrent;

namespace Selvinex.IO
{
    public enum MultiUsbPortInterfaceChannel
    {
        SELVINEX = 0
    }
}
