/*
 * Runs the private WMI handler with a real WmiExecutor on GetStatus requests and checks which
 * command and command type pairs it answers. The first row gets 1024 bytes of status; the other
 * two each change one value and are refused with uint.MaxValue and no data.
 */
using System;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Wmi.HP;
using IXVEVO.SecurityDashboard.Host.Messaging.Wmi.HP;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Wmi.HP;
using IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP;
using Xunit;

namespace IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.Handlers
{
    public sealed class PrivateWmiMessageHandlerTests
    {
        [Theory]
        [InlineData(0x00020009u, 0x0Au, 0u, 1024)]
        [InlineData(0x00020009u, 0x0Du, uint.MaxValue, 0)]
        [InlineData(0x00020008u, 0x0Au, uint.MaxValue, 0)]
        public void StatusIsAnsweredOnlyForListedCommands(uint command, uint commandType, uint returnCode, int length)
        {
            var response = new PrivateWmiMessageHandler(Silent.Logger, new WmiExecutor()).HandleExecute(new PrivateWmiRequest(Guid.NewGuid())
            {
                Body = { Command = (Command)command, CommandType = (CommandType)commandType, WmiMethod = WmiMethod.GetStatus, Data = Array.Empty<byte>() }
            });
            Assert.Equal(returnCode, response.Body.ReturnCode);
            // Missing Data counts as length 0.
            Assert.Equal(length, response.Body.Data?.Length ?? 0);
            // An ExceptionBody is present exactly when the return code is non-zero.
            Assert.Equal(returnCode != 0, response.Body.ExceptionBody != null);
        }
    }
}
