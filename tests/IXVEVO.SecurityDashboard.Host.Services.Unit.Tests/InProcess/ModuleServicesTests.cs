/*
 * Tests the module services of a container built by WithModules. Each test subscribes to the
 * message types it cares about, drives one service with the two fixture modules, and checks both
 * the published messages and the state the service keeps. Several tests then set Elevated to
 * Inactive and check what that change does to health updates, app health and notifications.
 */
using System;
using System.Linq;
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using IXVEVO.SecurityDashboard.Sdk.Services;
using IXVEVO.SecurityDashboard.Sdk.Services.AppHealth;
using Xunit;
using static IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.InProcess.FixtureHost;

namespace IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.InProcess;

// The services that track the loaded modules: state, health, logging status, app health, notifications, display order.
public sealed class ModuleServicesTests
{
    [Fact]
    public void AStateChangeIsPublishedOnceAndAModuleWithoutStateIsIgnored()
    {
        using var container = WithModules();
        var messages = Record(container, ModuleStateChangeMessage.MessageTypeId);
        var state = container.Resolve<IModuleUpdateState>();
        state.UpdateState(Plain, ModuleState.Inactive);
        state.UpdateState(Elevated, ModuleState.Inactive);
        state.UpdateState(Elevated, ModuleState.Inactive);
        // Only one message arrives from three calls: Plain's update publishes nothing, and the
        // second Inactive for Elevated repeats the current state. The message's previous state
        // shows that Elevated started Active.
        var message = Assert.IsType<ModuleStateChangeMessage>(Assert.Single(messages));
        Assert.Equal((Elevated, ModuleState.Active, ModuleState.Inactive), (message.SdkIdentifier, message.PrevState, message.CurrentState));
    }

    [Fact]
    public void HealthStatusAndMessageChangesArePublishedForActiveStatusModulesOnly()
    {
        using var container = WithModules();
        var messages = Record(container, ModuleHealthMessage.MessageTypeId);
        var health = container.Resolve<IModuleUpdateHealth>();
        health.UpdateHealth(Elevated, ApplicationHealth.Warning);
        health.UpdateHealth(Elevated, ApplicationHealth.Warning);
        health.UpdateModuleStatusText(Elevated, "status");
        health.UpdateModuleMessage(Elevated, "message", "help", false);
        health.UpdateHealth(Plain, ApplicationHealth.Critical);
        // Three of the five updates publish. The repeated Warning matches the current health, and
        // the Critical update for Plain is dropped.
        Assert.Equal(3, messages.Count);
        container.Resolve<IModuleUpdateState>().UpdateState(Elevated, ModuleState.Inactive);
        health.UpdateHealth(Elevated, ApplicationHealth.Critical);
        health.UpdateModuleStatusText(Elevated, "other");
        health.UpdateModuleMessage(Elevated, "other");
        // After Elevated goes Inactive the count rises by only one, and the module still holds the
        // Warning, status, message and help set while it was active, so the later updates are not
        // stored.
        Assert.Equal(4, messages.Count);
        Assert.All(messages, m => Assert.Equal(Elevated, ((ModuleHealthMessage)m).SdkIdentifier));
        var module = (IStatusModule)container.Resolve<IModuleLoader>().GetLoadedModules().Single(m => m.SdkIdentifier == Elevated);
        Assert.Equal((ApplicationHealth.Warning, "status", "message", "help", false), (module.ModuleHealth, module.Status, module.Message, module.HelpInfo, module.ShowColorBar));
    }

    [Fact]
    public void LoggingStatusIsPublishedForLoggingModulesOnly()
    {
        using var container = WithModules();
        var messages = Record(container, ModuleLoggingUnlockedStatusMessage.MessageTypeId, ModuleLoggingEnabledStatusMessage.MessageTypeId);
        var logging = container.Resolve<IModuleLoggingStatus>();
        logging.UpdateUnlockedStatus(Plain, true);
        logging.UpdateEnabledStatus(Plain, true);
        logging.UpdateUnlockedStatus(Elevated, true);
        logging.UpdateEnabledStatus(Elevated, false);
        // Both message types share one list, so the collection checks Elevated's two messages in
        // call order, with nothing from Plain between or before them.
        Assert.Collection(
            messages,
            m => Assert.Equal((Elevated, true), (((ModuleLoggingUnlockedStatusMessage)m).SdkIdentifier, ((ModuleLoggingUnlockedStatusMessage)m).IsUnlocked)),
            m => Assert.Equal((Elevated, false), (((ModuleLoggingEnabledStatusMessage)m).SdkIdentifier, ((ModuleLoggingEnabledStatusMessage)m).IsEnabled)));
    }

