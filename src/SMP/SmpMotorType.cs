/*
 * Motor kinds numbered by position, from MOTOR_DC = 0, the default, to MOTOR_STEPPER = 4.
 */
namespace Selvinex.SMP {
    public enum SmpMotorType : int {
        MOTOR_DC,
        MOTOR_BLDC,
        MOTOR_PMSM,
        MOTOR_TORQUE,
        MOTOR_STEPPER
    }
}
