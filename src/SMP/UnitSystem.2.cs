using Selvinex.Common;
using System;
using System.Collections.Generic;
using System.Text;

namespace Selvinex.SMP
{
    public class UnitSystem : ModuleParameter
    {
        public const SmpAdiParamCode PARAMETER_CODE = SmpAdiParamCode.UnitSystem;

        /// <summary>
        /// This table is indexed by (int)SmpUnitType, so its order must match the enum exactly.
        /// Linear entries give units per millimetre, and angular entries give units per rotation
        /// ("intern" = 1 rotation, rad = 2π, degree = 360). Only ratios within one family are
        /// meaningful.
        /// </summary>
        private static readonly double[] ratios = { 1.0, // mm
                                                      0.001, // metre
                                                      0.03937, // inch
                                                      2 * Math.PI, // rad
                                                      360.0, // grad
                                                      1.0, // intern
                                                      1000.0, // micrometre
                                                      360.0 * 1000.0* 1000.0, // micrograd
                                                      39370.0, // microinch
                                                      360.0 * 1000.0};// milligrad


        public SmpUnitType Type
        {
            // The raw numeric value is cast with no range check. An undefined code yields a value
            // that the unit label properties reject.
            get { return (SmpUnitType)NumericValue; }
            set { NumericValue = (int)value; }
        }

        public bool IsInteger
        {
            // Every enum value from UNIT_MICRO_M_INTEGER upward is taken to be an integer system.
            // New float units must be placed before it and integer units after it. An invalid
            // parameter is never treated as integer.
            get { return IsValid && Type >= SmpUnitType.UNIT_MICRO_M_INTEGER; }
        }

        public string RangeUnit
        {
            get
            {
                // Any code not listed here throws NotSupportedException, so a new enum member
                // needs a case here as well as in the velocity, acceleration and jerk labels.
                switch (Type)
                {
                    case SmpUnitType.UNIT_MM:
                        return Localizer.GetString(SmpUnitCode.MilliMetre);
                    case SmpUnitType.UNIT_M:
                        return Localizer.GetString(SmpUnitCode.Metre);
                    case SmpUnitType.UNIT_INCH:
                        return Localizer.GetString(SmpUnitCode.Inch);
                    case SmpUnitType.UNIT_RAD:
                        return Localizer.GetString(SmpUnitCode.Rad);
                    case SmpUnitType.UNIT_GRAD:
                        return Localizer.GetString(SmpUnitCode.Degree);
                    case SmpUnitType.UNIT_INTERN:
                        return Localizer.GetString(SmpUnitCode.Rotation);
                    case SmpUnitType.UNIT_MICRO_M_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MicroMetre);
                    case SmpUnitType.UNIT_MICRO_GRAD_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MicroDegree);
                    case SmpUnitType.UNIT_MICRO_INCH_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MicroInch);
                    case SmpUnitType.UNIT_MILLI_GRAD_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MilliDegree);
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        // --------------------------------
        // Additional unit types
        // --------------------------------

        /// <summary>
        /// Return the unit for the current.
        /// </summary>
        public string CurrentUnit
        {
            // The current unit does not depend on the selected unit system.
            get { return Localizer.GetString(SmpUnitCode.Ampere); }
        }

