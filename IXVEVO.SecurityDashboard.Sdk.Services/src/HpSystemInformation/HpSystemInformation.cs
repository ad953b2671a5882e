using System;

namespace IXVEVO.SecurityDashboard.Sdk.Services.HpSystemInformation
{
    public class HpSystemInformation
    {
        /// <summary>
        /// Internal, so only code in this assembly builds it. Strings are null when no system
        /// information table was found, and empty when the field lies outside the table or names no
        /// string.
        /// </summary>
        internal HpSystemInformation(string family, string manufacturer, string productName, string serialNumber, string skuNumber, ReadOnlyMemory<byte>? uuid, string version, byte? wakeupType)
        {
            Family = family;
            Manufacturer = manufacturer;
            ProductName = productName;
            SerialNumber = serialNumber;
            SkuNumber = skuNumber;
            Uuid = uuid;
            Version = version;
            WakeupType = wakeupType;
        }

        /// <summary>
        /// Product family
        /// </summary>
        public string Family { get; }

        /// <summary>
        /// Manufacturer
        /// </summary>
        public string Manufacturer { get; }

        /// <summary>
        /// Product name
        /// </summary>
        public string ProductName { get; }

        /// <summary>
        /// Product's serial number
        /// </summary>
        public string SerialNumber { get; }

        /// <summary>
        /// Product's SKU number
        /// </summary>
        public string SkuNumber { get; }

        /// <summary>
        /// Machine's ACPI UUID
        /// </summary>
        public ReadOnlyMemory<byte>? Uuid { get; }

        /// <summary>
        /// Machine's version
        /// </summary>
        public string Version { get; }
        /// <summary>
        /// Null only when no system information table exists; 0 when the table is too short to hold
        /// it.
        /// </summary>
        public byte? WakeupType { get; }
    }
}
