namespace IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP
{
	/// <summary>
	/// Calls the BIOS's private command interface.
	/// </summary>
	public interface IWmiExecutor
	{
		/// <summary>
		/// Sends a command and returns the BIOS's answer.
		/// </summary>
		/// <param name="dataIn">The command.</param>
		DataOut InvokeMethod(DataIn dataIn);
	}
}