        /// <summary>
        /// Return the unit for the velocity.
        /// </summary>
        public string VelocityUnit
        {
            get
            {
                // This is the same mapping as the range unit, but per second. An unlisted code
                // throws NotSupportedException.
                switch (Type)
                {
                    case SmpUnitType.UNIT_MM:
                        return Localizer.GetString(SmpUnitCode.MilliMetrePerSecond);
                    case SmpUnitType.UNIT_M:
                        return Localizer.GetString(SmpUnitCode.MetrePerSecond);
                    case SmpUnitType.UNIT_INCH:
                        return Localizer.GetString(SmpUnitCode.InchPerSecond);
                    case SmpUnitType.UNIT_RAD:
                        return Localizer.GetString(SmpUnitCode.RadPerSecond);
                    case SmpUnitType.UNIT_GRAD:
                        return Localizer.GetString(SmpUnitCode.DegreePerSecond);
                    case SmpUnitType.UNIT_INTERN:
                        return Localizer.GetString(SmpUnitCode.RotationPerSecond);
                    case SmpUnitType.UNIT_MICRO_M_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MicroMetrePerSecond);
                    case SmpUnitType.UNIT_MICRO_GRAD_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MicroDegreePerSecond);
                    case SmpUnitType.UNIT_MICRO_INCH_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MicroInchPerSecond);
                    case SmpUnitType.UNIT_MILLI_GRAD_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MilliDegreePerSecond);
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Return the unit for the acceleration.
        /// </summary>
        public string AccelerationUnit
        {
            get
            {
                // This is the same mapping as the range unit, but per second squared. An unlisted
                // code throws NotSupportedException.
                switch (Type)
                {
                    case SmpUnitType.UNIT_MM:
                        return Localizer.GetString(SmpUnitCode.MilliMetrePerSecond2);
                    case SmpUnitType.UNIT_M:
                        return Localizer.GetString(SmpUnitCode.MetrePerSecond2);
                    case SmpUnitType.UNIT_INCH:
                        return Localizer.GetString(SmpUnitCode.InchPerSecond2);
                    case SmpUnitType.UNIT_RAD:
                        return Localizer.GetString(SmpUnitCode.RadPerSecond2);
                    case SmpUnitType.UNIT_GRAD:
                        return Localizer.GetString(SmpUnitCode.DegreePerSecond2);
                    case SmpUnitType.UNIT_INTERN:
                        return Localizer.GetString(SmpUnitCode.RotationPerSecond2);
                    case SmpUnitType.UNIT_MICRO_M_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MicroMetrePerSecond2);
                    case SmpUnitType.UNIT_MICRO_GRAD_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MicroDegreePerSecond2);
                    case SmpUnitType.UNIT_MICRO_INCH_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MicroInchPerSecond2);
                    case SmpUnitType.UNIT_MILLI_GRAD_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MilliDegreePerSecond2);
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Return the unit for the jerk.
        /// </summary>
        public string JerkUnit
        {
            get
            {
                // This is the same mapping as the range unit, but per second cubed. An unlisted
                // code throws NotSupportedException.
                switch (Type)
                {
                    case SmpUnitType.UNIT_MM:
                        return Localizer.GetString(SmpUnitCode.MilliMetrePerSecond3);
                    case SmpUnitType.UNIT_M:
                        return Localizer.GetString(SmpUnitCode.MetrePerSecond3);
                    case SmpUnitType.UNIT_INCH:
                        return Localizer.GetString(SmpUnitCode.InchPerSecond3);
                    case SmpUnitType.UNIT_RAD:
                        return Localizer.GetString(SmpUnitCode.RadPerSecond3);
                    case SmpUnitType.UNIT_GRAD:
                        return Localizer.GetString(SmpUnitCode.DegreePerSecond3);
                    case SmpUnitType.UNIT_INTERN:
                        return Localizer.GetString(SmpUnitCode.RotationPerSecond3);
                    case SmpUnitType.UNIT_MICRO_M_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MicroMetrePerSecond3);
                    case SmpUnitType.UNIT_MICRO_GRAD_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MicroDegreePerSecond3);
                    case SmpUnitType.UNIT_MICRO_INCH_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MicroInchPerSecond3);
                    case SmpUnitType.UNIT_MILLI_GRAD_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MilliDegreePerSecond3);
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        public UnitSystem(ParameterDescriptor descriptor, ModuleConfiguration configuration)
            : base(descriptor, configuration)
        {
        }

        /// <summary>
        /// Rescaling runs before the base setter, so the other parameters are converted while this
        /// one still holds the old unit. It only runs when the old and new codes are both defined
        /// enum members and actually differ. IsValid stops a value that was never loaded from being
        /// read as a source unit.
        /// </summary>
        protected override void SetNumericValue(double value)
        {
            if (IsValid && Enum.IsDefined(typeof(SmpUnitType), (SmpUnitType)NumericValue)
                        && Enum.IsDefined(typeof(SmpUnitType), (SmpUnitType)value)
                        && NumericValue != value)
            {
                AdjustParameters((SmpUnitType)NumericValue, (SmpUnitType)value);
            }

            base.SetNumericValue(value);
        }

        /// <summary>
        /// Rewrites every valid 32-bit parameter so it keeps its physical meaning under the new
        /// unit system. Each parameter is read in the old encoding and written back as a 32-bit int
        /// for integer systems or a 32-bit float otherwise.
        /// </summary>
        private void AdjustParameters(SmpUnitType before, SmpUnitType after)
        {
            // Only valid 32-bit variable parameters are rescaled. Other data types keep their
            // stored bytes.
            Predicate<ModuleParameter> pl = (ModuleParameter i) =>
                {
                    return i.Descriptor.Type == SmpDataType.DT_VAR32 && i.IsValid;    
                };

            // Nothing is written until every value has been converted.
            List<KeyValuePair<ModuleParameter, byte[]>> pending = new List<KeyValuePair<ModuleParameter, byte[]>>();

            foreach (ModuleParameter parameter in Configuration.FindParameters(pl))
            {
                double value = parameter.NumericValue;
                // Each descriptor gives one display format for integer unit systems and one for
                // floating ones. A parameter's unit can change even when its quantity does not,
                // for example from Ampere to MilliAmpere.
                SmpParamUnitFormat before2 = (before >= SmpUnitType.UNIT_MICRO_M_INTEGER) ? parameter.Descriptor.Integer : parameter.Descriptor.Floating;
                SmpParamUnitFormat after2 = (after >= SmpUnitType.UNIT_MICRO_M_INTEGER) ? parameter.Descriptor.Integer : parameter.Descriptor.Floating;
                // Parameter have the same units (maybe different in unitsystem) but they have the same values
                if (before2 == SmpParamUnitFormat.Range & after2 == SmpParamUnitFormat.Range 
                    || before2 == SmpParamUnitFormat.Velocity && after2 == SmpParamUnitFormat.Velocity
                    || before2 == SmpParamUnitFormat.Acceleration && after2 == SmpParamUnitFormat.Acceleration
                    || before2 == SmpParamUnitFormat.Jerk && after2 == SmpParamUnitFormat.Jerk)
                {
                    // Both sides are in the same unit family, so the factor is the ratio of the
                    // new table entry to the old one. For example, mm to inch gives 25.4 *
                    // (0.03937 / 1.0) = 0.99998. Degree to micro-degree gives 90 * (360e6 / 360) =
                    // 90,000,000.
                    value *= (ratios[(int)after] / ratios[(int)before]);

                   }
                else if (before2 == SmpParamUnitFormat.Ampere && after2 == SmpParamUnitFormat.MilliAmpere
                            || before2 == SmpParamUnitFormat.MilliAmpere && after2 == SmpParamUnitFormat.MicroAmpere
                            || before2 == SmpParamUnitFormat.Second && after2 == SmpParamUnitFormat.MilliSecond
                            || before2 == SmpParamUnitFormat.MilliSecond && after2 == SmpParamUnitFormat.MicroSecond
                            || before2 == SmpParamUnitFormat.Volt && after2 == SmpParamUnitFormat.MilliVolt
                            || before2 == SmpParamUnitFormat.MilliVolt && after2 == SmpParamUnitFormat.MicroVolt
                            || before2 == SmpParamUnitFormat.Ohm && after2 == SmpParamUnitFormat.MilliOhm
                            || before2 == SmpParamUnitFormat.MilliOhm && after2 == SmpParamUnitFormat.MicroOhm
                            || before2 == SmpParamUnitFormat.Henry && after2 == SmpParamUnitFormat.MilliHenry
                            || before2 == SmpParamUnitFormat.MilliHenry && after2 == SmpParamUnitFormat.MicroHenry
                            || before2 == SmpParamUnitFormat.NewtonMetrePerAmpere && after2 == SmpParamUnitFormat.MilliNewtonMetrePerAmpere
                            || before2 == SmpParamUnitFormat.MilliNewtonMetrePerAmpere && after2 == SmpParamUnitFormat.MicroNewtonMetrePerAmpere
                            || before2 == SmpParamUnitFormat.KiloHertz && after2 == SmpParamUnitFormat.Hertz
                            || before2 == SmpParamUnitFormat.MegaHertz && after2 == SmpParamUnitFormat.KiloHertz
                            || before2 == SmpParamUnitFormat.KiloBaud && after2 == SmpParamUnitFormat.Baud
                            || before2 == SmpParamUnitFormat.MegaBaud && after2 == SmpParamUnitFormat.KiloBaud
                            || before2 == SmpParamUnitFormat.KiloBit && after2 == SmpParamUnitFormat.Bit
                            || before2 == SmpParamUnitFormat.MegaBit && after2 == SmpParamUnitFormat.KiloBit
                            || before2 == SmpParamUnitFormat.VoltPerAmpere && after2 == SmpParamUnitFormat.MilliVoltPerAmpere
                            || before2 == SmpParamUnitFormat.MilliVoltPerAmpere && after2 == SmpParamUnitFormat.MicroVoltPerAmpere
                            || before2 == SmpParamUnitFormat.NewtonMetreSecondPerRad && after2 == SmpParamUnitFormat.MilliNewtonMetreSecondPerRad
                            || before2 == SmpParamUnitFormat.MilliNewtonMetreSecondPerRad && after2 == SmpParamUnitFormat.MicroNewtonMetreSecondPerRad)
                {
                    // The new unit is a thousandth of the old one, so the number grows. For
                    // example, 1.5 A becomes 1500 mA.
                    value *= (1000);
                }
                else if (before2 == SmpParamUnitFormat.Ampere && after2 == SmpParamUnitFormat.MicroAmpere
                            || before2 == SmpParamUnitFormat.Second && after2 == SmpParamUnitFormat.MicroSecond
                            || before2 == SmpParamUnitFormat.Volt && after2 == SmpParamUnitFormat.MicroVolt
                            || before2 == SmpParamUnitFormat.Ohm && after2 == SmpParamUnitFormat.MicroOhm
                            || before2 == SmpParamUnitFormat.Henry && after2 == SmpParamUnitFormat.MicroHenry
                            || before2 == SmpParamUnitFormat.NewtonMetrePerAmpere && after2 == SmpParamUnitFormat.MicroNewtonMetrePerAmpere
                            || before2 == SmpParamUnitFormat.MegaHertz && after2 == SmpParamUnitFormat.Hertz
                            || before2 == SmpParamUnitFormat.MegaBaud && after2 == SmpParamUnitFormat.Baud
                            || before2 == SmpParamUnitFormat.MegaBit && after2 == SmpParamUnitFormat.Bit
                            || before2 == SmpParamUnitFormat.VoltPerAmpere && after2 == SmpParamUnitFormat.MicroVoltPerAmpere
                            || before2 == SmpParamUnitFormat.NewtonMetreSecondPerRad && after2 == SmpParamUnitFormat.MicroNewtonMetreSecondPerRad)
                {
                    // This step spans two prefixes, so the number grows by 10^6. For example,
                    // 0.002 s becomes 2000 µs.
                    value *= (1000000);
                }
                else if (after2 == SmpParamUnitFormat.Ampere && before2 == SmpParamUnitFormat.MilliAmpere
                            || after2 == SmpParamUnitFormat.MilliAmpere && before2 == SmpParamUnitFormat.MicroAmpere
                            || after2 == SmpParamUnitFormat.Second && before2 == SmpParamUnitFormat.MilliSecond
                            || after2 == SmpParamUnitFormat.MilliSecond && before2 == SmpParamUnitFormat.MicroSecond
                            || after2 == SmpParamUnitFormat.Volt && before2 == SmpParamUnitFormat.MilliVolt
                            || after2 == SmpParamUnitFormat.MilliVolt && before2 == SmpParamUnitFormat.MicroVolt
                            || after2 == SmpParamUnitFormat.Ohm && before2 == SmpParamUnitFormat.MilliOhm
                            || after2 == SmpParamUnitFormat.MilliOhm && before2 == SmpParamUnitFormat.MicroOhm
                            || after2 == SmpParamUnitFormat.Henry && before2 == SmpParamUnitFormat.MilliHenry
                            || after2 == SmpParamUnitFormat.MilliHenry && before2 == SmpParamUnitFormat.MicroHenry
                            || after2 == SmpParamUnitFormat.NewtonMetrePerAmpere && before2 == SmpParamUnitFormat.MilliNewtonMetrePerAmpere
                            || after2 == SmpParamUnitFormat.MilliNewtonMetrePerAmpere && before2 == SmpParamUnitFormat.MicroNewtonMetrePerAmpere
                            || after2 == SmpParamUnitFormat.KiloHertz && before2 == SmpParamUnitFormat.Hertz
                            || after2 == SmpParamUnitFormat.MegaHertz && before2 == SmpParamUnitFormat.KiloHertz
                            || after2 == SmpParamUnitFormat.KiloBaud && before2 == SmpParamUnitFormat.Baud
                            || after2 == SmpParamUnitFormat.MegaBaud && before2 == SmpParamUnitFormat.KiloBaud
                            || after2 == SmpParamUnitFormat.KiloBit && before2 == SmpParamUnitFormat.Bit
                            || after2 == SmpParamUnitFormat.MegaBit && before2 == SmpParamUnitFormat.KiloBit
                            || after2 == SmpParamUnitFormat.VoltPerAmpere && before2 == SmpParamUnitFormat.MilliVoltPerAmpere
                            || after2 == SmpParamUnitFormat.MilliVoltPerAmpere && before2 == SmpParamUnitFormat.MicroVoltPerAmpere
                            || after2 == SmpParamUnitFormat.NewtonMetreSecondPerRad && before2 == SmpParamUnitFormat.MilliNewtonMetreSecondPerRad
                            || after2 == SmpParamUnitFormat.MilliNewtonMetreSecondPerRad && before2 == SmpParamUnitFormat.MicroNewtonMetreSecondPerRad)
                {
                    // The new unit is a thousand times the old one, so the number shrinks. For
                    // example, 1500 mA becomes 1.5 A.
                    value /= (1000);
                }
                else if (after2 == SmpParamUnitFormat.Ampere && before2 == SmpParamUnitFormat.MicroAmpere
                            || after2 == SmpParamUnitFormat.Second && before2 == SmpParamUnitFormat.MicroSecond
                            || after2 == SmpParamUnitFormat.Volt && before2 == SmpParamUnitFormat.MicroVolt
                            || after2 == SmpParamUnitFormat.Ohm && before2 == SmpParamUnitFormat.MicroOhm
                            || after2 == SmpParamUnitFormat.Henry && before2 == SmpParamUnitFormat.MicroHenry
                            || after2 == SmpParamUnitFormat.NewtonMetrePerAmpere && before2 == SmpParamUnitFormat.MicroNewtonMetrePerAmpere
                            || after2 == SmpParamUnitFormat.MegaHertz && before2 == SmpParamUnitFormat.Hertz
                            || after2 == SmpParamUnitFormat.MegaBaud && before2 == SmpParamUnitFormat.Baud
                            || after2 == SmpParamUnitFormat.MegaBit && before2 == SmpParamUnitFormat.Bit
                            || after2 == SmpParamUnitFormat.VoltPerAmpere && before2 == SmpParamUnitFormat.MicroVoltPerAmpere
                            || after2 == SmpParamUnitFormat.NewtonMetreSecondPerRad && before2 == SmpParamUnitFormat.MicroNewtonMetreSecondPerRad)
                {
                    // This step spans two prefixes, so the number shrinks by 10^6. For example,
                    // 2000 µs becomes 0.002 s.
                    value /= (1000000);
                }

                // A format pair that matches none of the lists above keeps its number unchanged
                // and is only re-encoded. Convert.ToInt32 rounds to the nearest integer, with
                // halves going to the even neighbour. It throws OverflowException outside the
                // Int32 range, which micro-units on large values can reach. Convert.ToSingle keeps
                // only about 7 significant digits. BitConverter writes the bytes in machine byte
                // order.
                pending.Add(new KeyValuePair<ModuleParameter, byte[]>(parameter, ((int)after >= (int)SmpUnitType.UNIT_MICRO_M_INTEGER) ? BitConverter.GetBytes(Convert.ToInt32(value)) : BitConverter.GetBytes(Convert.ToSingle(value))));
            }

            foreach (KeyValuePair<ModuleParameter, byte[]> entry in pending)
            {
                entry.Key.Data = entry.Value;
            }
        }
    }
}
