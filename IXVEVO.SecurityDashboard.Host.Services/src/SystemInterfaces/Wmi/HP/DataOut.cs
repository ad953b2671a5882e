namespace IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP
{
	/// <summary>
	/// The BIOS's answer to a private command.
	/// </summary>
	public sealed class DataOut
	{
		/// <summary>
		/// The return code; 0 means success.
		/// </summary>
		public uint rwReturnCode { get; set; }

		/// <summary>
		/// The returned data; empty for methods without output.
		/// </summary>
		public byte[] Data { get; set; }
	}
}
