/*
 * Byte order of a module's numeric values; Undefined makes IxterenSocket ask the transport again.
 */
namespace Selvinex.IXTEREN
{
	public enum IxterenSocketEndianness
	{
		Undefined = 0,
		IntelLittleEndian,
		MotorolaBigEdnian
	}
}
