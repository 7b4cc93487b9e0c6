namespace Selvinex.Wrapping
{
	/// <summary>
	/// Values 0 to 4 are stored as bytes in Cif32dllDpmSetup.Mode.
	/// </summary>
	public enum Cif32dllProcessMode : byte
	{
        DirectTransferDeviceControlled = 0,
        BufferedTransferDeviceControlled = 1,
        DirectTransferUncontrolled = 2,
        BufferedTransferHostControlled = 3,
        DirectTransferHostControlled = 4
    }
}
