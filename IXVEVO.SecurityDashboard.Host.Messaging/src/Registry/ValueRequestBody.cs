using IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Registry
{
    /// <summary>The key and value name that a registry request reads or writes.</summary>
    public abstract class ValueRequestBody
    {
        public KeyPath Path { get; set; }
        public string ValueName { get; set; }
    }
}
