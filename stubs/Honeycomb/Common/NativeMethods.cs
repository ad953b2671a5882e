// Stand-in for the vendor SDK's Win32 imports (IXVEVO.Honeycomb.Sdk.Win10.Common.NativeMethods): on Linux a .NET
// named pipe is a Unix domain socket and its SafePipeHandle holds the socket's descriptor. The server's end is the one
// bound to the pipe's path (getsockname names it); the other end's process id comes from SO_PEERCRED. A "process
// handle" is the process id itself, and a process's image path is the target of /proc/<pid>/exe.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace IXVEVO.Honeycomb.Sdk.Win10.Common
{
    /// <summary>
    /// The process and pipe functions the SDK imports.
    /// </summary>
    public static class NativeMethods
    {
        private const int SolSocket = 1;
        private const int SoPeerCred = 17;
        private const int UnixAddressLength = 110;

        /// <summary>
        /// Access rights asked for when opening a process.
        /// </summary>
        [Flags]
        public enum ProcessAccessFlags : uint
        {
            /// <summary>
            /// Enough to read the process's image name.
            /// </summary>
            QueryLimitedInformation = 0x00001000,
        }

        /// <summary>
        /// Gets the process id of a connected pipe's client, whichever end the handle is.
        /// </summary>
        /// <param name="pipeHandle">The pipe's handle (its socket descriptor).</param>
        /// <param name="processId">The client's process id.</param>
        /// <returns>False when the handle is not a connected socket.</returns>
        public static bool GetNamedPipeClientProcessId(IntPtr pipeHandle, out uint processId) =>
            GetEndProcessId(pipeHandle, false, out processId);

        /// <summary>
        /// Gets the process id of a connected pipe's server, whichever end the handle is.
        /// </summary>
        /// <param name="pipeHandle">The pipe's handle (its socket descriptor).</param>
        /// <param name="processId">The server's process id.</param>
        /// <returns>False when the handle is not a connected socket.</returns>
        public static bool GetNamedPipeServerProcessId(IntPtr pipeHandle, out uint processId) =>
            GetEndProcessId(pipeHandle, true, out processId);

        /// <summary>
        /// Opens a process: the returned value stands for the process id, <see cref="IntPtr.Zero"/> when no such process runs.
        /// </summary>
        public static IntPtr OpenProcess(ProcessAccessFlags processAccess, bool inheritHandle, int processId) =>
            processId > 0 && Directory.Exists($"/proc/{processId}") ? new IntPtr(processId) : IntPtr.Zero;

        /// <summary>
        /// Writes the full path of a process's executable into <paramref name="path"/> and its length into <paramref name="size"/>.
        /// </summary>
        /// <returns>False when the process is gone, its executable cannot be read or the path is longer than <paramref name="size"/> allows.</returns>
        public static bool QueryFullProcessImageName(IntPtr process, int flags, StringBuilder path, ref uint size)
        {
            string target;
            try
            {
                target = process == IntPtr.Zero ? null : new FileInfo($"/proc/{process}/exe").LinkTarget;
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                target = null;
            }

            if (target == null || target.Length >= size)
            {
                return false;
            }

            path.Clear().Append(target);
            size = (uint)target.Length;
            return true;
        }

        /// <summary>
        /// Closes a handle <see cref="OpenProcess"/> gave; a process id holds nothing to release.
        /// </summary>
        /// <returns>False for <see cref="IntPtr.Zero"/>.</returns>
        public static bool CloseHandle(IntPtr handle) => handle != IntPtr.Zero;

        private static bool GetEndProcessId(IntPtr pipeHandle, bool serverEnd, out uint processId)
        {
            var credentials = default(UnixCredentials);
            var length = Marshal.SizeOf<UnixCredentials>();
            var address = new byte[UnixAddressLength];
            var addressLength = address.Length;
            if (getsockopt((int)pipeHandle, SolSocket, SoPeerCred, ref credentials, ref length) != 0 || credentials.Pid <= 0 ||
                getsockname((int)pipeHandle, address, ref addressLength) != 0)
            {
                processId = 0;
                return false;
            }

            // An address longer than its family field holds the pipe's path: this end is the server's.
            var isServerEnd = addressLength > sizeof(ushort);
            processId = (uint)(isServerEnd == serverEnd ? Environment.ProcessId : credentials.Pid);
            return true;
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int getsockname(int socket, byte[] address, ref int addressLength);

        [DllImport("libc", SetLastError = true)]
        private static extern int getsockopt(int socket, int level, int optionName, ref UnixCredentials optionValue, ref int optionLength);

        [StructLayout(LayoutKind.Sequential)]
        private struct UnixCredentials
        {
            public int Pid;
            public uint Uid;
            public uint Gid;
        }
    }
}
