/*
 * Defines the reply to a module API call; its body returns the API's answer as a string alongside
 * the base response fields.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.ModuleApi
{
    /// <summary>Answers a <see cref="ModuleApiRequest"/> with the API's response.</summary>
    public sealed class ModuleApiResponse : CorrelatedMessageBase<ResponseBody>
    {
        public static readonly Guid TypeId = new Guid("55DA8B64-CDBC-4BA4-96BF-9E0203DB3BBB");
        public ModuleApiResponse() : base(default, default) { }
        public ModuleApiResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class ResponseBody : BaseResponseBody
    {
        /// <summary>
        /// Defaults to an empty string, so a fresh reply never holds a null answer.
        /// </summary>
        public string Response { get; set; } = string.Empty;
    }
}
