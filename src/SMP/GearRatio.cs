/*
 * Represents a gear ratio parameter whose changes rescale the module's geared parameters. When a
 * new positive value replaces a different, valid, positive and relevant old one, every valid
 * numeric parameter carrying the gear flag is multiplied by old over new. Only after that is the
 * new ratio stored.
 */
using Selvinex.Common;
using System;

namespace Selvinex.SMP
{
    // class - module parameter with gear on change due to changes of the gear ratios

    public class GearRatio : ModuleParameter
    {
        // constants

        public const SmpAdiParamCode PARAMETER_CODE_RATIO_1 = SmpAdiParamCode.Ratio0;
        public const SmpAdiParamCode PARAMETER_CODE_RATIO_2 = SmpAdiParamCode.Ratio1;

        // constructor

        public GearRatio(ParameterDescriptor descriptor, ModuleConfiguration configuration) : base(descriptor, configuration)
        {
        }

        // method - attaching to value data

        protected override void SetNumericValue(double value)
        {
            if (IsValid == true && NumericValue > 0 && value > 0 && NumericValue != value && IsIrrelevant == false)
            {
                // Rescaling is skipped when there is no configuration to rescale, and when the
                // configuration's unit system is valid and of the internal type.
                if (Configuration != null && (Configuration.UnitSystem.IsValid == false || Configuration.UnitSystem.Type != SmpUnitType.UNIT_INTERN))
                {
                    AdjustParameters(NumericValue, value);
                }
            }

            // The base setter runs after the rescale, so NumericValue above still holds the old
            // ratio.
            base.SetNumericValue(value);
        }

        // method - realizing the gear change
        // Adjusts the value of all valid numeric parameters of the module, which are marked with the gear flag.

        private void AdjustParameters(double before, double after)
        {
            foreach (ModuleParameter item in Configuration.FindParameters((ModuleParameter i) => i.Descriptor.Gear == true && i.IsNumeric == true && i.IsValid == true))
            {
                // Example: a ratio going from 2 to 4 multiplies each geared value by 0.5, so 100
                // becomes 50.
                item.NumericValue *= before / after;
            }
        }
    }
}
