using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Management;

namespace IXVEVO.SecurityDashboard.Sdk.Services.HpSystemInformation
{
    /// <summary>
    /// Reads the raw SMBIOS blob from WMI and splits it into tables, each a formatted area followed
    /// by its zero-terminated strings.
    /// </summary>
    internal class SmBios
    {
        public SmBios()
        {
            // search for SMBios data in WMI store
            var searcher = new ManagementObjectSearcher(new ManagementScope(@"\\.\root\wmi"), new ObjectQuery("SELECT * FROM MSSmBios_RawSMBiosTables"));

            // Only the first instance returned is used.
            foreach (ManagementObject obj in searcher.Get())
            {
                this.RawData = (byte[])obj["SMBiosData"];
                this.VersionMajor = (byte)obj["SmbiosMajorVersion"];
                this.VersionMinor = (byte)obj["SmbiosMinorVersion"];
                break;
            }

            // check for no data
            if ((this.RawData == null) || (this.RawData.Length == 0))
                return;

            // parse the data
            byte nType = this.RawData[0];
            int offset = 0;
            // The type tested is that of the table just parsed, so the end table is itself added
            // before the loop stops. If the first byte is already the end type, no table is read.
            // At least five bytes must remain to start another table.
            while ((this.RawData.Length > offset + 4) && (nType != (byte)TableType.TABLETYPE_END))
            {
                // extract the header
                nType = this.RawData[offset];
                // The length counts only the formatted area, header included; the strings follow
                // it.
                byte nLength = this.RawData[offset + 1];
                ushort nHandle = (ushort)(this.RawData[offset + 2] | (this.RawData[offset + 3] << 8));

                // check for invalid length (will also invalidate next loop test)
                if ((offset + nLength > this.RawData.Length) || (nLength <= 4))
                    break;

                // new table
                var table = new Table();
                table.Type = nType;
                table.Length = nLength;
                table.Handle = nHandle;

                // allocate and copy data
                table.Data = new byte[nLength];
                // Data keeps the 4-byte header, so field offsets below count from the table's
                // first byte, e.g. offset 0x04 is the byte right after the header.
                Array.Copy(this.RawData, offset, table.Data, 0, nLength);
                offset += nLength;

                // extract the strings
                table.Strings = new List<string>();

                // skip the first zero of the terminator when the table has no strings
                if ((offset < this.RawData.Length) && (this.RawData[offset] == 0))
                    offset++;

                // Each string ends at its own zero byte; a second zero in a row ends the set.
                while (offset < this.RawData.Length && this.RawData[offset] != 0)
                {
                    // read one string
                    StringBuilder sb = new StringBuilder();
                    for (; offset < this.RawData.Length && this.RawData[offset] != 0; offset++)
                        sb.Append((char)this.RawData[offset]);

                    // add string
                    offset++;
                    table.Strings.Add(sb.ToString());
                }

                // skip double zero/end of strings
                if (offset < this.RawData.Length && this.RawData[offset] == 0)
                    offset++;

                // done, add the table
                _tables.Add(table);
            }
        }

        // version fields
        public byte VersionMajor { get; }
        public byte VersionMinor { get; }

        // raw data blob
        public byte[] RawData { get; }

        // all tables
        private readonly List<Table> _tables = new List<Table>();
        public IReadOnlyCollection<Table> Tables => _tables.AsReadOnly();

        // table definition
        public struct Table
        {
            public byte Type;
            public byte Length;
            public ushort Handle;
            public byte[] Data;
            public List<string> Strings;
        }

        // table header (first 4 bytes for all tables)
        public struct TableHeader
        {
            public byte Type;
            public byte Length;
            public ushort Handle;
        }

        // raw table type
        public enum TableType : byte
        {
            TABLETYPE_BIOSINFORMATION = 0,
            TABLETYPE_SYSTEMINFORMATION = 1,
            TABLETYPE_END = 127,
        };

        // type 1 - system information
        public class Type01SystemInformation
        {
            public TableHeader Hdr;
            public string Manufacturer;
            public string ProductName;
            public string Version;
            public string SerialNumber;
            public byte[] UUID;
            public byte WakeupType;
            public string SKUNumber;
            public string Family;
        }

        // get type 1 data
        public Type01SystemInformation SystemInformation
        {
            get
            {
                Type01SystemInformation result = null;

                // If several system information tables exist, the last one wins; null when there
                // is none.
                foreach (var table in this.Tables.Where(a => a.Type == (byte)TableType.TABLETYPE_SYSTEMINFORMATION))
                {
                    // new table
                    result = new Type01SystemInformation();

                    // fill header
                    result.Hdr.Type = table.Type;
                    result.Hdr.Length = table.Length;
                    result.Hdr.Handle = table.Handle;

                    // extract values
                    CopyValue(table, out result.Manufacturer, 0x04);
                    CopyValue(table, out result.ProductName, 0x05);
                    CopyValue(table, out result.Version, 0x06);
                    CopyValue(table, out result.SerialNumber, 0x07);
                    // The UUID is 16 bytes from offset 0x08, so the table must hold at least 24
                    // bytes or UUID stays null.
                    CopyValue(table, out result.UUID, 0x10, 0x08);
                    // Fields past the end of a shorter table come back as 0 or as empty strings.
                    CopyValue(table, out result.WakeupType, 0x18);
                    CopyValue(table, out result.SKUNumber, 0x19);
                    CopyValue(table, out result.Family, 0x1A);
                }

                return result;
            }
        }

        // copy a table string
        private static void CopyValue(Table srcTable, out string dest, byte fieldOffset)
        {
            // Field bytes hold a 1-based string number, and 0 means no string; a value of 2
            // selects Strings[1].
            dest = "";

            // check field is in range
            if (fieldOffset >= srcTable.Data.Length)
                return;

            // get string index
            byte strIdx = srcTable.Data[fieldOffset];

            // check for valid index
            if (strIdx <= 0)
                return;

            // index start at 1, so decrement
            strIdx--;

            // check for index within range
            if (strIdx >= srcTable.Strings.Count)
                return;

            // return string
            dest = srcTable.Strings[strIdx];
        }

        // copy a table value
        private static void CopyValue(Table srcTable, out byte dest, byte fieldOffset)
        {
            // Stays 0 when the field lies past the end of the table.
            dest = 0;

            // check field is in range
            if (fieldOffset >= srcTable.Data.Length)
                return;

            // extract value
            dest = srcTable.Data[fieldOffset];
        }

        // copy a table buffer
        private static void CopyValue(Table srcTable, out byte[] dest, int size, byte fieldOffset)
        {
            // zero destination
            dest = null;

            // check for invalid parameters
            if ((size == 0) || ((fieldOffset + size - 1) >= srcTable.Data.Length))
                return;

            // copy value
            dest = new byte[size];
            Array.Copy(srcTable.Data, fieldOffset, dest, 0, size);
        }
    }
}
