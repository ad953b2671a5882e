// Stand-in for the UEFI variable store (reached through the firmware-variable API on Windows): one file per
// variable under uefi/ in the stand-in folder, named <name>-<vendor guid> and holding the 4 attribute bytes
// (little-endian) and then the data, as Linux's efivarfs shows them.
using System;
using System.Buffers.Binary;
using System.IO;
using IXVEVO.SecurityDashboard.SystemInterfaces.Uefi;
using WindowsApis;

namespace Devices
{
    /// <summary>
    /// A UEFI variable store kept as files in the stand-in folder.
    /// </summary>
    public sealed class UefiVariableStore : IUefiManager
    {
        // EFI_VARIABLE_NON_VOLATILE | EFI_VARIABLE_BOOTSERVICE_ACCESS | EFI_VARIABLE_RUNTIME_ACCESS
        private const uint Attributes = 0x7;

        private readonly object _lock = new object();

        /// <inheritdoc />
        public void SaveKey(string keyName, byte[] keyValue, string keyGuid)
        {
            var content = new byte[4 + keyValue.Length];
            BinaryPrimitives.WriteUInt32LittleEndian(content, Attributes);
            keyValue.CopyTo(content, 4);
            lock (_lock)
            {
                File.WriteAllBytes(VariablePath(keyName, keyGuid), content);
            }
        }

        /// <inheritdoc />
        public byte[] LoadKey(string keyName, string keyGuid)
        {
            lock (_lock)
            {
                return File.ReadAllBytes(ExistingVariablePath(keyName, keyGuid))[4..];
            }
        }

        /// <inheritdoc />
        public void DeleteKey(string keyName, string keyGuid)
        {
            lock (_lock)
            {
                File.Delete(ExistingVariablePath(keyName, keyGuid));
            }
        }

        private static string ExistingVariablePath(string keyName, string keyGuid)
        {
            var path = VariablePath(keyName, keyGuid);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException($"The UEFI variable {keyName} {keyGuid} does not exist.", path);
            }

            return path;
        }

        private static string VariablePath(string keyName, string keyGuid)
        {
            if (string.IsNullOrEmpty(keyName) || keyName.IndexOfAny(new[] { '/', '\\', '\0' }) >= 0)
            {
                throw new ArgumentException($"'{keyName}' is not a valid UEFI variable name.", nameof(keyName));
            }

            return Path.Combine(StandInFolder.SubFolder("uefi"), $"{keyName}-{Guid.Parse(keyGuid):D}");
        }
    }
}
