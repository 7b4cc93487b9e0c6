using System;

namespace Selvinex.SMP
{
  public class GearRatio : ModuleParameter
  {
    public const SmpAdiParamCode PARAMETER_CODE_RATIO_1 = SmpAdiParamCode.Ratio0;
    public const SmpAdiParamCode PARAMETER_CODE_RATIO_2 = SmpAdiParamCode.Ratio1;

    public GearRatio(ParameterDescriptor descriptor, ModuleConfiguration configuration) : base(descriptor, configuration) { }

    /// <summary>
    /// Gear-dependent parameters are rescaled by old/new ratio, e.g. 2 to 4 halves them. Skipped
    /// when either ratio is not positive, it is unchanged, there is no configuration, or units are
    /// internal.
    /// </summary>
    protected override void SetNumericValue(double value)
    {
      if (IsValid && NumericValue > 0 && value > 0 && NumericValue != value && !IsIrrelevant)
      {
        if (Configuration != null && (!Configuration.UnitSystem.IsValid || Configuration.UnitSystem.Type != SmpUnitType.UNIT_INTERN))
        {
          AdjustParameters(NumericValue, value);
        }
      }

      base.SetNumericValue(value);
    }

    private void AdjustParameters(double before, double after)
    {
      foreach (var parameter in Configuration.FindParameters(i => i.Descriptor.Gear && i.IsNumeric && i.IsValid))
      {
        parameter.NumericValue *= before / after;
      }
    }
  }
}
