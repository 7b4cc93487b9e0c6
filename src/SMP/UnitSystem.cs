/*
 * Holds a module's unit-system selection and, when it changes, rescales every other valid 32-bit
 * variable parameter in the same configuration. The selected SmpUnitType is stored as the
 * parameter's numeric value. The unit-string properties map that value to localized labels and
 * throw NotSupportedException for a number outside the listed types. A new value goes through
 * SetNumericValue, which calls AdjustParameters with the old and new unit before the stored value
 * is replaced. Types above UNIT_INTERN count as integer systems; this decides which unit format of
 * each parameter applies and whether its data is rewritten as an int or a float.
 */
using System;
using System.Collections.Generic;

using Selvinex.Common;

namespace Selvinex.SMP
{
    /// <summary>
    /// Represents the System Unit Type parameter (SmpAdiParamCode.UnitSystem = 0x0032). This parameter is used to set the base unit for position, velocity, acceleration and jerk.
    /// The display units for current, duration length, voltage (and their derived units) are stated independently.
    /// The current base unit is Ampere, time is expressed in Seconds, Length in Metres and Angles in Radians.
    /// SmpAdiParamCode.GroupOptionDisplay = 0x0038 group is responsible for display unit.
    /// </summary>
    /// <remarks>Written back values from the Selvinex PC software can differ from the initial value. 
    /// Example: initial value byte 2E 01 00 00 -> 1.5 inch -> written back byte 2F 01 00 00 -> 1.50787 Inch
    /// Adjusting the target velocity can have the same effect.</remarks>
    public class UnitSystem : ModuleParameter
    {
        #region Local static reference

        /// <summary>
        /// Factor of each unit relative to UNIT_MM, indexed by the numeric value of SmpUnitType, so
        /// the array order must match the enum order given in the labels. AdjustParameters
        /// multiplies by ratios[after] / ratios[before]: 1500 in MM becomes 1500 * 0.001 / 1.0 =
        /// 1.5 in M, and 180 in GRAD becomes 180 * 2π / 360 = π in RAD. INCH uses the rounded
        /// factor 0.03937, so 25.4 mm becomes 0.999998 inch.
        /// </summary>
        private static readonly double[] ratios =
        {
            /* MM     */  1.0, // base unit
            /* M      */  0.001,
            /* INCH   */  0.03937,
            /* RAD    */  2 * Math.PI,
            /* GRAD   */  360.0,
            /* INTERN */  1.0,
            /* UM     */  1000.0,
            /* UGRAD  */  360000000.0,
            /* UINCH  */  39370.0,
            /* MGRAD  */  360000.0,
        };

        #endregion

        #region Constants

