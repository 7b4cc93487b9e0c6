namespace Selvinex.Wrapping
{

public enum IqcommEventMode: int
{
  SingleShot = 1,
  Disappears = 2, // entry will be set to NoFault at the end of the interpretation cycle
  Appears = 3, // entry will be set to Fault at the end of the interpretation cycle
}

}
