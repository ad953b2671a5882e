/*
 * Request message carrying a new BIOS password as a plain string in the body.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Wmi
{
    public sealed class SetBiosPasswordRequest : CorrelatedMessageBase<SetBiosPasswordRequestBody>
    {
        public static readonly Guid TypeId = new Guid("5772C98E-B49F-4166-A9D3-12073496B13B");
        public SetBiosPasswordRequest() : base(default, default) { }
        public SetBiosPasswordRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }
    
    public sealed class SetBiosPasswordRequestBody
    {
        /// <summary>
        /// Starts empty rather than null, so an unset body sends an empty password.
        /// </summary>
        public string Password { get; set; } = string.Empty;
    }
}
