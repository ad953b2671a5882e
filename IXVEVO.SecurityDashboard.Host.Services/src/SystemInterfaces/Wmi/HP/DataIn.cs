namespace IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP
{
	/// <summary>
	/// A command for the BIOS's private command interface and the method that carries it.
	/// </summary>
	public sealed class DataIn
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="methodName">The interface method to call (by the size of its output).</param>
		public DataIn(string methodName)
		{
			MethodName = methodName;
		}

		/// <summary>
		/// The interface method to call.
		/// </summary>
		public string MethodName { get; }

		/// <summary>
		/// The command.
		/// </summary>
		public uint Command { get; set; }

		/// <summary>
		/// The command's type.
		/// </summary>
		public uint CommandType { get; set; }

		/// <summary>
		/// The command's data.
		/// </summary>
		public byte[] hpqBData { get; set; }
	}
}
