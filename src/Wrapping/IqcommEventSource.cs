namespace Selvinex.Wrapping
{

public enum IqcommEventSource: int
{
  Device = 0,
  Master = 1,
}

}
