using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Selvinex.Common;
using Selvinex.IO;
using Selvinex.Wrapping;

namespace Selvinex.GUI
{
    /// <summary>
    /// Modal picker for a communication port. The search runs on a background task; a timer polls
    /// it on the UI thread, so the controls are only filled and enabled once the task has stopped.
    /// </summary>
    public class SelectPortDialog : SelvinexForm
    {
        /// <summary>
        /// Holds the port passed in until the user changes the baud rate; after that it is the port
        /// object from the search whose name and rate match both lists. Picking only an interface
        /// does not update it.
        /// </summary>
        public CommunicationPort Port { get; private set; }
        private SelvinexButton buttonOk = new SelvinexButton(String.Empty, DialogResult.OK, SelvinexButtonColorScheme.Azure);
        private SelvinexButton buttonCancel = new SelvinexButton(String.Empty, DialogResult.Cancel, SelvinexButtonColorScheme.Azure);
        private SelvinexDropDownList dropDownListCommunicationInterface = new SelvinexDropDownList();
        private SelvinexGroupBox groupBoxCommunicationInterface = new SelvinexGroupBox();
        private SelvinexDropDownList dropDownListBaudRate = new SelvinexDropDownList();
        private SelvinexGroupBox groupBoxBaudRate = new SelvinexGroupBox();
        private Timer timer = new Timer();
        private SelectPortDialogTask task;

        const int OUTER_INDENT = 12;
        const int GROUP_BOX_TOP_PADDING = 22;
        const int DROP_DOWN_LIST_HEIGHT = 24;

        public SelectPortDialog(String caption, CommunicationPort port, CommunicationPortInterfaceType[] types)
        {
            this.Text = caption;
            this.Port = port;
            // A null type filter means every interface type is searched.
            this.task = new SelectPortDialogTask(types ==  null ? (CommunicationPortInterfaceType[])Enum.GetValues(typeof(CommunicationPortInterfaceType)) : types);

            // OK stays disabled and shows the searching hint until the timer finds the task
            // finished with at least one port.
            this.buttonOk.Enabled = false;
            this.buttonOk.Text = Localizer.GetString(Localizer.TEXT_HINT_SEARCHING);
            this.Controls.Add(this.buttonOk);
            this.AcceptButton = this.buttonOk;

            this.buttonCancel.Text = Localizer.GetString(Localizer.TEXT_BUTTON_CANCEL);
            this.Controls.Add(this.buttonCancel);
            this.CancelButton = this.buttonCancel;

            this.dropDownListCommunicationInterface.Enabled = false;
            this.dropDownListCommunicationInterface.ShowBorder = false;
            this.dropDownListCommunicationInterface.SelectedIndexChanged += new EventHandler(OnCommunicationInterfaceChange);

            this.groupBoxCommunicationInterface.Text = Localizer.GetString(Localizer.TEXT_LABEL_COMMUNICATION_INTERFACE);
            this.groupBoxCommunicationInterface.Controls.Add(this.dropDownListCommunicationInterface);
            this.Controls.Add(this.groupBoxCommunicationInterface);

            this.dropDownListBaudRate.Enabled = false;
            this.dropDownListBaudRate.ShowBorder = false;
            this.dropDownListBaudRate.SelectedIndexChanged += new EventHandler(OnBaudRateChange);

            this.groupBoxBaudRate.Text = Localizer.GetString(Localizer.TEXT_LABEL_BAUD_RATE);
            this.groupBoxBaudRate.Controls.Add(this.dropDownListBaudRate);
            this.Controls.Add(this.groupBoxBaudRate);

            this.groupBoxCommunicationInterface.Location = new Point(OUTER_INDENT, OUTER_INDENT);
            // Both group boxes share one size, as wide as the two buttons plus the 6 pixel gap, so
            // the three rows line up.
            this.groupBoxCommunicationInterface.Size = this.groupBoxBaudRate.Size = new Size(this.buttonOk.Width + this.buttonCancel.Width + 6, GROUP_BOX_TOP_PADDING + DROP_DOWN_LIST_HEIGHT + 6);
            this.groupBoxBaudRate.Location = new Point(OUTER_INDENT, this.groupBoxCommunicationInterface.Bottom + 6);

            // Both lists sit at the same offset inside their group boxes, half the outer indent
            // from the left and below the caption padding.
            this.dropDownListCommunicationInterface.Location = this.dropDownListBaudRate.Location = new Point(OUTER_INDENT / 2, GROUP_BOX_TOP_PADDING);
            this.dropDownListCommunicationInterface.Width = this.dropDownListBaudRate.Width = this.groupBoxCommunicationInterface.Width - OUTER_INDENT;

            this.buttonOk.Location = new Point(OUTER_INDENT, this.groupBoxBaudRate.Bottom + OUTER_INDENT / 2);
            this.buttonCancel.Location = new Point(this.buttonOk.Right + OUTER_INDENT / 2, this.groupBoxBaudRate.Bottom + OUTER_INDENT / 2);

            // The client size is derived from the Cancel button, so the button layout has to be
            // set before this line.
            this.ClientSize = new Size(this.buttonCancel.Right + OUTER_INDENT, this.buttonCancel.Bottom + OUTER_INDENT);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            this.Load += new EventHandler(OnFormLoad);
            this.FormClosing += new FormClosingEventHandler(OnFormClosing);
            this.timer.Tick += new EventHandler(OnTimerTick);
        }

