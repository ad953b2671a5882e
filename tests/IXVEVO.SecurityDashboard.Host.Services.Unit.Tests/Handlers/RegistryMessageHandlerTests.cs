/*
 * Drives RegistryMessageHandler directly with request objects, each tagged with a fresh Guid,
 * against a real RegistryWrapper, and reads the outcome from each response Body. A set succeeds
 * when its ExceptionBody is null, and a get returns the stored Value. Every value is written under
 * the key that KeyPath.StatePath resolves to, and nothing here deletes the three values
 * afterwards.
 */
using System;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Registry;
using IXVEVO.SecurityDashboard.Host.Messaging.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry;
using IXVEVO.SecurityDashboard.SystemInterfaces.Registry;
using Xunit;

namespace IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.Handlers
{
    public sealed class RegistryMessageHandlerTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each fact gets its own handler.
        /// </summary>
        private readonly RegistryMessageHandler _handler = new RegistryMessageHandler(Silent.Logger, new RegistryWrapper());

        [Fact]
        public void ValuesOfEachKindReadBackAsSet()
        {
            var bytes = new byte[] { 0, 7, 255 };
            Assert.Null(_handler.HandleSetDWordRequest(new SetDWordRequest(Guid.NewGuid()) { Body = { Path = KeyPath.StatePath, ValueName = "HandlersDWord", Value = 0x7FEDCBA9 } }).Body.ExceptionBody);
            // The string carries a non-ASCII check mark, so the round trip also covers Unicode
            // text and not only ASCII.
            Assert.Null(_handler.HandleSetStringRequest(new SetStringRequest(Guid.NewGuid()) { Body = { Path = KeyPath.StatePath, ValueName = "HandlersString", Value = "handlers ✓" } }).Body.ExceptionBody);
            Assert.Null(_handler.HandleSetBytesRequest(new SetBytesRequest(Guid.NewGuid()) { Body = { Path = KeyPath.StatePath, ValueName = "HandlersBytes", Value = bytes } }).Body.ExceptionBody);

            Assert.Equal(0x7FEDCBA9u, _handler.HandleGetDWordRequest(new GetDWordRequest(Guid.NewGuid()) { Body = { Path = KeyPath.StatePath, ValueName = "HandlersDWord" } }).Body.Value);
            Assert.Equal("handlers ✓", _handler.HandleGetStringRequest(new GetStringRequest(Guid.NewGuid()) { Body = { Path = KeyPath.StatePath, ValueName = "HandlersString" } }).Body.Value);
            // Assert.Equal on two byte arrays compares them element by element, so the array that
            // is read back need not be the same instance as bytes.
            Assert.Equal(bytes, _handler.HandleGetBytesRequest(new GetBytesRequest(Guid.NewGuid()) { Body = { Path = KeyPath.StatePath, ValueName = "HandlersBytes" } }).Body.Value);
        }

        [Fact]
        public void UnsupportedKeyPathIsRefused()
        {
            // Casting 12345 to KeyPath gives a value the enum need not define. The handler is
            // expected to answer with an ExceptionBody and ReturnCode uint.MaxValue rather than
            // throw.
            var response = _handler.HandleSetDWordRequest(new SetDWordRequest(Guid.NewGuid()) { Body = { Path = (KeyPath)12345, ValueName = "HandlersDWord", Value = 1 } });
            Assert.NotNull(response.Body.ExceptionBody);
            Assert.Equal(uint.MaxValue, response.Body.ReturnCode);
        }
    }
}