        /// <summary>
        /// Represents the name of the parameter as it occurs in the smp file of the Selvinex SMP.
        /// </summary>
        public const SmpAdiParamCode PARAMETER_CODE = SmpAdiParamCode.UnitSystem;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the type of the system unit.
        /// </summary>
        public SmpUnitType Type
        {
            // The stored double is cast straight to the enum, so a fractional value is truncated
            // toward zero and an unlisted number yields a type the unit-string properties reject.
            get { return (SmpUnitType)NumericValue; }
            set { NumericValue = (double)value; }
        }
        /// <summary>
        /// Gets whether the system unit has integer values.
        /// </summary>
        public bool IsInteger => IsValid && (SmpUnitType)NumericValue > SmpUnitType.UNIT_INTERN;
        /// <summary>
        /// Gets the string representation of the unit in SmpAdiParamCode.RangeCtrSpace = 0x0010.
        /// </summary>
        public string RangeUnit
        {
            get
            {
                // Distance label for the current Type; the velocity, acceleration and jerk
                // properties below use the same case order.
                switch (this.Type)
                {
                    case SmpUnitType.UNIT_MM: return Localizer.GetString(SmpUnitCode.MilliMetre);
                    case SmpUnitType.UNIT_M: return Localizer.GetString(SmpUnitCode.Metre);
                    case SmpUnitType.UNIT_INCH: return Localizer.GetString(SmpUnitCode.Inch);
                    case SmpUnitType.UNIT_RAD: return Localizer.GetString(SmpUnitCode.Rad);
                    case SmpUnitType.UNIT_GRAD: return Localizer.GetString(SmpUnitCode.Degree);
                    // UNIT_INTERN is labelled as rotations.
                    case SmpUnitType.UNIT_INTERN: return Localizer.GetString(SmpUnitCode.Rotation);
                    case SmpUnitType.UNIT_MICRO_M_INTEGER: return Localizer.GetString(SmpUnitCode.MicroMetre);
                    case SmpUnitType.UNIT_MICRO_GRAD_INTEGER: return Localizer.GetString(SmpUnitCode.MicroDegree);
                    case SmpUnitType.UNIT_MICRO_INCH_INTEGER: return Localizer.GetString(SmpUnitCode.MicroInch);
                    case SmpUnitType.UNIT_MILLI_GRAD_INTEGER: return Localizer.GetString(SmpUnitCode.MilliDegree);
                    // Any number that is not one of the ten listed types throws here, so callers
                    // reading these labels need a defined Type.
                    default: throw new NotSupportedException();
                }
            }
        }
        /// <summary>
        /// Gets the string representation of the unit in SmpAdiParamCode.FeedVelo = 0x001a.
        /// </summary>
        public string CurrentUnit => Localizer.GetString(SmpUnitCode.Ampere);
        /// <summary>
        /// Gets the string representation of the unit in SmpAdiParamCode.TargetVelo = 0x0020.
        /// </summary>
        public string VelocityUnit
        {
            get
            {
                // Same mapping as RangeUnit, with per-second labels.
                switch (this.Type)
                {
                    case SmpUnitType.UNIT_MM: return Localizer.GetString(SmpUnitCode.MilliMetrePerSecond);
                    case SmpUnitType.UNIT_M: return Localizer.GetString(SmpUnitCode.MetrePerSecond);
                    case SmpUnitType.UNIT_INCH: return Localizer.GetString(SmpUnitCode.InchPerSecond);
                    case SmpUnitType.UNIT_RAD: return Localizer.GetString(SmpUnitCode.RadPerSecond);
                    case SmpUnitType.UNIT_GRAD: return Localizer.GetString(SmpUnitCode.DegreePerSecond);
                    case SmpUnitType.UNIT_INTERN: return Localizer.GetString(SmpUnitCode.RotationPerSecond);
                    case SmpUnitType.UNIT_MICRO_M_INTEGER: return Localizer.GetString(SmpUnitCode.MicroMetrePerSecond);
                    case SmpUnitType.UNIT_MICRO_GRAD_INTEGER: return Localizer.GetString(SmpUnitCode.MicroDegreePerSecond);
                    case SmpUnitType.UNIT_MICRO_INCH_INTEGER: return Localizer.GetString(SmpUnitCode.MicroInchPerSecond);
                    case SmpUnitType.UNIT_MILLI_GRAD_INTEGER: return Localizer.GetString(SmpUnitCode.MilliDegreePerSecond);
                    default: throw new NotSupportedException();
                }
            }
        }
        /// <summary>
        /// Gets the string representation of the unit in SmpAdiParamCode.TargetAccel = 0x0022.
        /// </summary>
        public string AccelerationUnit
        {
            get
            {
                // Same mapping as RangeUnit, with per-second-squared labels.
                switch (this.Type)
                {
                    case SmpUnitType.UNIT_MM: return Localizer.GetString(SmpUnitCode.MilliMetrePerSecond2);
                    case SmpUnitType.UNIT_M: return Localizer.GetString(SmpUnitCode.MetrePerSecond2);
                    case SmpUnitType.UNIT_INCH: return Localizer.GetString(SmpUnitCode.InchPerSecond2);
                    case SmpUnitType.UNIT_RAD: return Localizer.GetString(SmpUnitCode.RadPerSecond2);
                    case SmpUnitType.UNIT_GRAD: return Localizer.GetString(SmpUnitCode.DegreePerSecond2);
                    case SmpUnitType.UNIT_INTERN: return Localizer.GetString(SmpUnitCode.RotationPerSecond2);
                    case SmpUnitType.UNIT_MICRO_M_INTEGER: return Localizer.GetString(SmpUnitCode.MicroMetrePerSecond2);
                    case SmpUnitType.UNIT_MICRO_GRAD_INTEGER: return Localizer.GetString(SmpUnitCode.MicroDegreePerSecond2);
                    case SmpUnitType.UNIT_MICRO_INCH_INTEGER: return Localizer.GetString(SmpUnitCode.MicroInchPerSecond2);
                    case SmpUnitType.UNIT_MILLI_GRAD_INTEGER: return Localizer.GetString(SmpUnitCode.MilliDegreePerSecond2);
                    default: throw new NotSupportedException();
                }
            }
        }
        /// <summary>
        /// Gets the string representation of the unit in SmpAdiParamCode.RangeJerk = 0x0027.
        /// </summary>
        public string JerkUnit
        {
            get
            {
                // Same mapping as RangeUnit, with per-second-cubed labels.
                switch (this.Type)
                {
                    case SmpUnitType.UNIT_MM: return Localizer.GetString(SmpUnitCode.MilliMetrePerSecond3);
                    case SmpUnitType.UNIT_M: return Localizer.GetString(SmpUnitCode.MetrePerSecond3);
                    case SmpUnitType.UNIT_INCH: return Localizer.GetString(SmpUnitCode.InchPerSecond3);
                    case SmpUnitType.UNIT_RAD: return Localizer.GetString(SmpUnitCode.RadPerSecond3);
                    case SmpUnitType.UNIT_GRAD: return Localizer.GetString(SmpUnitCode.DegreePerSecond3);
                    case SmpUnitType.UNIT_INTERN: return Localizer.GetString(SmpUnitCode.RotationPerSecond3);
                    case SmpUnitType.UNIT_MICRO_M_INTEGER: return Localizer.GetString(SmpUnitCode.MicroMetrePerSecond3);
                    case SmpUnitType.UNIT_MICRO_GRAD_INTEGER: return Localizer.GetString(SmpUnitCode.MicroDegreePerSecond3);
                    case SmpUnitType.UNIT_MICRO_INCH_INTEGER: return Localizer.GetString(SmpUnitCode.MicroInchPerSecond3);
                    case SmpUnitType.UNIT_MILLI_GRAD_INTEGER: return Localizer.GetString(SmpUnitCode.MilliDegreePerSecond3);
                    default: throw new NotSupportedException();
                }
            }
        }

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="UnitSystem"/> class using the specified parameter
        /// descriptor and the module configuration.
        /// </summary>
        /// <param name="descriptor">The <see cref="ParameterDescriptor"/> which provides basic information for this parameter.</param>
        /// <param name="configuration">The <see cref="ModuleConfiguration"/> which represents the object model in general.</param>
        public UnitSystem(ParameterDescriptor descriptor, ModuleConfiguration configuration) : base(descriptor, configuration) { }

