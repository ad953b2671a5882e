/*
 * Parses and rebuilds a fixed 1024-byte status record. Create checks the buffer length and slices
 * the flag, version, capability, counter and two 256-byte modulus fields out of it. The
 * constructor checks that both moduli are 256 bytes. ToBytes lays the fields back out in the same
 * order.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Collections.ObjectModel;
using IXVEVO.SecurityDashboard.Utilities.Common;

namespace IXVEVO.SecurityDashboard.Sdk.Services.Blackjack.WmiData
{
    public sealed class BlackjackStatus
    {
        private const uint DataLength = 1024; // Length of the entire command.
        private const uint ModLength = 256;
        
        /// <summary>
        /// Reserved regions are never read from the input. ToBytes writes them as zeros, so bytes
        /// 12–39 and 552–1023 of a parsed buffer are not kept.
        /// </summary>
        public ReadOnlyCollection<byte> Reserved1 { get; } = new ReadOnlyCollection<byte>(new byte[28]);

        public ReadOnlyCollection<byte> SignMod;
        public ReadOnlyCollection<byte> KekMod;
        
        public ReadOnlyCollection<byte> Reserved2 { get; } = new ReadOnlyCollection<byte>(new byte[472]);

        public BlackjackStatus(Flags.ProvisionFlags flags, byte majorVersion, byte minorVersion, Flags.Capabilities capabilities, uint counter, byte[] signMod, byte[] kekMod)
        {
            if (signMod.NotNull(nameof(signMod)).Length != ModLength)
            {
                throw new Exception($"{nameof(signMod)} has an invalid length | Actual: {signMod.Length} - Expected: {ModLength}");
            }

            if (kekMod.NotNull(nameof(kekMod)).Length != ModLength)
            {
                throw new Exception($"{nameof(kekMod)} has an invalid length | Actual: {kekMod.Length} - Expected: {ModLength}");
            }
            
            ProvisionState = flags;
            MajorVersion = majorVersion;
            MinorVersion = minorVersion;
            Capabilities = capabilities;
            Counter = counter;
            SignMod = new ReadOnlyCollection<byte>(signMod);
            KekMod = new ReadOnlyCollection<byte>(kekMod);
        }

        public static BlackjackStatus Create(byte[] data)
        {
            if (data.NotNull(nameof(data)).Length != DataLength)
            {
                throw new Exception($"{nameof(data)} has an invalid length | Actual: {data.Length} - Expected: {DataLength}");
            }

            var flags = data[0];
            var majorVersion = data[1];
            var minorVersion = data[2]; 
            // BitConverter reads in the machine's byte order. Bytes 4–7 give the capabilities and
            // bytes 8–11 the counter. Byte 3 is skipped, which leaves Reserved at 0.
            var capabilities = (Flags.Capabilities)BitConverter.ToUInt32(data, 4);
            var counter = BitConverter.ToUInt32(data, 8);
            // Ranges exclude their end, so 40..296 and 296..552 each copy 256 bytes. The start of
            // 40 is 4 header bytes + 4 + 4 + the 28 reserved bytes.
            var signMod = data[40..296];
            var kekMod = data[296..552];

            return new BlackjackStatus((Flags.ProvisionFlags)flags, majorVersion, minorVersion, capabilities, counter, signMod, kekMod);
        }
        
        public Flags.ProvisionFlags ProvisionState { get; }
        public byte MajorVersion { get; }
        public byte MinorVersion { get; }
        public byte Reserved { get; }

        public Flags.Capabilities Capabilities { get; }
        public uint Counter { get; }
        
        public ImmutableArray<byte> ToBytes()
        {
            // The sizes add up to the full record: 4 + 4 + 4 + 28 + 256 + 256 + 472 = 1024,
            // matching DataLength.
            return new[] { (byte)ProvisionState, MajorVersion, MinorVersion, Reserved }
                .Concat(BitConverter.GetBytes((uint)Capabilities))
                .Concat(BitConverter.GetBytes(Counter))
                .Concat(Reserved1)
                .Concat(SignMod)
                .Concat(KekMod)
                .Concat(Reserved2)
                .ToImmutableArray();
        }
    }
}
