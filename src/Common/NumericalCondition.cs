/*
 * Describes a test of a number against one or more limits under a single comparison, tied to a
 * reference object that is used only in its text form.
 */
using System;

namespace Selvinex.Common
{
    public class NumericalCondition
    {
        public object Reference { get; private set; }
        public NumericalConditionComparisonType Comparison { get; private set; }
        public double[] Values { get; private set; }

        public NumericalCondition(object reference, NumericalConditionComparisonType comparison, params double[] values)
        {
            Reference = reference;
            Comparison = comparison;
            Values = values;
        }

        public override string ToString()
        {
            return Strings.WordSequence(Reference, Comparison, string.Join<double>("; ", Values));
        }

        public bool Match(double value)
        {
            // True if any limit satisfies the comparison and false for an empty array; e.g. Less
            // with {3, 5} matches 4 because 4 < 5, and NotEqual with {1, 2} matches 1 because 1 !=
            // 2.
            return Array.Exists(Values, i =>
                (Comparison == NumericalConditionComparisonType.Equal && value == i) ||
                (Comparison == NumericalConditionComparisonType.NotEqual && value != i) ||
                (Comparison == NumericalConditionComparisonType.Less && value < i) ||
                (Comparison == NumericalConditionComparisonType.LessOrEqual && value <= i) ||
                (Comparison == NumericalConditionComparisonType.Greater && value > i) ||
                (Comparison == NumericalConditionComparisonType.GreaterOrEqual && value >= i));
        }
    }
}
