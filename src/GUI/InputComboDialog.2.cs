using System;
using System.Drawing;
using System.Windows.Forms;

using Selvinex.Common;

namespace Selvinex.GUI
{
   /// <summary>
   /// Lets the user pick one entry from a drop-down list. Input is the selected index, and it is -1
   /// while nothing is selected.
   /// </summary>
   public class InputComboDialog : SelvinexForm
   {
      private const int OUTER_INDENT          =  12;
      private const int INPUT_CONTROL_HEIGHT  =  24;
      private const int GROUP_BOX_TOP_PADDING =  22;


      private SelvinexButton buttonOk                          = new SelvinexButton(string.Empty, DialogResult.OK, SelvinexButtonColorScheme.Azure);
      private SelvinexButton buttonCancel                      = new SelvinexButton(string.Empty, DialogResult.Cancel, SelvinexButtonColorScheme.Azure);
      private SelvinexDropDownList comboBox                    = new SelvinexDropDownList();
      private SelvinexGroupBox groupBox                        = new SelvinexGroupBox();

      private bool mandatory                                 = false;

      public int Input
      {
         get { return comboBox.SelectedIndex; }
         set { comboBox.SelectedIndex = value; }
      }

      public InputComboDialog(string caption, string label, bool mandatory, params object[] items)
      {
         Text                   = caption;
         this.mandatory         = mandatory;

         comboBox.Items.AddRange(items);
         comboBox.ShowBorder    = false;
         comboBox.SelectedIndexChanged += new EventHandler(OnSelectedIndexChanged);

         groupBox.Text          = label;
         groupBox.Controls.Add(comboBox);
         Controls.Add(groupBox);

         buttonOk.Text          = Localizer.GetString(LocalizerCaption.ButtonOk);
         AcceptButton           = buttonOk;
         Controls.Add(buttonOk);

         buttonCancel.Text      = Localizer.GetString(LocalizerCaption.ButtonCancel);
         CancelButton           = buttonCancel;
         Controls.Add(buttonCancel);

         groupBox.Location      = new Point(OUTER_INDENT, OUTER_INDENT);
         // The box is as wide as both buttons plus the 6 px gap between them, so it lines up with
         // the button row. For example, two 75 px buttons give a width of 156. The height fits the
         // combo box below the caption padding, plus a 6 px margin.
         groupBox.Size          = new Size(buttonOk.Width + buttonCancel.Width + 6, INPUT_CONTROL_HEIGHT + GROUP_BOX_TOP_PADDING + 6);
         
            comboBox.Location   = new Point(6, 22);
            // The combo box starts 6 px in, and subtracting 12 leaves the same 6 px margin on the
            // right.
            comboBox.Width      = groupBox.Width - OUTER_INDENT;
         
         buttonOk.Location      = new Point(OUTER_INDENT, groupBox.Bottom + 6);
         buttonCancel.Location  = new Point(buttonOk.Right + 6, groupBox.Bottom + 6);

         ClientSize             = new Size(buttonCancel.Right + OUTER_INDENT, buttonCancel.Bottom + OUTER_INDENT);
         FormBorderStyle        = FormBorderStyle.FixedDialog;
         MaximizeBox            = false;
         MinimizeBox            = false;

         Load                   += new EventHandler(OnFormLoad);

      } // InputComboDialog

      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            buttonOk.Dispose();
            buttonCancel.Dispose();
            comboBox.Dispose();
            groupBox.Dispose();
         }

         base.Dispose(disposing);

      } // Dispose

      private void OnFormLoad(object sender, EventArgs e)
      {
         // SelectedIndexChanged does not fire for the starting selection, so this call sets the
         // initial OK state. Without it, a mandatory dialog opened with no selection would still
         // allow OK.
         OnSelectedIndexChanged(sender, e);

      } // OnFormLoad

      private void OnSelectedIndexChanged(object sender, EventArgs e)
      {
         // OK is blocked only when a choice is mandatory and no item is selected (index -1).
         buttonOk.Enabled = !mandatory || !(Input < 0);
      }

   } // InputComboDialog

} // Selvinex.GUI
