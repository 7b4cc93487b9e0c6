/*
 * How a parameter lives on the module, as the specification XML names it. The code pins no
 * numbers and the legacy catalogue RobustConfiguration has no such list: they follow the order of
 * ConfigurationSpecification.ParseRuntime.
 */
namespace Selvinex.SMP {
    public enum SmpParamRuntimeType : int {
        Cyclic,
        Asynchronous,
        Permanent
    }
}
