/*
 * Reads SMBIOS system information through a fresh SmBios query on each call and copies its fields
 * into an HpSystemInformation. When no system-information table exists, every field is null.
 */
using System;

namespace IXVEVO.SecurityDashboard.Sdk.Services.HpSystemInformation
{
    public class HpSystemInformationService : IHpSystemInformationService
    {
        public HpSystemInformation GetSystemInformation()
        {
            // SystemInformation rebuilds its result on every access, so the tables are scanned
            // once for each argument below.
            var smBios = new SmBios();
            return new HpSystemInformation(
                smBios.SystemInformation?.Family,
                smBios.SystemInformation?.Manufacturer,
                smBios.SystemInformation?.ProductName,
                smBios.SystemInformation?.SerialNumber,
                smBios.SystemInformation?.SKUNumber,
                smBios.SystemInformation?.UUID is byte[] uuid ? uuid : (ReadOnlyMemory<byte>?)null, // The UUID is a byte array, so it is converted to a read-only memory of bytes.
                smBios.SystemInformation?.Version,
                smBios.SystemInformation?.WakeupType
            );
        }
    }
}
