/*
 * Builds an hpqBDataIn instance from a DataIn, calls the named method on the first hpqBIntM
 * instance under root\wmi, and copies the out object's return code and data into a DataOut.
 */
using System;
using System.Management;
using System.Text;

namespace IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP
{
	/// <summary>
	/// Calls the BIOS's private command interface through WMI: the command goes in an hpqBDataIn
	/// object signed "SECU", the answer comes back in an hpqBDataOut object.
	/// </summary>
	public sealed class WmiExecutor : IWmiExecutor
	{
		private const string Scope = @"root\wmi";

		/// <inheritdoc />
		public DataOut InvokeMethod(DataIn dataIn)
		{
			if (dataIn == null)
			{
				throw new ArgumentNullException(nameof(dataIn));
			}

			var scope = new ManagementScope(Scope);
			var data = dataIn.hpqBData ?? Array.Empty<byte>();
			var input = new ManagementClass(scope, new ManagementPath("hpqBDataIn"), null).CreateInstance();
			input["Sign"] = Encoding.ASCII.GetBytes("SECU");
			input["Command"] = dataIn.Command;
			input["CommandType"] = dataIn.CommandType;
			// Size always matches the bytes sent, so a null hpqBData goes out as zero bytes with
			// Size 0.
			input["Size"] = (uint)data.Length;
			input["hpqBData"] = data;

			var searcher = new ManagementObjectSearcher(scope, new ObjectQuery("SELECT * FROM hpqBIntM"));
			foreach (ManagementObject commandInterface in searcher.Get())
			{
				// After InvokeMethod, WMI writes the method's out object into the second slot of
				// this array, so the answer is read from args rather than from the return value.
				var args = new object[] { input, null };
				commandInterface.InvokeMethod(dataIn.MethodName, args);
				var output = (ManagementBaseObject)args[1];
				return new DataOut
				{
					rwReturnCode = Convert.ToUInt32(output["rwReturnCode"]),
					Data = output["Data"] as byte[] ?? Array.Empty<byte>()
				};
			}

			throw new InvalidOperationException("The BIOS's command interface hpqBIntM was not found.");
		}
	}
}
