/*
 * A fixed-size dialog that asks for one choice from a drop-down placed in a labelled group box,
 * with OK and Cancel buttons. The caller supplies the items and reads the chosen index through
 * Input. When the choice is mandatory, OK stays disabled until something is selected. The layout
 * is computed in code from the button widths.
 */
using Selvinex.Common;

using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Selvinex.GUI {
  public class InputComboDialog : SelvinexForm {
    private const int OUTER_INDENT = 12;
    private const int INPUT_CONTROL_HEIGHT = 24;
    private const int GROUP_BOX_TOP_PADDING = 22;

    private readonly bool mandatory;

    /// <summary>
    /// SelectedIndex is -1 while nothing is chosen; setting an index outside the item range throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public int Input {
      get => comboBox.SelectedIndex;
      set => comboBox.SelectedIndex = value;
    }

    private readonly SelvinexButton buttonOk = new SelvinexButton(string.Empty, DialogResult.OK, SelvinexButtonColorScheme.Azure);

    private readonly SelvinexButton buttonCancel = new SelvinexButton(string.Empty, DialogResult.Cancel, SelvinexButtonColorScheme.Azure);

    private readonly SelvinexDropDownList comboBox = new SelvinexDropDownList();

    private readonly SelvinexGroupBox groupBox = new SelvinexGroupBox();

    public InputComboDialog(string caption, string label, bool mandatory, params object[] items) {
      Text = caption;
      this.mandatory = mandatory;

      comboBox.Items.AddRange(items);
      comboBox.ShowBorder = false;
      // Setting Input also runs the OK check through this event.
      comboBox.SelectedIndexChanged += OnSelectedIndexChanged;

      groupBox.Text = label;
      groupBox.Controls.Add(comboBox);

      Controls.Add(groupBox);

      buttonOk.Text = Localizer.TEXT_BUTTON_OK.GetString();
      // Enter triggers OK and Esc triggers Cancel.
      AcceptButton = buttonOk;

      Controls.Add(buttonOk);

      buttonCancel.Text = Localizer.TEXT_BUTTON_CANCEL.GetString();
      CancelButton = buttonCancel;

      Controls.Add(buttonCancel);

      groupBox.Location = new Point(OUTER_INDENT, OUTER_INDENT);
      // The group box spans both buttons plus their 6-pixel gap, so its width matches the button
      // row.
      groupBox.Size = new Size(buttonOk.Width + buttonCancel.Width + 6, 52);

      comboBox.Location = new Point(6, GROUP_BOX_TOP_PADDING);
      // Subtracting 12 leaves a 6-pixel inset on each side of the drop-down.
      comboBox.Width = groupBox.Width - OUTER_INDENT;

      buttonOk.Location = new Point(OUTER_INDENT, groupBox.Bottom + 6);
      buttonCancel.Location = new Point(buttonOk.Right + 6, groupBox.Bottom + 6);

      // The client area ends 12 pixels beyond Cancel's right and bottom edges, matching the outer
      // margin.
      ClientSize = new Size(buttonCancel.Right + OUTER_INDENT, buttonCancel.Bottom + OUTER_INDENT);

      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;

      Load += OnFormLoad;
    }

    protected override void Dispose(bool disposing) {
      if(disposing) {
        buttonOk.Dispose();
        buttonCancel.Dispose();

        comboBox.Dispose();

        groupBox.Dispose();
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Runs the check once on load, because no selection change fires for the initial state.
    /// </summary>
    private void OnFormLoad(object sender, System.EventArgs e) => OnSelectedIndexChanged(sender, e);

    private void OnSelectedIndexChanged(object sender, System.EventArgs e) => buttonOk.Enabled = !mandatory || !(Input < 0);
  }
}
