namespace Selvinex.Wrapping
{

public enum IqcommEventType: int
{
  Notification = 1,
  Warning = 2,
  Error = 3,
}

}
