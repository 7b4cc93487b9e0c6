/*
 * Names of the measurement units the SMP code shows. Each name stands for the Localizer.TEXT_UNIT_*
 * text of the same name, so Localizer.GetString(SmpUnitCode.X) gives that text in the current
 * language and no text is written twice.
 */
using Selvinex.Common;

namespace Selvinex.SMP
{
    public static class SmpUnitCode
    {
        public static readonly LocalizerText Ampere = Localizer.TEXT_UNIT_AMPERE;
        public static readonly LocalizerText Baud = Localizer.TEXT_UNIT_BAUD;
        public static readonly LocalizerText Bit = Localizer.TEXT_UNIT_BIT;
        public static readonly LocalizerText Celsius = Localizer.TEXT_UNIT_CELSIUS;
        public static readonly LocalizerText Degree = Localizer.TEXT_UNIT_DEGREE;
        public static readonly LocalizerText DegreePerSecond = Localizer.TEXT_UNIT_DEGREE_PER_SECOND;
        public static readonly LocalizerText DegreePerSecond2 = Localizer.TEXT_UNIT_DEGREE_PER_SECOND2;
        public static readonly LocalizerText DegreePerSecond3 = Localizer.TEXT_UNIT_DEGREE_PER_SECOND3;
        public static readonly LocalizerText Henry = Localizer.TEXT_UNIT_HENRY;
        public static readonly LocalizerText Hertz = Localizer.TEXT_UNIT_HERTZ;
        public static readonly LocalizerText Inch = Localizer.TEXT_UNIT_INCH;
        public static readonly LocalizerText InchPerSecond = Localizer.TEXT_UNIT_INCH_PER_SECOND;
        public static readonly LocalizerText InchPerSecond2 = Localizer.TEXT_UNIT_INCH_PER_SECOND2;
        public static readonly LocalizerText InchPerSecond3 = Localizer.TEXT_UNIT_INCH_PER_SECOND3;
        public static readonly LocalizerText KiloBaud = Localizer.TEXT_UNIT_KILO_BAUD;
        public static readonly LocalizerText KiloBit = Localizer.TEXT_UNIT_KILO_BIT;
        public static readonly LocalizerText KiloHertz = Localizer.TEXT_UNIT_KILO_HERTZ;
        public static readonly LocalizerText MegaBaud = Localizer.TEXT_UNIT_MEGA_BAUD;
        public static readonly LocalizerText MegaBit = Localizer.TEXT_UNIT_MEGA_BIT;
        public static readonly LocalizerText MegaHertz = Localizer.TEXT_UNIT_MEGA_HERTZ;
        public static readonly LocalizerText Metre = Localizer.TEXT_UNIT_METRE;
        public static readonly LocalizerText MetrePerSecond = Localizer.TEXT_UNIT_METRE_PER_SECOND;
        public static readonly LocalizerText MetrePerSecond2 = Localizer.TEXT_UNIT_METRE_PER_SECOND2;
        public static readonly LocalizerText MetrePerSecond3 = Localizer.TEXT_UNIT_METRE_PER_SECOND3;
        public static readonly LocalizerText MicroAmpere = Localizer.TEXT_UNIT_MICRO_AMPERE;
        public static readonly LocalizerText MicroDegree = Localizer.TEXT_UNIT_MICRO_DEGREE;
        public static readonly LocalizerText MicroDegreePerSecond = Localizer.TEXT_UNIT_MICRO_DEGREE_PER_SECOND;
        public static readonly LocalizerText MicroDegreePerSecond2 = Localizer.TEXT_UNIT_MICRO_DEGREE_PER_SECOND2;
        public static readonly LocalizerText MicroDegreePerSecond3 = Localizer.TEXT_UNIT_MICRO_DEGREE_PER_SECOND3;
        public static readonly LocalizerText MicroHenry = Localizer.TEXT_UNIT_MICRO_HENRY;
        public static readonly LocalizerText MicroInch = Localizer.TEXT_UNIT_MICRO_INCH;
        public static readonly LocalizerText MicroInchPerSecond = Localizer.TEXT_UNIT_MICRO_INCH_PER_SECOND;
        public static readonly LocalizerText MicroInchPerSecond2 = Localizer.TEXT_UNIT_MICRO_INCH_PER_SECOND2;
        public static readonly LocalizerText MicroInchPerSecond3 = Localizer.TEXT_UNIT_MICRO_INCH_PER_SECOND3;
        public static readonly LocalizerText MicroMetre = Localizer.TEXT_UNIT_MICRO_METRE;
        public static readonly LocalizerText MicroMetrePerSecond = Localizer.TEXT_UNIT_MICRO_METRE_PER_SECOND;
        public static readonly LocalizerText MicroMetrePerSecond2 = Localizer.TEXT_UNIT_MICRO_METRE_PER_SECOND2;
        public static readonly LocalizerText MicroMetrePerSecond3 = Localizer.TEXT_UNIT_MICRO_METRE_PER_SECOND3;
        public static readonly LocalizerText MicroNewtonMetrePerAmpere = Localizer.TEXT_UNIT_MICRO_NEWTON_METRE_PER_AMPERE;
        public static readonly LocalizerText MicroNewtonMetreSecondPerRad = Localizer.TEXT_UNIT_MICRO_NEWTON_METRE_SECOND_PER_RAD;
        public static readonly LocalizerText MicroOhm = Localizer.TEXT_UNIT_MICRO_OHM;
        public static readonly LocalizerText MicroSecond = Localizer.TEXT_UNIT_MICRO_SECOND;
        public static readonly LocalizerText MicroVolt = Localizer.TEXT_UNIT_MICRO_VOLT;
        public static readonly LocalizerText MicroVoltPerAmpere = Localizer.TEXT_UNIT_MICRO_VOLT_PER_AMPERE;
        public static readonly LocalizerText MilliAmpere = Localizer.TEXT_UNIT_MILLI_AMPERE;
        public static readonly LocalizerText MilliDegree = Localizer.TEXT_UNIT_MILLI_DEGREE;
        public static readonly LocalizerText MilliDegreePerSecond = Localizer.TEXT_UNIT_MILLI_DEGREE_PER_SECOND;
        public static readonly LocalizerText MilliDegreePerSecond2 = Localizer.TEXT_UNIT_MILLI_DEGREE_PER_SECOND2;
        public static readonly LocalizerText MilliDegreePerSecond3 = Localizer.TEXT_UNIT_MILLI_DEGREE_PER_SECOND3;
        public static readonly LocalizerText MilliHenry = Localizer.TEXT_UNIT_MILLI_HENRY;
        public static readonly LocalizerText MilliMetre = Localizer.TEXT_UNIT_MILLI_METRE;
        public static readonly LocalizerText MilliMetrePerSecond = Localizer.TEXT_UNIT_MILLI_METRE_PER_SECOND;
        public static readonly LocalizerText MilliMetrePerSecond2 = Localizer.TEXT_UNIT_MILLI_METRE_PER_SECOND2;
        public static readonly LocalizerText MilliMetrePerSecond3 = Localizer.TEXT_UNIT_MILLI_METRE_PER_SECOND3;
        public static readonly LocalizerText MilliNewtonMetrePerAmpere = Localizer.TEXT_UNIT_MILLI_NEWTON_METRE_PER_AMPERE;
        public static readonly LocalizerText MilliNewtonMetreSecondPerRad = Localizer.TEXT_UNIT_MILLI_NEWTON_METRE_SECOND_PER_RAD;
        public static readonly LocalizerText MilliOhm = Localizer.TEXT_UNIT_MILLI_OHM;
        public static readonly LocalizerText MilliSecond = Localizer.TEXT_UNIT_MILLI_SECOND;
        public static readonly LocalizerText MilliVolt = Localizer.TEXT_UNIT_MILLI_VOLT;
        public static readonly LocalizerText MilliVoltPerAmpere = Localizer.TEXT_UNIT_MILLI_VOLT_PER_AMPERE;
        public static readonly LocalizerText NewtonMetrePerAmpere = Localizer.TEXT_UNIT_NEWTON_METRE_PER_AMPERE;
        public static readonly LocalizerText NewtonMetreSecondPerRad = Localizer.TEXT_UNIT_NEWTON_METRE_SECOND_PER_RAD;
        public static readonly LocalizerText Ohm = Localizer.TEXT_UNIT_OHM;
        public static readonly LocalizerText Percent = Localizer.TEXT_UNIT_PERCENT;
        public static readonly LocalizerText Rad = Localizer.TEXT_UNIT_RAD;
        public static readonly LocalizerText RadPerSecond = Localizer.TEXT_UNIT_RAD_PER_SECOND;
        public static readonly LocalizerText RadPerSecond2 = Localizer.TEXT_UNIT_RAD_PER_SECOND2;
        public static readonly LocalizerText RadPerSecond3 = Localizer.TEXT_UNIT_RAD_PER_SECOND3;
        public static readonly LocalizerText Rotation = Localizer.TEXT_UNIT_ROTATION;
        public static readonly LocalizerText RotationPerSecond = Localizer.TEXT_UNIT_ROTATION_PER_SECOND;
        public static readonly LocalizerText RotationPerSecond2 = Localizer.TEXT_UNIT_ROTATION_PER_SECOND2;
        public static readonly LocalizerText RotationPerSecond3 = Localizer.TEXT_UNIT_ROTATION_PER_SECOND3;
        public static readonly LocalizerText Second = Localizer.TEXT_UNIT_SECOND;
        public static readonly LocalizerText Volt = Localizer.TEXT_UNIT_VOLT;
        public static readonly LocalizerText VoltPerAmpere = Localizer.TEXT_UNIT_VOLT_PER_AMPERE;
    }
}
