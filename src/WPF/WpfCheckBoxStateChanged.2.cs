using System.Windows;
using System.Windows.Controls;

using Selvinex.Common;


namespace Selvinex.WPF {
	/// <summary>
	/// Event raised when a WPF check box changes state; Check holds the new state.
	/// </summary>
	public class WpfCheckBoxStateChanged : TimeEvent {
		public bool Check { get; private set; }


		internal WpfCheckBoxStateChanged(WpfCheckBox sender, bool check) : base(sender) {
			this.Check = check;
		}


		public override string ToString() {
			return Strings.WordSequence(new object[] { base.ToString(), Check });
		}
	}
}
