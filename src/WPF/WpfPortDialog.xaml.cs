/*
 * Modal dialog for picking a communication port and its rate from devices found by a background
 * search. The constructor starts a WpfPortDialogTask, and its finish or fail event fills the
 * interface list with port names. Picking a name fills the rate list, and picking a rate sets
 * Selection and enables OK. The preselection string steers which name and rate are chosen first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Selvinex.Common;
using Selvinex.IO;

namespace Selvinex.WPF
{
    public partial class WpfPortDialog : ZoomWindow, IListener
    {
        #region Properties

        public string Selection { get; private set; }

        #endregion

        private string preselection;
        private WpfPortDialogTask task;
        private WpfPortDialog(string title, ZoomWindow anchor, string preselection, WpfPortDialogFilter filter)
        {
            InitializeComponent();
            this.Title = title;
            this.Owner = anchor;
            this.ContentZoom = anchor.ContentZoom;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.preselection = preselection;
            (task = new WpfPortDialogTask(this, filter)).Launch();
        }

        #region XAML EVENTS

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            wpfGroupBoxInterface.Text = Localizer.GetString(Localizer.TEXT_LABEL_COMMUNICATION_INTERFACE);
            wpfComboBoxInterface.HintEmpty = Localizer.GetString(Localizer.TEXT_HINT_SEARCHING);
            wpfGroupBoxRate.Text = Localizer.GetString(Localizer.TEXT_LABEL_BAUD_RATE);
            wpfButtonOk.Text = Localizer.GetString(Localizer.TEXT_BUTTON_OK);
            wpfButtonCancel.Text = Localizer.GetString(Localizer.TEXT_BUTTON_CANCEL);
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Ends a search that is still running when the window closes.
            if (task.Running)
            {
                task.Terminate(0);
            }
        }

        #endregion

        #region INTERFACES

        public void OnEvent(TimeEvent e)
        {
            if (e is TaskThread.FinishEvent || e is TaskThread.FailEvent)
            {
                // Events may arrive off the UI thread, so the list update runs through the
                // window's dispatcher.
                this.Dispatcher.Invoke(new Action(OnSearchFinished));
            }
        }

        #endregion

        private void OnSearchFinished()
        {
            wpfComboBoxInterface.HintEmpty = Localizer.GetString(Localizer.TEXT_HINT_NONE_FOUND);
            // Items repeat a port name once per rate, so each name is added only once. A name is
            // selected when preselection starts with it, and a later match replaces an earlier one
            // because SelectLast picks the entry just added.
            foreach (var item in task.Items)
            {
                if (!wpfComboBoxInterface.Items.Contains(item.Port.Name))
                {
                    wpfComboBoxInterface.Items.Add(item.Port.Name);
                    if (preselection.StartsWith(item.Port.Name))
                    {
                        wpfComboBoxInterface.SelectLast();
                    }
                }
            }
        }

        private void OnInterfaceChanged(WpfComboBoxSelectionChanged e)
        {
            wpfComboBoxRate.Items.Clear();
            List<WpfPortDialogItem> items = task.Items.FindAll(i => e.Item.Equals(i.Port.Name));
            items.ForEach(i => wpfComboBoxRate.Items.Add(i));

            WpfPortDialogItem item;
            // Selection order is the item whose full port string equals preselection, then the
            // item marked default, then the first entry.
            if ((item = items.Find(i => i.Port.ToString() == preselection)) != null || (item = items.Find(i => i.IsDefault)) != null)
            {
                wpfComboBoxRate.SelectedItem = item;
            }
            else
            {
                wpfComboBoxRate.SelectFirst();
            }
            // A single rate, as with a Profibus item, leaves nothing to choose, so the list is
            // disabled.
            wpfComboBoxRate.IsEnabled = wpfComboBoxRate.Items.Count > 1;
        }

        private void OnRateChanged(WpfComboBoxSelectionChanged e)
        {
            // A negative index means nothing is selected, so Selection and the OK button are left
            // unchanged.
            if (e.Index >= 0)
            {
                Selection = (e.Item as WpfPortDialogItem).Port.ToString();
                wpfButtonOk.IsEnabled = true;
            }
        }

        private void OnClick(WpfButtonClick e)
        {
            DialogResult = true;
        }

        private void OnCancel(WpfButtonClick e)
        {
            DialogResult = false;
        }

        #region PUBLIC STATIC

        public static bool Select(string title, ZoomWindow anchor, string preselection, WpfPortDialogFilter filter, out string selection)
        {
            var dialog = new WpfPortDialog(title, anchor, preselection, filter);
            // Selection is handed out whatever the result, so the returned flag tells whether it
            // applies.
            var value = dialog.ShowDialog().Value;
            selection = dialog.Selection;
            return value;
        }

        #endregion
    }
}
