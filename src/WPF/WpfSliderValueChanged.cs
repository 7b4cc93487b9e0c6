using System.Windows.Controls;
using System.Windows;

using Selvinex.Common;

namespace Selvinex.WPF
{
/// <summary>
/// Event raised when a WpfSlider's value changes, carrying the new value.
/// </summary>
public class WpfSliderValueChanged : TimeEvent
{
public double Value { get; private set; }

/// <summary>
/// Internal, so only code in this assembly can raise it.
/// </summary>
internal WpfSliderValueChanged(WpfSlider sender, double value) : base(sender)
{
Value = value;
}

public override string ToString()
{
return Strings.WordSequence(base.ToString(), Value);
}
}
}