        public SelectPortDialog(String caption, CommunicationPort port)
            : this(caption, port, null)
        {
        }

        public SelectPortDialog(String caption, CommunicationPortInterfaceType[] types)
            : this(caption, null, types)
        {
        }

        public SelectPortDialog(String caption)
            : this(caption, null, null)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.buttonOk.Dispose();
                this.buttonCancel.Dispose();
                this.dropDownListCommunicationInterface.Dispose();
                this.groupBoxCommunicationInterface.Dispose();
                this.dropDownListBaudRate.Dispose();
                this.groupBoxBaudRate.Dispose();
                this.timer.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The search only starts when the form loads, so a dialog that is built but never shown
        /// runs no task.
        /// </summary>
        private void OnFormLoad(Object sender, EventArgs e)
        {
            this.task.Launch();
            this.timer.Start();
        }

        /// <summary>
        /// The task is ended on close, so closing during the search does not leave it running after
        /// the dialog is gone.
        /// </summary>
        private void OnFormClosing(Object sender, FormClosingEventArgs e)
        {
            this.task.Terminate(0);
        }

        /// <summary>
        /// The timer keeps polling until the task stops; then it is stopped so the lists are filled
        /// only once.
        /// </summary>
        private void OnTimerTick(Object sender, EventArgs e)
        {
            if (!this.task.Running)
            {
                this.timer.Stop();

                if (this.task.Ports.Length > 0)
                {
                    // Empty strings are used when there is no current port or the port has no
                    // rate, so the name and rate lookups simply find no match.
                    String currentPortName = String.Empty;
                    String currentBaudRate = String.Empty;

                    if (this.Port != null)
                    {
                        currentPortName = this.Port.Name;

                        if (this.Port is SerialPort)
                        {
                            currentBaudRate = ((Int32)(this.Port as SerialPort).Rate).ToString();
                        }
                        else if (this.Port is CanPort)
                        {
                            currentBaudRate = ((Int32)(this.Port as CanPort).Rate).ToString();
                        }
                    }

                    // The search returns one entry per port and rate, so the same name comes back
                    // many times; each name is listed only once.
                    foreach (CommunicationPort port in this.task.Ports)
                    {
                        if (!this.dropDownListCommunicationInterface.Items.Contains(port.Name))
                        {
                            this.dropDownListCommunicationInterface.Items.Add(port.Name);
                        }
                    }

                    // Selecting an interface raises OnCommunicationInterfaceChange, which refills
                    // the baud rate list. The current rate can only be looked up after that, which
                    // is why the lookup is nested here.
                    if (this.dropDownListCommunicationInterface.Items.IndexOf(currentPortName) >= 0)
                    {
                        this.dropDownListCommunicationInterface.SelectedIndex = this.dropDownListCommunicationInterface.Items.IndexOf(currentPortName);

                        if (this.dropDownListBaudRate.Items.IndexOf(currentBaudRate) >= 0)
                        {
                            this.dropDownListBaudRate.SelectedIndex = this.dropDownListBaudRate.Items.IndexOf(currentBaudRate);
                        }
                    }
                    else
                    {
                        // If the current port was not found, the first interface is taken, which
                        // also fills the rate list through the change event.
                        this.dropDownListCommunicationInterface.SelectFirst();
                    }

                    this.dropDownListCommunicationInterface.Enabled = true;
                    this.buttonOk.Text = Localizer.GetString(Localizer.TEXT_BUTTON_OK);
                    this.buttonOk.Enabled = true;
                }
                else
                {
                    // With nothing found, OK stays disabled and its text carries the message, so
                    // the dialog can only be cancelled.
                    this.buttonOk.Text = Localizer.GetString(Localizer.TEXT_HINT_NONE_FOUND);
                }
            }
        }

