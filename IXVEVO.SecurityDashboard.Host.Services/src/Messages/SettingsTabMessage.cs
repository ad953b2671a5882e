/*
 * Defines an in-process message carrying a single tab Guid, so receivers can tell which settings
 * tab it refers to.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using System;

namespace IXVEVO.SecurityDashboard.Host.Services.Messages
{
    public sealed class SettingsTabMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("0E79DB4B-ACEB-4152-966D-A63A735BAB02");

        public Guid TypeId { get; } = MessageTypeId;

        public SettingsTabMessage(Guid tabId)
        {
            TabId = tabId;
        }

        public Guid TabId { get; }
    }
}