    [Fact]
    public void AppHealthIsTheWorstHealthOfTheActiveModulesAndPublishedWhenItChanges()
    {
        using var container = WithModules();
        var messages = Record(container, AppHealthMessage.MessageTypeId);
        var appHealth = container.Resolve<IAppHealthController>();
        var health = container.Resolve<IModuleUpdateHealth>();
        health.UpdateModuleStatusText(Elevated, "unchanged health");
        // A status text change leaves health unchanged, so no app health message is published.
        Assert.Empty(messages);
        health.UpdateHealth(Elevated, ApplicationHealth.Critical);
        Assert.Equal((ApplicationHealth.Critical, 1), (appHealth.GetCurrentAppHealth(), messages.Count));
        container.Resolve<IModuleUpdateState>().UpdateState(Elevated, ModuleState.Inactive);
        // Once Elevated is Inactive it no longer counts toward the worst health, so the app falls
        // back from Critical to Healthy and a second message is published.
        Assert.Equal((ApplicationHealth.Healthy, 2), (appHealth.GetCurrentAppHealth(), messages.Count));
    }

    [Fact]
    public void NotificationsAreReplacedByIdRemovedAndDroppedWhenTheirModuleGoesInactive()
    {
        using var container = WithModules();
        var messages = Record(container, AddOrUpdateQuickActionNotificationAreaMessage.MessageTypeId, RemoveQuickActionNotificationAreaMessage.MessageTypeId);
        var area = container.Resolve<INotificationAreaProvider>();
        var replacement = new Notification("b");
        area.AddOrUpdate(Elevated, new Notification("a"));
        area.AddOrUpdate(Elevated, new Notification("b"));
        area.AddOrUpdate(Elevated, replacement);
        area.AddOrUpdate(Plain, new Notification("p"));
        area.Remove(Plain, "p");
        // The five messages are the three Elevated adds, the one for Plain and its removal. The
        // second "b" replaces the first in place at index 1 instead of being appended, and Plain
        // keeps an entry that is now empty.
        Assert.Equal(5, messages.Count);
        Assert.Equal(new[] { "a", "b" }, area.GetNotifications()[Elevated].Select(n => n.Id));
        Assert.Same(replacement, area.GetNotifications()[Elevated][1]);
        Assert.Empty(area.GetNotifications()[Plain]);
        messages.Clear();
        // Going Inactive removes Elevated's whole entry and publishes one remove message per
        // notification, in the order they were held.
        container.Resolve<IModuleUpdateState>().UpdateState(Elevated, ModuleState.Inactive);
        Assert.False(area.GetNotifications().ContainsKey(Elevated));
        Assert.Equal(new[] { "a", "b" }, messages.Cast<RemoveQuickActionNotificationAreaMessage>().Select(m => m.NotificationId));
    }

    [Fact]
    public void ModulesWithAPreferredRankComeFirstAndAnUnknownModuleHasNoRank()
    {
        using var container = WithModules();
        var order = container.Resolve<IModuleDisplayOrder>();
        // Before RefreshModuleOrderList even a loaded module has uint.MaxValue, the same rank an
        // identifier that was never loaded gets. After the refresh, Elevated ranks 0 and Plain
        // ranks 1.
        Assert.Equal(uint.MaxValue, order.GetDisplayOrderRank(Elevated));
        order.RefreshModuleOrderList();
        Assert.Equal(0u, order.GetDisplayOrderRank(Elevated));
        Assert.Equal(1u, order.GetDisplayOrderRank(Plain));
        Assert.Equal(uint.MaxValue, order.GetDisplayOrderRank(new SdkIdentifier(Guid.NewGuid(), "unknown")));
    }
}
