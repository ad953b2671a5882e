/*
 * Builds the BlackJackProvision WMI payload: one length byte, the BIOS auth as UTF-16 zero-padded
 * to 64 bytes, then the certificate, all within the 4096-byte command size.
 */
using System;
using System.Linq;
using System.Text;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Wmi.HP;
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi.HP;

namespace IXVEVO.SecurityDashboard.Host.Services.Blackjack.WmiCommands
{
    /// <summary>
    /// When received from the agent, this data structure tells service that it should 
    /// provision its Provisioning Certificate. This Certificate is to be used on the 
    /// server that is to communicate with the service.
    /// </summary>
    public sealed class Provision : BaseWmiData
    {
        private readonly byte _biosAuthLength;
        private readonly byte[] _biosAuthBytes = Array.Empty<byte>();
        private readonly byte[] _certificate = Array.Empty<byte>();
        public Provision(string biosAuth, byte[] certificate) : base(Command.ManageabilityFeatureTwo,
            CommandType.BlackJackProvision, 4096, null)
        {
            // A null value also throws FormatException, with an empty "Actual" in the message;
            // anything up to 32 characters is accepted.
            if (biosAuth == null || biosAuth.Length > 32)
            {
                throw new FormatException($"Bios Auth is longer than expected - Actual: {biosAuth?.Length} Expected: 32");
            }

            // The length byte counts UTF-16 bytes, not characters: 10 characters give 20, and the
            // 32-character maximum gives 64.
            _biosAuthLength = (byte)(biosAuth.Length * 2);
            _biosAuthBytes = Encoding.Unicode.GetBytes(biosAuth) ?? Array.Empty<byte>();
            // Zero-pads the bytes to exactly 64; two bytes per character means at most 64, so
            // nothing is cut off.
            Array.Resize(ref _biosAuthBytes, 64);
            _certificate = certificate;
        }

        protected override void ValidateCommandData(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // Only an oversized buffer is rejected; shorter data passes.
            if (data.Length > CommandSize)
            {
                throw new FormatException($"Data Buffer length is incorrect - Actual: {data.Length} Expected:{CommandSize}");
            }
        }

        public override byte[] GetData()
        {
            // The header is always 65 bytes (1 + 64), so the certificate may be at most 4096 - 65
            // = 4031 bytes.
            var data = new[] { _biosAuthLength }.Concat(_biosAuthBytes).ToArray();

            if (_certificate.Length > CommandSize - data.Length)
            {
                throw new FormatException($"Certificate is longer than expected - Actual: {_certificate.Length} Expected: {CommandSize - data.Length}");
            }

            return data.Concat(_certificate).ToArray();
        }
    }
}
