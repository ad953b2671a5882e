using System;
using System.Linq;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Wmi.HP;
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi.HP;

namespace IXVEVO.SecurityDashboard.Host.Services.Blackjack.WmiCommands
{
    public sealed class UpdateSignKey : BaseWmiData
    {
        private readonly uint _counter;
        private readonly byte[] _signKeyModulus = Array.Empty<byte>();
        /// <summary>
        /// The Service should store this modulus and use it to verify the signature for 
        /// any future condition updates. Any subsequent updates are required to have a valid counter.
        /// </summary>
        /// <exception cref="FormatException"></exception>
        public UpdateSignKey(uint counter, byte[] signKeyModulus) : base(Command.ManageabilityFeatureTwo,
            CommandType.BlackJackUpdateSignKey, 516, null)
        {
            if (signKeyModulus == null || signKeyModulus.Length != 256)
            {
                throw new FormatException($"Sign Key Modulus is the incorrect length - Actual: {signKeyModulus?.Length} Expected: 256");
            }

            _counter = counter;
            _signKeyModulus = signKeyModulus;
        }

        public override byte[] GetData()
        {
            return BitConverter.GetBytes(_counter).Concat(_signKeyModulus).ToArray();
        }
    }
}
