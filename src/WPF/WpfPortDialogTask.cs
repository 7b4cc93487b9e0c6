/*
 * Background search that builds the dialog's list of selectable ports. ExecuteTask checks each
 * flag in the filter and adds items for every device that the matching type's Find returns. Serial
 * and CAN ports get one item per value of their baud rate enum, while Profibus, Profinet and USB
 * ports get one item each. Items is filled by the task and read by the dialog once the task
 * reports that it finished or failed. The order of the blocks sets the order of names in the
 * dialog.
 */
using System.Collections.Generic;
using Selvinex.Common;
using Selvinex.IO;

namespace Selvinex.WPF
{
    class WpfPortDialogTask : TaskThread
    {
        #region PROPERTIES

        public List<WpfPortDialogItem> Items { get; private set; }

        #endregion

        /// <summary>
        /// Checked with HasFlag, so several interface kinds can be searched in one run.
        /// </summary>
        WpfPortDialogFilter filter;
        public WpfPortDialogTask(IListener listener, WpfPortDialogFilter filter)
            : base(listener)
        {
            this.filter = filter;
            Items = new List<WpfPortDialogItem>();
        }

        protected override void ExecuteTask()
        {
            #region GENERIC INTERFACES

            // Each serial port yields one item per baud rate, all sharing the port name that the
            // dialog groups into its rate list. With 3 ports and 5 rates, this adds 15 items.
            if (filter.HasFlag(WpfPortDialogFilter.GenericSerial))
                foreach (var number in GenericSerial.Find())
                    foreach (SerialPortBaudRate rate in System.Enum.GetValues(typeof(SerialPortBaudRate)))
                        Items.Add(new WpfPortDialogItem(new GenericSerial(number, rate)));

            #endregion

            #region SELVINEX INTERFACES

            if (filter.HasFlag(WpfPortDialogFilter.SelvinexSerial))
                foreach (var number in SelvinexSerial.Find())
                    foreach (SerialPortBaudRate rate in System.Enum.GetValues(typeof(SerialPortBaudRate)))
                        Items.Add(new WpfPortDialogItem(new SelvinexSerial(number, rate)));

            // CAN devices likewise get one item for each CanPortBaudRate value.
            if (filter.HasFlag(WpfPortDialogFilter.EsdCan))
                foreach (var device in EsdCan.Find())
                    foreach (CanPortBaudRate rate in System.Enum.GetValues(typeof(CanPortBaudRate)))
                        Items.Add(new WpfPortDialogItem(new EsdCan(device, rate)));

            if (filter.HasFlag(WpfPortDialogFilter.VectorCan))
                foreach (var device in VectorCan.Find())
                    foreach (CanPortBaudRate rate in System.Enum.GetValues(typeof(CanPortBaudRate)))
                        Items.Add(new WpfPortDialogItem(new VectorCan(device, rate)));

            if (filter.HasFlag(WpfPortDialogFilter.PeakCan))
                foreach (var device in PeakCan.Find())
                    foreach (CanPortBaudRate rate in System.Enum.GetValues(typeof(CanPortBaudRate)))
                        Items.Add(new WpfPortDialogItem(new PeakCan(device, rate)));

            if (filter.HasFlag(WpfPortDialogFilter.IxxatCan))
                foreach (var device in IxxatCan.Find())
                    foreach (CanPortBaudRate rate in System.Enum.GetValues(typeof(CanPortBaudRate)))
                        Items.Add(new WpfPortDialogItem(new IxxatCan(device, rate)));

            if (filter.HasFlag(WpfPortDialogFilter.SoftingCan))
                foreach (var name in SoftingCan.Find())
                    foreach (CanPortBaudRate rate in System.Enum.GetValues(typeof(CanPortBaudRate)))
                        Items.Add(new WpfPortDialogItem(new SoftingCan(name, rate)));

            // Profibus and Profinet ports carry no rate here, so each device adds a single item.
            if (filter.HasFlag(WpfPortDialogFilter.HilscherProfibus))
                foreach (var id in HilscherProfibus.Find())
                    Items.Add(new WpfPortDialogItem(new HilscherProfibus(id)));

            if (filter.HasFlag(WpfPortDialogFilter.SiemensProfibus))
                foreach (var id in SiemensProfibus.Find())
                    Items.Add(new WpfPortDialogItem(new SiemensProfibus(id)));

            if (filter.HasFlag(WpfPortDialogFilter.HilscherProfinet))
                foreach (var id in HilscherProfinet.Find())
                    Items.Add(new WpfPortDialogItem(new HilscherProfinet(id)));

            #endregion

            #region LEGACY INTERFACES

            if (filter.HasFlag(WpfPortDialogFilter.SingleSelvinexUsbByName))
                foreach (var name in SelvinexUsb.Find())
                    Items.Add(new WpfPortDialogItem(new SelvinexUsb(name)));

            // Find is called again on every loop pass, and the index is the device's position in
            // that result.
            if (filter.HasFlag(WpfPortDialogFilter.SingleSelvinexUsbByIndex))
                for (byte index = 0; index < SelvinexUsb.Find().Length; index++)
                    Items.Add(new WpfPortDialogItem(new SelvinexUsb(index)));

            // A single multi-port item is added when at least one device of the interface class
            // GUID is listed, however many there are.
            if (filter.HasFlag(WpfPortDialogFilter.MultiSelvinexUsb) && Utils.ListDevices(SelvinexUsb.CLASS_GUID, false).Length > 0)
                Items.Add(new WpfPortDialogItem(new MultiUsbPort(MultiUsbPortInterfaceChannel.SELVINEX)));
            
            #endregion
        }
    }
}
