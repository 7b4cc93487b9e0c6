/*
 * Where the position system is mounted. The code pins no numbers: the first three follow the
 * order of the legacy catalogue RobustConfiguration, MOUNT_POWER_BALL (not listed there) comes
 * after; the configuration record keeps three bits for it.
 */
namespace Selvinex.SMP {
    public enum SmpPosMount : byte {
        MOUNT_INPUT_SIDE,
        MOUNT_OUTPUT_SIDE,
        MOUNT_MIDDLE_SIDE,
        MOUNT_POWER_BALL
    }
}
