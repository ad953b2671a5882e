/*
 * Tests TpmMessageHandler over a TpmChip. Key pairs are generated under HandleIndex.Sk with a
 * fixed auth value and then passed back in sign requests, and NV data is saved, read and deleted
 * at one index. The KeyPair, Sign and Read helpers build the requests and return only the response
 * body. Signatures are verified outside the handler with the platform RSA, using the modulus and
 * exponent the handler returned.
 */
using System;
using System.Security.Cryptography;
using Devices;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Tpm;
using IXVEVO.SecurityDashboard.Host.Messaging.Tpm;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Tpm;
using Xunit;

namespace IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.Handlers
{
    public sealed class TpmMessageHandlerTests
    {
        private static readonly byte[] Auth = { 1, 2, 3 };
        private static readonly byte[] Data = { 4, 5, 6 };
        private readonly TpmMessageHandler _handler = new TpmMessageHandler(Silent.Logger, new TpmChip());

        private GenerateKeyPairResponseBody KeyPair() =>
            _handler.HandleGenerateKeyPair(new GenerateKeyPairRequest(Guid.NewGuid()) { Body = { Index = HandleIndex.Sk, KeyAuth = Auth } }).Body;

        /// <summary>
        /// Sign sends back both key blobs returned by KeyPair, together with the fixed Data and an
        /// auth value that may differ from the one the keys were made with.
        /// </summary>
        private SignWithKeyResponseBody Sign(GenerateKeyPairResponseBody keys, byte[] auth) =>
            _handler.HandleSignWithKey(new SignWithKeyRequest(Guid.NewGuid())
            {
                Body = { Index = HandleIndex.Sk, KeyAuth = auth, PublicKey = keys.PublicKey, PrivateKey = keys.PrivateKey, DataBlob = Data }
            }).Body;

        private ReadFromNvResponseBody Read(NvIndex index) =>
            _handler.HandleReadFromNv(new ReadFromNvRequest(Guid.NewGuid()) { Body = { Index = index } }).Body;

        [Fact]
        public void SignatureVerifiesWithTheGeneratedPublicKey()
        {
            var keys = KeyPair();
            var signed = Sign(keys, Auth);
            using var rsa = RSA.Create(new RSAParameters { Modulus = keys.PublicModulus, Exponent = keys.PublicExponent });
            Assert.Null(signed.ExceptionBody);
            // Verification uses SHA-256 with PKCS#1 v1.5 padding over the raw Data bytes, so the
            // handler's signature must follow that scheme.
            Assert.True(rsa.VerifyData(Data, signed.SignedDataBlob, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        }

        [Fact]
        public void WrongAuthGivesTheAuthFailCode()
        {
            var signed = Sign(KeyPair(), new byte[] { 9 });
            Assert.NotNull(signed.ExceptionBody);
            // ServiceErrorParserTests maps this same code, 0x98E, to the incorrect-PIN message.
            Assert.Equal(0x98Eu, signed.ReturnCode);
            Assert.Null(signed.SignedDataBlob);
        }

        [Fact]
        public void NvDataReadsBackUntilDeleted()
        {
            var index = (NvIndex)0x0150D006;
            // The save is given Auth, while Read and the delete send only the index.
            Assert.Null(_handler.HandleSaveToNv(new SaveToNvRequest(Guid.NewGuid()) { Body = { Index = index, KeyAuth = Auth, Data = Data } }).Body.ExceptionBody);
            Assert.Equal(Data, Read(index).Data);
            Assert.Null(_handler.HandleDeleteFromNv(new DeleteFromNvRequest(Guid.NewGuid()) { Body = { Index = index } }).Body.ExceptionBody);

            var missing = Read(index);
            Assert.NotNull(missing.ExceptionBody);
            Assert.Equal(0x18Bu, missing.ReturnCode);
        }
    }
}
