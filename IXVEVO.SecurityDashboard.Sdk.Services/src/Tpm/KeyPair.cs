namespace IXVEVO.SecurityDashboard.Sdk.Services.Tpm
{
    /// <summary> RSA Key value Pair.</summary>
    public sealed class KeyPair
    {
        /// <summary> Public key. </summary>
        public byte[] PublicKey { get; set; }

        /// <summary> Private key. </summary>
        public byte[] PrivateKey { get; set; }

        /// <summary> Public modulus. </summary>
        public byte[] PublicModulus { get; set; }

        /// <summary> Public exponent. </summary>
        public byte[] PublicExponent { get; set; }
    }
}
