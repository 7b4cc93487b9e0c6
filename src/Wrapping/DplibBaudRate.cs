namespace Selvinex.Wrapping
{
    /// <summary>
    /// Bus rate codes in byte 3 of the DP-Lib bus parameters, numbered in the order that
    /// SiemensProfibus lists them.
    /// </summary>
    public enum DplibBaudRate : byte
    {
        Baud009_6k,
        Baud019_2k,
        Baud093_75k,
        Baud187_5k,
        Baud500k,
        Baud375k,
        Baud750k,
        Baud1500k,
        Baud3000k,
        Baud6000k,
        Baud12000k,
        Baud45450
    }
}
