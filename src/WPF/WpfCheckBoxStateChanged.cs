/*
 * Carries a checkbox's new checked state on top of the sender recorded by the TimeEvent base. Only
 * same-assembly code can construct it, and the state cannot change afterwards.
 */
using Selvinex;
using Selvinex.Common;
using System.Windows;
using System.Windows.Controls;
namespace Selvinex.WPF
{
	/// <summary>
	/// CheckBoxの状態変更イベントデータ。
	/// </summary>
	public class WpfCheckBoxStateChanged : TimeEvent
	{
		/// <summary>
		/// チェック状態判定。
		/// </summary>
		public bool Check { get; private set; }

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="check">チェック状態</param>
		internal WpfCheckBoxStateChanged(WpfCheckBox sender, bool check)
			: base(sender)
		{
			// 値の設定
			Check = check;
		}

		/// <summary>
		/// 文字列表現を取得する。
		/// </summary>
		/// <returns>文字列表現</returns>
		public override string ToString()
		{
			// イベント生起時間 Check
			// The text is the base event's text followed by the Check value, joined by
			// Strings.WordSequence.
			return Strings.WordSequence(new object[] { base.ToString(), Check });
		}
	}
}
