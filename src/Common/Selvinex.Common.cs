using System;
using System.Linq;

namespace Selvinex.Common
{
	/// <summary>
	/// A condition that holds when the value passes the comparison against at least one entry of
	/// Values; with no values Match is always false.
	/// </summary>
	public class NumericalCondition
	{
		public Object Reference { get; private set; }
		public NumericalConditionComparisonType Comparison { get; private set; }
		public Double[] Values { get; private set; }
		public NumericalCondition(Object reference, NumericalConditionComparisonType comparison, params Double[] values) { Reference = reference; Comparison = comparison; Values = values; }
		public override String ToString() { return Strings.WordSequence(Reference, Comparison, String.Join("; ", Values)); }
		/// <summary>
		/// With several values NotEqual matches unless every entry equals the value, and Less or
		/// Greater effectively test against the largest or smallest entry.
		/// </summary>
		public Boolean Match(Double value) { return Array.Exists(Values, i => (Comparison == NumericalConditionComparisonType.Equal) && (value == i)
																			|| (Comparison == NumericalConditionComparisonType.NotEqual) && (value != i) 
																			|| (Comparison == NumericalConditionComparisonType.Less) && (value < i)
																			|| (Comparison == NumericalConditionComparisonType.LessOrEqual) && (value <= i)
																			|| (Comparison == NumericalConditionComparisonType.Greater) && (value > i)
																			|| (Comparison == NumericalConditionComparisonType.GreaterOrEqual) && (value >= i)); }
	}
}
