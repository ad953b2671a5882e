using IXVEVO.SecurityDashboard.Sdk.Services.Types.Wmi.HP;
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi.HP;

namespace IXVEVO.SecurityDashboard.Host.Services.Blackjack.WmiCommands
{
    /// <summary>
    ///     When received from the agent, this data structure tells the service that it should
    ///     report back whether it is provisioned, unprovisioned, or error.
    /// </summary>
    public sealed class GetBlackjackStatus : BaseWmiData
    {
        public GetBlackjackStatus() : base(Command.ManageabilityFeatureTwo, CommandType.BlackJack, 0,
            WmiMethod.GetStatus)
        {
        }
    }
}