        /// <summary>
        /// Rebuilds the rate list from every search entry with the chosen name, in search order.
        /// </summary>
        private void OnCommunicationInterfaceChange(Object sender, EventArgs e)
        {
            this.dropDownListBaudRate.Items.Clear();

            foreach (CommunicationPort port in this.task.Ports)
            {
                if (this.dropDownListCommunicationInterface.Text == port.Name)
                {
                    String baudRate = String.Empty;

                    if (port is SerialPort)
                    {
                        baudRate = ((Int32)(port as SerialPort).Rate).ToString();
                    }
                    else if (port is CanPort)
                    {
                        baudRate = ((Int32)(port as CanPort).Rate).ToString();
                    }

                    this.dropDownListBaudRate.Items.Add(baudRate);

                    // Preselects a default rate: 9600 for serial, 500000 for CAN. Profibus and USB
                    // ports have no rate, so their single entry is selected. When several entries
                    // match, the last one wins.
                    if (baudRate == 9600.ToString() ||
                        baudRate == 500000.ToString() ||
                        port is ProfibusPort ||
                        port is SingleUsbPort ||
                        port is MultiUsbPort)
                    {
                        this.dropDownListBaudRate.SelectedIndex = this.dropDownListBaudRate.Items.Count - 1;
                    }

                    // Ports without a rate add one empty entry; the list is then disabled so it
                    // shows only that entry.
                    this.dropDownListBaudRate.Enabled = baudRate != String.Empty;
                }
            }
        }

        /// <summary>
        /// Sets Port to the first entry matching both the chosen name and rate. For rateless ports
        /// both sides are empty strings, so the name alone decides.
        /// </summary>
        private void OnBaudRateChange(Object sender, EventArgs e)
        {
            foreach (CommunicationPort port in this.task.Ports)
            {
                String currentBaudRate = String.Empty;

                if (port is SerialPort)
                {
                    currentBaudRate = ((Int32)(port as SerialPort).Rate).ToString();
                }
                else if (port is CanPort)
                {
                    currentBaudRate = ((Int32)(port as CanPort).Rate).ToString();
                }

                if (this.dropDownListCommunicationInterface.Text == port.Name && this.dropDownListBaudRate.Text == currentBaudRate)
                {
                    this.Port = port;

                    break;
                }
            }
        }

