namespace Selvinex.Foreign.PdfFileWriter {

	/// <summary>
	/// A run of text together with the kerning adjustment applied before it.
	/// </summary>
	public class KerningAdjust {
		public string Text;
		public double Adjust;
		
		public KerningAdjust(string Text, double Adjust) {
			this.Text = Text;
			this.Adjust = Adjust;
		}
	}
}
