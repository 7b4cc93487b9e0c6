/*
 * Value types of a DBC signal as a SIG_VALTYPE_ line gives them: integer 0, float 1, double 2.
 */
namespace Selvinex.IXTEREN
{
	public enum DbcSignalDataType
	{
		Integer = 0,
		Float = 1,
		Double = 2
	}
}