        /// <summary>
        /// Runs on the background task. It builds one port object per device and baud rate (for
        /// example 2 serial devices and 10 rates give 20 entries), so the dialog can choose a rate
        /// just by picking an object. The result is grouped by type and vendor in the order checked
        /// here, which fixes the order of names in the list.
        /// </summary>
        public static CommunicationPort[] FindPorts(CommunicationPortInterfaceType[] types)
        {
            List<CommunicationPort> found = new List<CommunicationPort>();
            // Every value of the vendor enum is taken, so each vendor check below passes as long
            // as that enum value exists. Each check still ties its branch to a named vendor.
            CommunicationPortInterfaceVendor[] vendors = (CommunicationPortInterfaceVendor[])Enum.GetValues(typeof(CommunicationPortInterfaceVendor));

            if (Array.Exists<CommunicationPortInterfaceType>(types, delegate(CommunicationPortInterfaceType i) { return i == CommunicationPortInterfaceType.Serial; }))
            {
                SerialPortBaudRate[] rates = (SerialPortBaudRate[])Enum.GetValues(typeof(SerialPortBaudRate));

                if (Array.Exists<CommunicationPortInterfaceVendor>(vendors, delegate(CommunicationPortInterfaceVendor i) { return i == CommunicationPortInterfaceVendor.Generic; }))
                {
                    // Each Find call returns device identifiers in the vendor's own form: byte
                    // numbers, a device record, a 64-bit number or a string id.
                    foreach (Byte number in GenericSerial.Find())
                    {
                        foreach (SerialPortBaudRate rate in rates)
                        {
                            found.Add(new GenericSerial(number, rate));
                        }
                    }
                }

                if (Array.Exists<CommunicationPortInterfaceVendor>(vendors, delegate(CommunicationPortInterfaceVendor i) { return i == CommunicationPortInterfaceVendor.SELVINEX; }))
                {
                    foreach (Byte number in SelvinexSerial.Find())
                    {
                        foreach (SerialPortBaudRate rate in rates)
                        {
                            found.Add(new SelvinexSerial(number, rate));
                        }
                    }
                }
            }

            if (Array.Exists<CommunicationPortInterfaceType>(types, delegate(CommunicationPortInterfaceType i) { return i == CommunicationPortInterfaceType.CAN; }))
            {
                CanPortBaudRate[] rates = (CanPortBaudRate[])Enum.GetValues(typeof(CanPortBaudRate));

                if (Array.Exists<CommunicationPortInterfaceVendor>(vendors, delegate(CommunicationPortInterfaceVendor i) { return i == CommunicationPortInterfaceVendor.ESD; }))
                {
                    foreach (Byte number in EsdCan.Find())
                    {
                        foreach (CanPortBaudRate rate in rates)
                        {
                            found.Add(new EsdCan(number, rate));
                        }
                    }
                }

                if (Array.Exists<CommunicationPortInterfaceVendor>(vendors, delegate(CommunicationPortInterfaceVendor i) { return i == CommunicationPortInterfaceVendor.Vector; }))
                {
                    foreach (Byte number in VectorCan.Find())
                    {
                        foreach (CanPortBaudRate rate in rates)
                        {
                            found.Add(new VectorCan(number, rate));
                        }
                    }
                }

                if (Array.Exists<CommunicationPortInterfaceVendor>(vendors, delegate(CommunicationPortInterfaceVendor i) { return i == CommunicationPortInterfaceVendor.PEAK; }))
                {
                    foreach (PcanbasicCanDevice device in PeakCan.Find())
                    {
                        foreach (CanPortBaudRate rate in rates)
                        {
                            found.Add(new PeakCan(device, rate));
                        }
                    }
                }

                if (Array.Exists<CommunicationPortInterfaceVendor>(vendors, delegate(CommunicationPortInterfaceVendor i) { return i == CommunicationPortInterfaceVendor.IXXAT; }))
                {
                    foreach (Int64 number in IxxatCan.Find())
                    {
                        foreach (CanPortBaudRate rate in rates)
                        {
                            found.Add(new IxxatCan(number, rate));
                        }
                    }
                }

                if (Array.Exists<CommunicationPortInterfaceVendor>(vendors, delegate(CommunicationPortInterfaceVendor i) { return i == CommunicationPortInterfaceVendor.Softing; }))
                {
                    foreach (String id in SoftingCan.Find())
                    {
                        foreach (CanPortBaudRate rate in rates)
                        {
                            found.Add(new SoftingCan(id, rate));
                        }
                    }
                }
            }

            if (Array.Exists<CommunicationPortInterfaceType>(types, delegate(CommunicationPortInterfaceType i) { return i == CommunicationPortInterfaceType.Profibus; }))
            {
                if (Array.Exists<CommunicationPortInterfaceVendor>(vendors, delegate(CommunicationPortInterfaceVendor i) { return i == CommunicationPortInterfaceVendor.Hilscher; }))
                {
                    // Profibus ports take no rate, so each device adds just one entry.
                    foreach (Byte number in HilscherProfibus.Find())
                    {
                        found.Add(new HilscherProfibus(number));
                    }
                }

                if (Array.Exists<CommunicationPortInterfaceVendor>(vendors, delegate(CommunicationPortInterfaceVendor i) { return i == CommunicationPortInterfaceVendor.Siemens; }))
                {
                    foreach (Byte id in SiemensProfibus.Find())
                    {
                        found.Add(new SiemensProfibus(id));
                    }
                }
            }

            if (Array.Exists<CommunicationPortInterfaceType>(types, delegate(CommunicationPortInterfaceType i) { return i == CommunicationPortInterfaceType.USB; }))
            {
                // USB adds a single shared port when any device of the class is present, no matter
                // how many devices there are.
                if (Array.Exists<CommunicationPortInterfaceVendor>(vendors, delegate(CommunicationPortInterfaceVendor i) { return i == CommunicationPortInterfaceVendor.Generic; }) && Utils.ListDevices(SelvinexUsb.CLASS_GUID, false).Length > 0)
                {
                    found.Add(new MultiUsbPort(MultiUsbPortInterfaceChannel.SELVINEX));
                }
            }

            return found.ToArray();
        }
    }

    /// <summary>
    /// Runs FindPorts off the UI thread. Ports starts as an empty array, so the dialog can read it
    /// before the search finishes without null checks.
    /// </summary>
    class SelectPortDialogTask : TaskThread
    {
        public CommunicationPortInterfaceType[] Types { get; private set; }
        public CommunicationPort[] Ports { get; private set; }

        public SelectPortDialogTask(CommunicationPortInterfaceType[] types)
        {
            this.Types = types;
            this.Ports = new CommunicationPort[0];
        }

        protected override void ExecuteTask()
        {
            // The whole array is replaced at once when the search completes, so the dialog never
            // sees a half-filled list.
            this.Ports = SelectPortDialog.FindPorts(this.Types);
        }
    }
}