        #endregion

        #region Protected members

        /// <summary>
        /// Sets the current value.
        /// </summary>
        /// <param name="value">The new value to be set.</param>
        protected override void SetNumericValue(double value)
        {
            // Conversion runs only when the stored value is valid, both the old and new numbers
            // are defined SmpUnitType values, and they differ. The first write after an invalid
            // state, or a repeat of the same value, stores the number without touching other
            // parameters.
            if (IsValid && Enum.IsDefined(typeof(SmpUnitType), (SmpUnitType)NumericValue) && Enum.IsDefined(typeof(SmpUnitType), (SmpUnitType)value) && NumericValue != value)
            {
                // This must happen before base.SetNumericValue, because both the condition and the
                // old unit are read from NumericValue, which that call replaces.
                AdjustParameters((SmpUnitType)NumericValue, (SmpUnitType)value);
            }

            // The new value is stored whether or not a conversion ran, including numbers that are
            // not defined unit types.
            base.SetNumericValue(value);
        }

        #endregion

        #region Private members

        /// <summary>
        /// Rewrites the Data of every valid DT_VAR32 parameter for a switch from before to after.
        /// Motion quantities are scaled by the ratio table. Other quantities are scaled by 1000 or
        /// 1000000 when the integer and floating formats differ by a decimal prefix. All remaining
        /// values keep their number but are re-encoded.
        /// </summary>
        private void AdjustParameters(SmpUnitType before, SmpUnitType after)
        {
            // Only valid 32-bit variable parameters are touched; invalid ones keep their bytes
            // unchanged.
            List<Tuple<ModuleParameter, byte[]>> pending = new List<Tuple<ModuleParameter, byte[]>>();
            foreach (ModuleParameter item in Configuration.FindParameters(i => i.Descriptor.Type == SmpDataType.DT_VAR32 && i.IsValid))
            {
                // The value is taken in the old system's terms before Data is overwritten once
                // every parameter has been converted.
                double value = item.NumericValue;

                // Each descriptor gives one unit format for integer unit systems and one for
                // floating ones; reference is the format before the switch and target is the
                // format after it.
                SmpParamUnitFormat reference = (before > SmpUnitType.UNIT_INTERN) ? item.Descriptor.Integer : item.Descriptor.Floating;
                SmpParamUnitFormat target = (after > SmpUnitType.UNIT_INTERN) ? item.Descriptor.Integer : item.Descriptor.Floating;

                // Motion formats are scaled only when both sides are the same kind; for example,
                // going from MM to UM turns a Range of 2.5 into 2.5 * 1000 / 1.0 = 2500.
                if ((reference == SmpParamUnitFormat.Range && target == SmpParamUnitFormat.Range)
                    || (reference == SmpParamUnitFormat.Velocity && target == SmpParamUnitFormat.Velocity)
                    || (reference == SmpParamUnitFormat.Acceleration && target == SmpParamUnitFormat.Acceleration)
                    || (reference == SmpParamUnitFormat.Jerk && target == SmpParamUnitFormat.Jerk))
                {
                    // Only the ratio of the two table entries matters, so MM and INTERN, both 1.0,
                    // convert into each other without change.
                    value *= ratios[(int)after] / ratios[(int)before];   
                }
                else if ((reference == SmpParamUnitFormat.Ampere && target == SmpParamUnitFormat.MilliAmpere)
                    || (reference == SmpParamUnitFormat.MilliAmpere && target == SmpParamUnitFormat.MicroAmpere)
                    || (reference == SmpParamUnitFormat.Second && target == SmpParamUnitFormat.MilliSecond)
                    || (reference == SmpParamUnitFormat.MilliSecond && target == SmpParamUnitFormat.MicroSecond)
                    || (reference == SmpParamUnitFormat.Volt && target == SmpParamUnitFormat.MilliVolt) 
                    || (reference == SmpParamUnitFormat.MilliVolt && target == SmpParamUnitFormat.MicroVolt)
                    || (reference == SmpParamUnitFormat.Ohm && target == SmpParamUnitFormat.MilliOhm)
                    || (reference == SmpParamUnitFormat.MilliOhm && target == SmpParamUnitFormat.MicroOhm)
                    || (reference == SmpParamUnitFormat.Henry && target == SmpParamUnitFormat.MilliHenry)
                    || (reference == SmpParamUnitFormat.MilliHenry && target == SmpParamUnitFormat.MicroHenry)
                    || (reference == SmpParamUnitFormat.NewtonMetrePerAmpere && target == SmpParamUnitFormat.MilliNewtonMetrePerAmpere)
                    || (reference == SmpParamUnitFormat.MilliNewtonMetrePerAmpere && target == SmpParamUnitFormat.MicroNewtonMetrePerAmpere)
                    || (reference == SmpParamUnitFormat.KiloHertz && target == SmpParamUnitFormat.Hertz)
                    || (reference == SmpParamUnitFormat.MegaHertz && target == SmpParamUnitFormat.KiloHertz)
                    || (reference == SmpParamUnitFormat.KiloBaud && target == SmpParamUnitFormat.Baud)
                    || (reference == SmpParamUnitFormat.MegaBaud && target == SmpParamUnitFormat.KiloBaud)
                    || (reference == SmpParamUnitFormat.KiloBit && target == SmpParamUnitFormat.Bit)
                    || (reference == SmpParamUnitFormat.MegaBit && target == SmpParamUnitFormat.KiloBit)
                    || (reference == SmpParamUnitFormat.VoltPerAmpere && target == SmpParamUnitFormat.MilliVoltPerAmpere)
                    || (reference == SmpParamUnitFormat.MilliVoltPerAmpere && target == SmpParamUnitFormat.MicroVoltPerAmpere)
                    || (reference == SmpParamUnitFormat.NewtonMetreSecondPerRad && target == SmpParamUnitFormat.MilliNewtonMetreSecondPerRad)
                    || (reference == SmpParamUnitFormat.MilliNewtonMetreSecondPerRad && target == SmpParamUnitFormat.MicroNewtonMetreSecondPerRad))
                {
                    // One prefix step down, such as Ampere to MilliAmpere or MegaHertz to
                    // KiloHertz, multiplies by 1000: 1.5 A becomes 1500 mA.
                    value *= 1000.0;
                }
                else if ((reference == SmpParamUnitFormat.Ampere && target == SmpParamUnitFormat.MicroAmpere)
                    || (reference == SmpParamUnitFormat.Second && target == SmpParamUnitFormat.MicroSecond) 
                    || (reference == SmpParamUnitFormat.Volt && target == SmpParamUnitFormat.MicroVolt)
                    || (reference == SmpParamUnitFormat.Ohm && target == SmpParamUnitFormat.MicroOhm)
                    || (reference == SmpParamUnitFormat.Henry && target == SmpParamUnitFormat.MicroHenry)
                    || (reference == SmpParamUnitFormat.NewtonMetrePerAmpere && target == SmpParamUnitFormat.MicroNewtonMetrePerAmpere)
                    || (reference == SmpParamUnitFormat.MegaHertz && target == SmpParamUnitFormat.Hertz) 
                    || (reference == SmpParamUnitFormat.MegaBaud && target == SmpParamUnitFormat.Baud)
                    || (reference == SmpParamUnitFormat.MegaBit && target == SmpParamUnitFormat.Bit)
                    || (reference == SmpParamUnitFormat.VoltPerAmpere && target == SmpParamUnitFormat.MicroVoltPerAmpere)
                    || (reference == SmpParamUnitFormat.NewtonMetreSecondPerRad && target == SmpParamUnitFormat.MicroNewtonMetreSecondPerRad))
                {
                    // Two prefix steps down, such as Volt to MicroVolt, multiply by 1000000: 0.002
                    // V becomes 2000 µV.
                    value *= 1000000.0;
                }
                else if ((target == SmpParamUnitFormat.Ampere && reference == SmpParamUnitFormat.MilliAmpere)
                    || (target == SmpParamUnitFormat.MilliAmpere && reference == SmpParamUnitFormat.MicroAmpere)
                    || (target == SmpParamUnitFormat.Second && reference == SmpParamUnitFormat.MilliSecond)
                    || (target == SmpParamUnitFormat.MilliSecond && reference == SmpParamUnitFormat.MicroSecond)
                    || (target == SmpParamUnitFormat.Volt && reference == SmpParamUnitFormat.MilliVolt)
                    || (target == SmpParamUnitFormat.MilliVolt && reference == SmpParamUnitFormat.MicroVolt)
                    || (target == SmpParamUnitFormat.Ohm && reference == SmpParamUnitFormat.MilliOhm)
                    || (target == SmpParamUnitFormat.MilliOhm && reference == SmpParamUnitFormat.MicroOhm)
                    || (target == SmpParamUnitFormat.Henry && reference == SmpParamUnitFormat.MilliHenry)
                    || (target == SmpParamUnitFormat.MilliHenry && reference == SmpParamUnitFormat.MicroHenry)
                    || (target == SmpParamUnitFormat.NewtonMetrePerAmpere && reference == SmpParamUnitFormat.MilliNewtonMetrePerAmpere)
                    || (target == SmpParamUnitFormat.MilliNewtonMetrePerAmpere && reference == SmpParamUnitFormat.MicroNewtonMetrePerAmpere) 
                    || (target == SmpParamUnitFormat.KiloHertz && reference == SmpParamUnitFormat.Hertz)
                    || (target == SmpParamUnitFormat.MegaHertz && reference == SmpParamUnitFormat.KiloHertz) 
                    || (target == SmpParamUnitFormat.KiloBaud && reference == SmpParamUnitFormat.Baud)
                    || (target == SmpParamUnitFormat.MegaBaud && reference == SmpParamUnitFormat.KiloBaud) 
                    || (target == SmpParamUnitFormat.KiloBit && reference == SmpParamUnitFormat.Bit)
                    || (target == SmpParamUnitFormat.MegaBit && reference == SmpParamUnitFormat.KiloBit) 
                    || (target == SmpParamUnitFormat.VoltPerAmpere && reference == SmpParamUnitFormat.MilliVoltPerAmpere) 
                    || (target == SmpParamUnitFormat.MilliVoltPerAmpere && reference == SmpParamUnitFormat.MicroVoltPerAmpere)
                    || (target == SmpParamUnitFormat.NewtonMetreSecondPerRad && reference == SmpParamUnitFormat.MilliNewtonMetreSecondPerRad)
                    || (target == SmpParamUnitFormat.MilliNewtonMetreSecondPerRad && reference == SmpParamUnitFormat.MicroNewtonMetreSecondPerRad))
                {
                    // The reverse single step divides by 1000: 1500 mA becomes 1.5 A, and 2000 Hz
                    // becomes 2 kHz.
                    value /= 1000.0;
                }
                else if ((target == SmpParamUnitFormat.Ampere && reference == SmpParamUnitFormat.MicroAmpere)
                    || (target == SmpParamUnitFormat.Second && reference == SmpParamUnitFormat.MicroSecond)
                    || (target == SmpParamUnitFormat.Volt && reference == SmpParamUnitFormat.MicroVolt)
                    || (target == SmpParamUnitFormat.Ohm && reference == SmpParamUnitFormat.MicroOhm)
                    || (target == SmpParamUnitFormat.Henry && reference == SmpParamUnitFormat.MicroHenry)
                    || (target == SmpParamUnitFormat.NewtonMetrePerAmpere && reference == SmpParamUnitFormat.MicroNewtonMetrePerAmpere) 
                    || (target == SmpParamUnitFormat.MegaHertz && reference == SmpParamUnitFormat.Hertz)
                    || (target == SmpParamUnitFormat.MegaBaud && reference == SmpParamUnitFormat.Baud)
                    || (target == SmpParamUnitFormat.MegaBit && reference == SmpParamUnitFormat.Bit)
                    || (target == SmpParamUnitFormat.VoltPerAmpere && reference == SmpParamUnitFormat.MicroVoltPerAmpere)
                    || (target == SmpParamUnitFormat.NewtonMetreSecondPerRad && reference == SmpParamUnitFormat.MicroNewtonMetreSecondPerRad))
                {
                    // The reverse double step divides by 1000000. Any pair not listed, including
                    // equal non-motion formats or mixed kinds, falls through with the value
                    // unchanged.
                    value /= 1000000.0;
                }
                
                // Every matched parameter is re-encoded for the new system, even if its value did
                // not change. Integer systems store Convert.ToInt32, which rounds to the nearest
                // integer with halves to even (2.5 to 2, 3.5 to 4) and throws OverflowException
                // outside the Int32 range. Floating systems store a single-precision float.
                // BitConverter writes the bytes in the machine's byte order.
                pending.Add(Tuple.Create(item, (after > SmpUnitType.UNIT_INTERN) ? BitConverter.GetBytes(Convert.ToInt32(value)) : BitConverter.GetBytes(Convert.ToSingle(value))));
            }

            foreach (Tuple<ModuleParameter, byte[]> entry in pending)
            {
                entry.Item1.Data = entry.Item2;
            }
        }


        #endregion
    }
}
