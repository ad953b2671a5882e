using System;

namespace IXVEVO.SecurityDashboard.Utilities.ProcessManagement
{
	/// <summary>
	/// Starts, watches and ends one program.
	/// </summary>
	public interface IProcessManager : IDisposable
	{
		/// <summary>
		/// The id of the started process.
		/// </summary>
		int ProcessId { get; }

		/// <summary>
		/// Starts the program.
		/// </summary>
		/// <returns>Whether it started.</returns>
		bool Start();

		/// <summary>
		/// Whether the started process still runs.
		/// </summary>
		bool IsRunning();

		/// <summary>
		/// Ends the started process.
		/// </summary>
		void Kill();
	}
}
