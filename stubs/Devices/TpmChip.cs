// Stand-in for the TPM 2.0 chip (reached through the TPM library on Windows): RSA-2048 keys whose private part
// leaves the chip wrapped with AES-GCM under a key derived from the storage seed (bound to the parent handle and the
// public key, carrying a hash of the key's auth value), SHA-256 PCRs and NV indexes. The seed, PCRs and NV indexes
// live in tpm/tpm.json under the stand-in folder, opened exclusively per command, so every process sees one chip.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using IXVEVO.SecurityDashboard.Sdk.Services.Tpm;
using IXVEVO.SecurityDashboard.SystemInterfaces.Tpm;
using Tpm2Lib;
using WindowsApis;

namespace Devices
{
    /// <summary>
    /// A TPM chip whose state is kept in the stand-in folder.
    /// </summary>
    public sealed class TpmChip : ITpm
    {
        private const int PcrCount = 24;
        private const int NonceSize = 12;
        private const int TagSize = 16;
        private const int AuthHashSize = 32;

        private readonly object _lock = new object();

        /// <inheritdoc />
        public KeyPair GenerateKeyPair(uint index, byte[] keyAuth)
        {
            CheckStorageHandle(index);
            using var rsa = RSA.Create(2048);
            var publicKey = rsa.ExportRSAPublicKey();
            var parameters = rsa.ExportParameters(false);
            var sensitive = Concat(SHA256.HashData(keyAuth), rsa.ExportRSAPrivateKey());
            try
            {
                var privateKey = Update(state => Wrap(state.Seed, index, publicKey, sensitive));
                return new KeyPair
                {
                    PublicKey = publicKey,
                    PrivateKey = privateKey,
                    PublicModulus = parameters.Modulus,
                    PublicExponent = parameters.Exponent
                };
            }
            finally
            {
                CryptographicOperations.ZeroMemory(sensitive);
            }
        }

