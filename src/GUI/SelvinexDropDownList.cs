using System.Windows.Forms;

namespace Selvinex.GUI
{
    /// <summary>
    /// A list to pick from without typing, in the brand colours.
    /// </summary>
    public class SelvinexDropDownList : ComboBox
    {
        /// <summary>
        /// False draws the list flat, for a list that sits inside a frame of its own (a group box).
        /// </summary>
        public bool ShowBorder
        {
            get => FlatStyle != FlatStyle.Flat;
            set => FlatStyle = value ? FlatStyle.Standard : FlatStyle.Flat;
        }

        public SelvinexDropDownList()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            BackColor = new SelvinexColor(SelvinexColorBrandDye.PrimaryText).Color;
            ForeColor = SelvinexColor.TextColor(true, false).Color;
        }

        /// <summary>
        /// Selects the first entry; an empty list stays without selection.
        /// </summary>
        public void SelectFirst()
        {
            if (Items.Count > 0)
            {
                SelectedIndex = 0;
            }
        }
    }
}
