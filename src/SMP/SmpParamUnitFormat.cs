/*
 * Units of a parameter, as the specification XML names them. The code pins no numbers and the
 * legacy catalogue RobustConfiguration has no such list: they follow the order of
 * ConfigurationSpecification.ParseUnit.
 */
namespace Selvinex.SMP {
    public enum SmpParamUnitFormat : int {
        None,
        Range,
        Velocity,
        Acceleration,
        Jerk,
        Ampere,
        MilliAmpere,
        MicroAmpere,
        Second,
        MilliSecond,
        MicroSecond,
        Celsius,
        Percent,
        Volt,
        MilliVolt,
        MicroVolt,
        Ohm,
        MilliOhm,
        MicroOhm,
        Henry,
        MilliHenry,
        MicroHenry,
        NewtonMetrePerAmpere,
        MilliNewtonMetrePerAmpere,
        MicroNewtonMetrePerAmpere,
        Hertz,
        KiloHertz,
        MegaHertz,
        Baud,
        KiloBaud,
        MegaBaud,
        Bit,
        KiloBit,
        MegaBit,
        VoltPerAmpere,
        MilliVoltPerAmpere,
        MicroVoltPerAmpere,
        NewtonMetreSecondPerRad,
        MilliNewtonMetreSecondPerRad,
        MicroNewtonMetreSecondPerRad
    }
}
