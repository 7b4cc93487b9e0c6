/*
 * A fixed-size dialog that asks for one line of text in a labelled group box, with OK and Cancel
 * buttons, and can mask the input with asterisks. Input reads and sets the text. When the text is
 * mandatory, OK is disabled while the box is empty.
 */
using System.Windows.Forms;

using Selvinex.Common;

using System.Drawing;

namespace Selvinex.GUI {

  public class InputTextDialog : SelvinexForm {
    private const int OUTER_INDENT = 12;
    private const int INPUT_CONTROL_HEIGHT = 24;
    private const int GROUP_BOX_TOP_PADDING = 22;

    private readonly bool mandatory;

    public string Input {
      get => textBox.Text;
      set => textBox.Text = value;
    }

    private readonly SelvinexButton buttonOk = new SelvinexButton(string.Empty, DialogResult.OK, SelvinexButtonColorScheme.Azure);

    private readonly SelvinexButton buttonCancel = new SelvinexButton(string.Empty, DialogResult.Cancel, SelvinexButtonColorScheme.Azure);

    private readonly SelvinexTextBox textBox = new SelvinexTextBox();

    private readonly SelvinexGroupBox groupBox = new SelvinexGroupBox();

    public InputTextDialog(string caption, string label, bool mandatory, bool mask) {
      Text = caption;
      this.mandatory = mandatory;

      if(mask) {
        textBox.PasswordChar = '*';
      }

      textBox.ShowBorder = false;
      // Each edit, including setting Input, re-checks whether OK may be enabled.
      textBox.TextChanged += OnTextChanged;

      groupBox.Text = label;
      groupBox.Controls.Add(textBox);

      Controls.Add(groupBox);

      buttonOk.Text = Localizer.TEXT_BUTTON_OK.GetString();
      // Enter triggers OK and Esc triggers Cancel.
      AcceptButton = buttonOk;

      Controls.Add(buttonOk);

      buttonCancel.Text = Localizer.TEXT_BUTTON_CANCEL.GetString();
      CancelButton = buttonCancel;

      Controls.Add(buttonCancel);

      groupBox.Location = new Point(OUTER_INDENT, OUTER_INDENT);
      // The width covers both buttons and the 6-pixel gap between them.
      groupBox.Size = new Size(buttonOk.Width + buttonCancel.Width + 6, 52);

      textBox.Location = new Point(6, GROUP_BOX_TOP_PADDING);
      // The group box width minus 12 leaves 6 pixels on each side of the text box.
      textBox.Width = groupBox.Width - OUTER_INDENT;

      buttonOk.Location = new Point(OUTER_INDENT, groupBox.Bottom + 6);
      buttonCancel.Location = new Point(buttonOk.Right + 6, groupBox.Bottom + 6);

      // Adds the 12-pixel outer margin past Cancel on the right and below.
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

        textBox.Dispose();

        groupBox.Dispose();
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Runs the check once on load so OK starts disabled for an empty mandatory field, which
    /// TextChanged alone would miss.
    /// </summary>
    private void OnFormLoad(object sender, System.EventArgs e) => OnTextChanged(sender, e);

    /// <summary>
    /// Only emptiness counts, so a single space enables OK.
    /// </summary>
    private void OnTextChanged(object sender, System.EventArgs e) => buttonOk.Enabled = !mandatory || !string.IsNullOrEmpty(Input);
  }
}
