// Stand-in for the BIOS's WMI providers: the setup password object (HP_BIOSPassword.IsSet), the setting interface
// (HP_BIOSSettingInterface.SetBIOSSetting) and the private command interface (hpqBIntM.hpqBIOSInt0/hpqBIOSInt1024:
// status, provisioning, sign-key update). The BIOS's state is bios.json in the stand-in folder.
using System.Buffers.Binary;
using System.Formats.Asn1;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using WindowsApis;

namespace System.Management
{
    /// <summary>
    /// The BIOS state kept in bios.json.
    /// </summary>
    internal sealed class BiosState
    {
        /// <summary>The provisioning state: 0 not provisioned, 1 provisioned, 2 configured.</summary>
        public byte ProvisionFlags { get; set; }

        /// <summary>The counter of the last sign-key update.</summary>
        public uint Counter { get; set; }

        /// <summary>The sign key's modulus, least significant byte first.</summary>
        public byte[] SignMod { get; set; } = new byte[256];

        /// <summary>The provisioned key's modulus, least significant byte first.</summary>
        public byte[] KekMod { get; set; } = new byte[256];

        /// <summary>The provisioned key's public exponent, most significant byte first.</summary>
        public byte[] KekExponent { get; set; } = Array.Empty<byte>();

        /// <summary>The BIOS setup password; empty when none is set.</summary>
        public string SetupPassword { get; set; } = string.Empty;
    }

    /// <summary>
    /// Answers the BIOS's WMI classes.
    /// </summary>
    internal static class BiosProvider
    {
        private const string StateFileName = "bios.json";
        private const string SetupPasswordName = "Setup Password";
        private const string Utf16Prefix = "<utf-16/>";
        private const uint ManageabilityFeatureTwo = 0x00020009;
        private const uint BlackJack = 0x0A;
        private const uint BlackJackProvision = 0x0B;
        private const uint BlackJackUpdateSignKey = 0x0C;
        private const uint Capabilities = 3; // KekKey | SignKey
        private const uint Ok = 0;
        private const uint UnknownCommand = 3;
        private const uint BadData = 5;
        private const uint WrongPassword = 6;
        private const uint WrongCounter = 0x12;
        private const uint BadSignature = 0x13;
        private const uint NotProvisioned = 0x14;
        private const int ModulusLength = 256;
        private const int PasswordLength = 64;

        /// <summary>
        /// Fills in the values the BIOS provides: IsSet of the setup password object.
        /// </summary>
        public static void Provide(ManagementObject instance)
        {
            if (instance.ClassName.Equals("HP_BIOSPassword", StringComparison.OrdinalIgnoreCase)
                && SetupPasswordName.Equals(instance["Name"] as string, StringComparison.OrdinalIgnoreCase))
            {
                instance["IsSet"] = UseState(false, state => state.SetupPassword.Length > 0) ? 1u : 0u;
            }
        }

        /// <summary>
        /// Calls a method of a BIOS class.
        /// </summary>
        /// <exception cref="ManagementException">The object's class has no such method, or the arguments are wrong.</exception>
        public static object InvokeMethod(ManagementObject target, string methodName, object[] args)
        {
            if (target.ClassName.Equals("hpqBIntM", StringComparison.OrdinalIgnoreCase)
                && (methodName == "hpqBIOSInt0" || methodName == "hpqBIOSInt1024"))
            {
                if (args.Length < 2 || args[0] is not ManagementBaseObject input
                    || !input.ClassName.Equals("hpqBDataIn", StringComparison.OrdinalIgnoreCase))
                {
                    throw new ManagementException("Invalid method Parameter(s)");
                }

                var (code, data) = Execute(input);
                var output = WmiRepository.CreateInstance(target.NamespacePath, "hpqBDataOut");
                output["rwReturnCode"] = code;
                var outputData = new byte[methodName == "hpqBIOSInt0" ? 0 : 1024];
                Array.Copy(data, outputData, Math.Min(data.Length, outputData.Length));
                output["Data"] = outputData;
                args[1] = output;
                return null;
            }

            if (target.ClassName.Equals("HP_BIOSSettingInterface", StringComparison.OrdinalIgnoreCase) && methodName == "SetBIOSSetting")
            {
                if (args.Length < 3)
                {
                    throw new ManagementException("Invalid method Parameter(s)");
                }

                var code = SetBiosSetting(args[0] as string, args[1] as string, args[2] as string);
                var properties = new NameMap<CimProperty> { ["Return"] = new CimProperty("uint32", code) };
                if (args.Length > 3)
                {
                    args[3] = code;
                }

                return new ManagementBaseObject(target.NamespacePath, "__PARAMETERS", properties);
            }

            throw new ManagementException("Method not found");
        }

        // Sets a BIOS setting; only the setup password is a setting here. The current password must be given when one is set.
        private static uint SetBiosSetting(string name, string value, string password) =>
            UseState(true, state =>
            {
                if (state.SetupPassword.Length > 0 && WithoutPrefix(password) != state.SetupPassword)
                {
                    return WrongPassword;
                }

                if (!SetupPasswordName.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return BadData;
                }

                state.SetupPassword = WithoutPrefix(value);
                return Ok;
            });

