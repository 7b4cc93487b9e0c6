/*
 * Controller kinds numbered by position, from CONTROLLER_CURRENT_SPEED = 0 to
 * CONTROLLER_POS_CASCADE = 4.
 */
namespace Selvinex.SMP {
    public enum SmpControllerType : int {
        CONTROLLER_CURRENT_SPEED,
        CONTROLLER_CASCADE,
        CONTROLLER_SPEED_CUR_LIMIT,
        CONTROLLER_SPEED_PWM_LIMIT,
        CONTROLLER_POS_CASCADE
    }
}
