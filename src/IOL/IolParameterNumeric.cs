/*
 * Base for parameters whose value can also be read and written as a double.
 */
namespace Selvinex.IOL {
  public abstract class IolParameterNumeric : IolParameter {
    public abstract double Numeric { get; set; }

    protected IolParameterNumeric(IolIsduCode code, string unit, bool write, IolParameterGroup group) : base(code, unit, write, group) { }
  }
}
