/*
 * Tests UefiMessageHandler over a UefiVariableStore by saving, loading and deleting one variable
 * identified by a name and a vendor GUID string. Load always asks for the name and GUID that
 * VariableLoadsBackUntilDeleted saves. The theory changes either the name or the first group of
 * the GUID, and expects the save to be refused.
 */
using System;
using Devices;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Uefi;
using IXVEVO.SecurityDashboard.Host.Messaging.Uefi;
using Xunit;

namespace IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.Handlers
{
    public sealed class UefiMessageHandlerTests
    {
        private const string VendorGuid = "{34C6D749-A442-47F0-99A4-18D468652F1A}";
        private readonly UefiMessageHandler _handler = new UefiMessageHandler(Silent.Logger, new UefiVariableStore());

        /// <summary>
        /// Unlike Load, Save returns the whole response rather than its Body.
        /// </summary>
        private SaveKeyResponse Save(string name, string guid, byte[] value) =>
            _handler.HandleSaveKey(new SaveKeyRequest(Guid.NewGuid()) { Body = { KeyName = name, KeyGuid = guid, KeyValue = value } });

        private LoadKeyResponseBody Load() =>
            _handler.HandleLoadKey(new LoadKeyRequest(Guid.NewGuid()) { Body = { KeyName = "F95A9D4D", KeyGuid = VendorGuid } }).Body;

        [Fact]
        public void VariableLoadsBackUntilDeleted()
        {
            var value = new byte[] { 1, 2, 3, 4, 5 };
            Assert.Null(Save("F95A9D4D", VendorGuid, value).Body.ExceptionBody);
            Assert.Equal(value, Load().KeyValue);
            Assert.Null(_handler.HandleDeleteKey(new DeleteKeyRequest(Guid.NewGuid()) { Body = { KeyName = "F95A9D4D", KeyGuid = VendorGuid } }).Body.ExceptionBody);

            // After the delete, a load must report an ExceptionBody and a null KeyValue rather
            // than an empty array.
            var missing = Load();
            Assert.NotNull(missing.ExceptionBody);
            Assert.Null(missing.KeyValue);
        }

        [Theory]
        [InlineData("DEADBEEF", VendorGuid)]
        [InlineData("F95A9D4D", "{00000000-A442-47F0-99A4-18D468652F1A}")]
        public void UnsupportedNameOrGuidIsRefused(string name, string guid)
        {
            var response = Save(name, guid, new byte[] { 1 });
            Assert.NotNull(response.Body.ExceptionBody);
            Assert.Equal(uint.MaxValue, response.Body.ReturnCode);
        }
    }
}
