/*
 * Numbers the signals of an IO-Link socket: 0 to 14 are inputs and 15 is the only output.
 * Workpiece n is input n plus 6, e.g. InputWorkpiece3 is 9.
 */
namespace Selvinex.IOL
{
    public enum IolSocketState
    {
        InputRelease = 0,
        InputMoveBlocked = 1,
        InputEndStop = 2,
        InputCommandSuccess = 3,
        InputReferenced = 4,
        InputHwSwitch1 = 5,
        InputHwSwitch2 = 6,
        InputWorkpiece1 = 7,
        InputWorkpiece2 = 8,
        InputWorkpiece3 = 9,
        InputWorkpiece4 = 10,
        InputWorkpiece5 = 11,
        InputWorkpiece6 = 12,
        InputWorkpiece7 = 13,
        InputWorkpiece8 = 14,
        OutputRelease = 15
    }
}
