/*
 * Carries a progress bar's new value as a timed event, printed after the base text.
 */
using Selvinex.Common;

namespace Selvinex.WPF;
public class WpfProgressBarValueChanged : TimeEvent {
  public double Value { get; private set; }
  /// <summary>
  /// Internal, so only this assembly can raise it.
  /// </summary>
  internal WpfProgressBarValueChanged(WpfProgressBar sender, double value) : base(sender) {
    Value = value;
  }
  public override string ToString() {
    return Strings.WordSequence(base.ToString(), Value);
  }
}
