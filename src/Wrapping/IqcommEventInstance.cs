namespace Selvinex.Wrapping
{

public enum IqcommEventInstance: int
{
  PhysicalLayer = 1,
  DataLinkLayer = 2,
  ApplicationLayer = 3,
  Application = 4,
}

}