        private static string WithoutPrefix(string value) =>
            value == null ? string.Empty
            : value.StartsWith(Utf16Prefix, StringComparison.OrdinalIgnoreCase) ? value.Substring(Utf16Prefix.Length)
            : value;

        // Runs one private command: the input must be signed "SECU" and its Size must be the data's length.
        private static (uint Code, byte[] Data) Execute(ManagementBaseObject input)
        {
            var data = input["hpqBData"] as byte[] ?? Array.Empty<byte>();
            if (input["Sign"] is not byte[] sign || !sign.AsSpan().SequenceEqual("SECU"u8) || Convert.ToUInt32(input["Size"]) != data.Length)
            {
                return (BadData, Array.Empty<byte>());
            }

            if (Convert.ToUInt32(input["Command"]) != ManageabilityFeatureTwo)
            {
                return (UnknownCommand, Array.Empty<byte>());
            }

            return Convert.ToUInt32(input["CommandType"]) switch
            {
                BlackJack => (Ok, UseState(false, Status)),
                BlackJackProvision => (UseState(true, state => Provision(state, data)), Array.Empty<byte>()),
                BlackJackUpdateSignKey => (UseState(true, state => UpdateSignKey(state, data)), Array.Empty<byte>()),
                _ => (UnknownCommand, Array.Empty<byte>()),
            };
        }

        // 1024 bytes: flags, version 1.0, capabilities at 4, counter at 8, sign modulus at 40, KEK modulus at 296.
        private static byte[] Status(BiosState state)
        {
            var status = new byte[1024];
            status[0] = state.ProvisionFlags;
            status[1] = 1;
            BinaryPrimitives.WriteUInt32LittleEndian(status.AsSpan(4), Capabilities);
            BinaryPrimitives.WriteUInt32LittleEndian(status.AsSpan(8), state.Counter);
            state.SignMod.CopyTo(status, 40);
            state.KekMod.CopyTo(status, 296);
            return status;
        }

        // [password length][64 bytes: password, UTF-16LE][certificate DER]: keeps the certificate's RSA key as the KEK.
        private static uint Provision(BiosState state, byte[] data)
        {
            if (data.Length <= 1 + PasswordLength || data[0] > PasswordLength || data[0] % 2 != 0)
            {
                return BadData;
            }

            if (state.SetupPassword.Length > 0 && Encoding.Unicode.GetString(data, 1, data[0]) != state.SetupPassword)
            {
                return WrongPassword;
            }

            RSAParameters key;
            try
            {
                var certificate = data.AsSpan(1 + PasswordLength);
                AsnDecoder.ReadEncodedValue(certificate, AsnEncodingRules.DER, out _, out _, out var length);
                using var x509 = X509CertificateLoader.LoadCertificate(certificate.Slice(0, length));
                using var rsa = x509.GetRSAPublicKey();
                if (rsa == null)
                {
                    return BadData;
                }

                key = rsa.ExportParameters(false);
            }
            catch (Exception exception) when (exception is CryptographicException or AsnContentException)
            {
                return BadData;
            }

            if (key.Modulus.Length != ModulusLength)
            {
                return BadData;
            }

            state.KekMod = Reversed(key.Modulus);
            state.KekExponent = key.Exponent;
            state.ProvisionFlags = 1;
            return Ok;
        }

        // signature(256) ++ counter(uint LE) ++ modulus(256): the signature must verify with the KEK, the counter be the next.
        private static uint UpdateSignKey(BiosState state, byte[] data)
        {
            if (data.Length != ModulusLength + 4 + ModulusLength)
            {
                return BadData;
            }

            if (state.ProvisionFlags == 0)
            {
                return NotProvisioned;
            }

            try
            {
                using var rsa = RSA.Create();
                rsa.ImportParameters(new RSAParameters { Modulus = Reversed(state.KekMod), Exponent = state.KekExponent });
                if (!rsa.VerifyData(data.AsSpan(ModulusLength), data.AsSpan(0, ModulusLength), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                {
                    return BadSignature;
                }
            }
            catch (CryptographicException)
            {
                return BadSignature;
            }

            var counter = BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(ModulusLength, 4));
            if (counter != state.Counter + 1)
            {
                return WrongCounter;
            }

            state.SignMod = data.AsSpan(ModulusLength + 4).ToArray();
            state.Counter = counter;
            return Ok;
        }

        // The BIOS keeps moduli least significant byte first; RSA parameters are most significant byte first.
        private static byte[] Reversed(byte[] bytes)
        {
            var reversed = (byte[])bytes.Clone();
            Array.Reverse(reversed);
            return reversed;
        }

        private static TResult UseState<TResult>(bool write, Func<BiosState, TResult> action) =>
            StateFile.Use(StateFileName, () => new BiosState(), write, action);
    }
}
