/*
 * Position unit selectors, RESOLUTION = 0 through RAD = 3.
 */
namespace Selvinex.Wrapping
{
    public enum Mu3slPositionUnit : int
    {
        RESOLUTION,
        TURN,
        DEGREE,
        RAD
    }
}
