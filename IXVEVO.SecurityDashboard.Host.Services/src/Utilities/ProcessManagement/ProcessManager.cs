using System;
using System.Diagnostics;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;

namespace IXVEVO.SecurityDashboard.Utilities.ProcessManagement
{
	/// <summary>
	/// Starts one program file directly (no shell, no verb) and keeps its process.
	/// </summary>
	public class ProcessManager : IProcessManager
	{
		private readonly IHostLogger _logger;
		private readonly string _fileName;
		private readonly bool _hidden;
		private Process _process;
		private bool _disposed;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="logger">The logger.</param>
		/// <param name="fileName">The program file to start.</param>
		/// <param name="hidden">Whether the program's window stays hidden.</param>
		public ProcessManager(IHostLogger logger, string fileName, bool hidden)
		{
			_logger = logger;
			_fileName = fileName;
			_hidden = hidden;
		}

		/// <inheritdoc />
		public int ProcessId => _process?.Id ?? 0;

		/// <inheritdoc />
		public bool Start()
		{
			var startInfo = new ProcessStartInfo(_fileName)
			{
				UseShellExecute = false,
				CreateNoWindow = _hidden
			};

			try
			{
				_process?.Dispose();
				_process = Process.Start(startInfo);
			}
			catch (Exception exception)
			{
				_logger.Error(exception, "Unable to start {FileName}", _fileName);
				_process = null;
				return false;
			}

			if (_process == null)
			{
				_logger.Error("Unable to start {FileName}", _fileName);
				return false;
			}

			_logger.Information("Started {FileName} as process {ProcessId}", _fileName, _process.Id);
			return true;
		}

		/// <inheritdoc />
		public bool IsRunning()
		{
			try
			{
				return _process != null && !_process.HasExited;
			}
			catch (InvalidOperationException)
			{
				return false;
			}
		}

		/// <inheritdoc />
		public void Kill()
		{
			if (!IsRunning())
			{
				return;
			}

			_logger.Information("Ending process {ProcessId}", _process.Id);
			_process.Kill();
			_process.WaitForExit();
		}

		/// <inheritdoc />
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases the process handle; subclasses end the process first when they own it.
		/// </summary>
		/// <param name="disposing">True when called from <see cref="Dispose()"/>.</param>
		protected virtual void Dispose(bool disposing)
		{
			if (_disposed)
			{
				return;
			}

			if (disposing)
			{
				_process?.Dispose();
				_process = null;
			}

			_disposed = true;
		}
	}
}
