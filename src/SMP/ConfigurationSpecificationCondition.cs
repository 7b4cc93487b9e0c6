/*
 * Describes a numeric condition that carries a subject parameter code on top of the compared code,
 * comparison type and values passed to the base condition; a subject of zero is exposed as
 * SUBJECT_ALL.
 */
using Selvinex.Common;

namespace Selvinex.SMP
{
    // class - condition for ModuleConfiguration
    // The condition applies to a configuration of a certain subject.

    internal class ConfigurationSpecificationCondition : NumericalCondition
    {
        // constants

        public const SmpAdiParamCode SUBJECT_ALL = 0;

        // properties

        public SmpAdiParamCode Subject { get; private set; }

        // constructor

        public ConfigurationSpecificationCondition(SmpAdiParamCode subject, SmpAdiParamCode code, NumericalConditionComparisonType comparison, params double[] values) : base(code, comparison, values)
        {
            Subject = subject;
        }

        // methods

        public override string ToString()
        {
            // The text form puts the subject in front of the base condition's text.
            return Strings.WordSequence(Subject, base.ToString());
        }
    }
}