        /// <inheritdoc />
        public byte[] SignWithKey(uint index, byte[] keyAuth, byte[] publicKey, byte[] privateKey, byte[] data)
        {
            CheckStorageHandle(index);
            var sensitive = Update(state => Unwrap(state.Seed, index, publicKey, privateKey));
            try
            {
                if (!CryptographicOperations.FixedTimeEquals(sensitive.AsSpan(0, AuthHashSize), SHA256.HashData(keyAuth)))
                {
                    throw new TpmException(TpmRc.AuthFail, "The key's auth value is wrong.");
                }

                using var rsa = RSA.Create();
                rsa.ImportRSAPrivateKey(sensitive.AsSpan(AuthHashSize), out _);
                return rsa.SignData(data, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
            finally
            {
                CryptographicOperations.ZeroMemory(sensitive);
            }
        }

        /// <inheritdoc />
        public void ClearAllKeys(uint index)
        {
            CheckStorageHandle(index);
            Update(state => state.Seed = RandomNumberGenerator.GetBytes(32));
        }

        /// <inheritdoc />
        public byte[] GetPublicKeyMod(byte[] publicKey)
        {
            using var rsa = RSA.Create();
            rsa.ImportRSAPublicKey(publicKey, out _);
            return rsa.ExportParameters(false).Modulus;
        }

        /// <inheritdoc />
        public void ExtendPcr(uint index)
        {
            if (index >= PcrCount)
            {
                throw new TpmException(TpmRc.Handle, $"PCR {index} does not exist.");
            }

            Update(state =>
            {
                var pcr = state.Pcrs.TryGetValue(index, out var value) ? value : new byte[32];
                return state.Pcrs[index] = SHA256.HashData(Concat(pcr, SHA256.HashData(Array.Empty<byte>())));
            });
        }

        /// <inheritdoc />
        public void SaveToNv(uint index, byte[] keyAuth, byte[] data)
        {
            CheckNvIndex(index);
            var authHash = SHA256.HashData(keyAuth);
            Update(state =>
            {
                if (state.Nv.TryGetValue(index, out var space) && !CryptographicOperations.FixedTimeEquals(space.AuthHash, authHash))
                {
                    throw new TpmException(TpmRc.AuthFail, $"The auth value of NV index 0x{index:X8} is wrong.");
                }

                return state.Nv[index] = new NvSpace { AuthHash = authHash, Data = data };
            });
        }

        /// <inheritdoc />
        public byte[] ReadFromNv(uint index)
        {
            CheckNvIndex(index);
            return Update(state => state.Nv.TryGetValue(index, out var space)
                ? space.Data
                : throw new TpmException(TpmRc.Handle, $"NV index 0x{index:X8} is not defined."));
        }

        /// <inheritdoc />
        public void DeleteFromNv(uint index)
        {
            CheckNvIndex(index);
            Update(state => state.Nv.Remove(index)
                ? true
                : throw new TpmException(TpmRc.Handle, $"NV index 0x{index:X8} is not defined."));
        }

        private static void CheckStorageHandle(uint index)
        {
            if (index >> 24 != 0x81)
            {
                throw new TpmException(TpmRc.Handle, $"0x{index:X8} is not a persistent storage key handle.");
            }
        }

        private static void CheckNvIndex(uint index)
        {
            if (index >> 24 != 0x01)
            {
                throw new TpmException(TpmRc.Handle, $"0x{index:X8} is not an NV index handle.");
            }
        }

        private static byte[] Wrap(byte[] seed, uint index, byte[] publicKey, byte[] sensitive)
        {
            var blob = new byte[NonceSize + TagSize + sensitive.Length];
            var nonce = blob.AsSpan(0, NonceSize);
            RandomNumberGenerator.Fill(nonce);
            using var aes = new AesGcm(StorageKey(seed, index), TagSize);
            aes.Encrypt(nonce, sensitive, blob.AsSpan(NonceSize + TagSize), blob.AsSpan(NonceSize, TagSize), publicKey);
            return blob;
        }

        private static byte[] Unwrap(byte[] seed, uint index, byte[] publicKey, byte[] blob)
        {
            if (blob.Length <= NonceSize + TagSize + AuthHashSize)
            {
                throw new TpmException(TpmRc.Integrity, "The private key blob is malformed.");
            }

            var sensitive = new byte[blob.Length - NonceSize - TagSize];
            try
            {
                using var aes = new AesGcm(StorageKey(seed, index), TagSize);
                aes.Decrypt(blob.AsSpan(0, NonceSize), blob.AsSpan(NonceSize + TagSize), blob.AsSpan(NonceSize, TagSize), sensitive, publicKey);
                return sensitive;
            }
            catch (CryptographicException)
            {
                throw new TpmException(TpmRc.Integrity, "The private key blob fails its integrity check under this storage key.");
            }
        }

        private static byte[] StorageKey(byte[] seed, uint index)
        {
            var label = new byte[4];
            BinaryPrimitives.WriteUInt32BigEndian(label, index);
            return HMACSHA256.HashData(seed, label);
        }

        private static byte[] Concat(byte[] first, byte[] second)
        {
            var result = new byte[first.Length + second.Length];
            first.CopyTo(result, 0);
            second.CopyTo(result, first.Length);
            return result;
        }

        /// <summary>
        /// Runs one command against the chip's state: reads the state file under an exclusive lock (shared with
        /// other processes), applies <paramref name="command"/> and writes the state back unless the command failed.
        /// </summary>
        private T Update<T>(Func<ChipState, T> command)
        {
            lock (_lock)
            {
                using var stream = OpenExclusive(Path.Combine(StandInFolder.SubFolder("tpm"), "tpm.json"));
                var state = stream.Length == 0 ? new ChipState() : JsonSerializer.Deserialize<ChipState>(stream);
                state.Seed ??= RandomNumberGenerator.GetBytes(32);
                var result = command(state);
                stream.SetLength(0);
                stream.Position = 0;
                JsonSerializer.Serialize(stream, state);
                return result;
            }
        }

        private static FileStream OpenExclusive(string path)
        {
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException) when (attempt < 200)
                {
                    Thread.Sleep(25);
                }
            }
        }

        private sealed class ChipState
        {
            public byte[] Seed { get; set; }

            public Dictionary<uint, byte[]> Pcrs { get; set; } = new Dictionary<uint, byte[]>();

            public Dictionary<uint, NvSpace> Nv { get; set; } = new Dictionary<uint, NvSpace>();
        }

        private sealed class NvSpace
        {
            public byte[] AuthHash { get; set; }

            public byte[] Data { get; set; }
        }
    }
}
