using System;
using Selvinex.Common;

namespace Selvinex.SMP
{
	class ConfigurationSpecificationCondition : NumericalCondition
	{
		/// <summary>
		/// Zero as the subject marks a condition that applies to every subject.
		/// </summary>
		public const SmpAdiParamCode SUBJECT_ALL = 0;
		public SmpAdiParamCode Subject { get; private set; }
		/// <summary>
		/// The parameter code becomes the base Reference, so ToString prints the subject followed
		/// by code, comparison and values.
		/// </summary>
		public ConfigurationSpecificationCondition(SmpAdiParamCode subject, SmpAdiParamCode code, NumericalConditionComparisonType comparison, params Double[] values) : base(code, comparison, values) { Subject = subject; }
		public override String ToString() { return Strings.WordSequence(Subject, base.ToString()); }
	}
}
