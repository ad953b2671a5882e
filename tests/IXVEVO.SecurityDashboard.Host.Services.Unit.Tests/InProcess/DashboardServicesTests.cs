/*
 * Builds the real container with HostContainer.Build, resolves services from it, and checks their
 * effects through registry values and through the messages Record returns for the given message
 * type ids. Plain and Elevated are SDK identifiers brought in by the static import of FixtureHost.
 * Several facts build a second container to show that what one container wrote is read by the
 * next. Policy values changed for a fact are set back to 1 in finally.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Host.Services.Alerts;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Host.Services.Registry;
using IXVEVO.SecurityDashboard.Host.Services.Telemetry;
using IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.Support;
using IXVEVO.SecurityDashboard.Sdk.Services;
using IXVEVO.SecurityDashboard.Sdk.Services.Alerts;
using IXVEVO.SecurityDashboard.Sdk.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Types;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry;
using IXVEVO.SecurityDashboard.SystemInterfaces.Registry;
using Microsoft.Win32;
using Xunit;
using static IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.InProcess.FixtureHost;

namespace IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.InProcess;

// The dashboard's own services: alerts, navigation, context menu, telemetry, welcome prompt, suite name and features.
public sealed class DashboardServicesTests
{
    /// <summary>
    /// Each call makes a single AlertBasic whose other arguments never change, so only the time
    /// tells two alerts apart.
    /// </summary>
    private static IAlert[] Alert(DateTime time) => new IAlert[] { new AlertBasic(time, new AlertSource(null, "test"), "type", null, null, null) };

    [Fact]
    public void UpdatedAlertsAreUnreadUntilMarkedReadAndTheMarkOutlivesTheContainer()
    {
        var module = new SdkIdentifier(Guid.NewGuid(), "alerts");
        var created = DateTime.UtcNow;
        using (var container = HostContainer.Build())
        {
            // The fact starts from an AlertsLastViewed value that is not a time, and the new alert
            // must still count as unread.
            container.Resolve<IRegistryServiceLocal>().SetValue(KeyPathValidation.ToString(UserKeyPath.Neo), "AlertsLastViewed", "not a time", RegistryValueKind.String);
            var resolver = container.Resolve<IAlertResolver>();
            container.Resolve<IAlertService>().UpdateAlerts(module, Alert(created));
            Assert.Equal(1, resolver.GetTotalUnreadAlerts());
            resolver.SetLastViewedTime();
            Assert.Equal(0, resolver.GetTotalUnreadAlerts());
        }

        using (var container = HostContainer.Build())
        {
            var resolver = container.Resolve<IAlertResolver>();
            // The second container gets the old alert plus one a minute ahead, and only the new
            // one counts as unread, so the mark set in the first container outlives its disposal.
            container.Resolve<IAlertService>().UpdateAlerts(module, Alert(created).Concat(Alert(DateTime.UtcNow.AddMinutes(1))));
            Assert.Equal(1, resolver.GetTotalUnreadAlerts());
        }
    }

    [Fact]
    public void UpdatingAndClearingAlertsPublishTheUpdateOnlyForAModuleWithAlerts()
    {
        using var container = HostContainer.Build();
        var messages = Record(container, AlertsUpdatedMessage.MessageTypeId);
        var alerts = container.Resolve<IAlertService>();
        var module = new SdkIdentifier(Guid.NewGuid(), "alerts");
        // The clear before any update must publish nothing, so the two recorded messages come from
        // the update and the later clear.
        alerts.ClearAlerts(module);
        alerts.UpdateAlerts(module, Alert(DateTime.UtcNow));
        Assert.Single(container.Resolve<IAlertResolver>().GetAllAlerts()[module]);
        alerts.ClearAlerts(module);
        Assert.Equal(new[] { module, module }, messages.Select(m => ((AlertsUpdatedMessage)m).SdkIdentifier));
        Assert.Empty(container.Resolve<IAlertResolver>().GetAllAlerts());
    }

    [Fact]
    public void TheFirstViewModelRegisteredForAnAlertTypeIsKept()
    {
        using var container = HostContainer.Build();
        var viewModels = container.Resolve<IAlertViewModelManager>();
        viewModels.RegisterAlertViewModel<AlertBasic, string>();
        viewModels.RegisterAlertViewModel<AlertBasic, object>();
        Assert.Equal(typeof(string), viewModels.AlertViewModels[typeof(AlertBasic)]);
    }

    [Theory]
    [InlineData(1, 1, "ShowMainWindow Home ShowMainWindow Alerts ShowMainWindow SettingsTab")]
    [InlineData(1, 0, "ShowMainWindow Home ShowMainWindow SettingsTab")]
    [InlineData(0, 1, "")]
    public void PagesFollowTheShowWindowMessageUnlessThePolicyHidesThem(int showConsoleWindow, int showAlerts, string expected)
    {
        using var container = HostContainer.Build();
        var registry = container.Resolve<IRegistryServiceLocal>();
        var policies = KeyPathValidation.ToString(KeyPath.PoliciesPath);
        registry.SetValue(policies, "ShowConsoleWindow", showConsoleWindow, RegistryValueKind.DWord);
        registry.SetValue(policies, "ShowAlerts", showAlerts, RegistryValueKind.DWord);
        try
        {
            var messages = Record(container, ShowMainWindowMessage.MessageTypeId, HomeMessage.MessageTypeId, AlertsMessage.MessageTypeId, SettingsTabMessage.MessageTypeId);
            var navigation = container.Resolve<INavigationService>();
            navigation.ShowConsoleWindowPage(ConsoleWindowPage.Home);
            navigation.ShowConsoleWindowPage(ConsoleWindowPage.Alerts);
            navigation.ShowSettingsTab(Plain);
            // Type names have Message removed, so each page request is expected to show the main
            // window before its own page message.
            Assert.Equal(expected, string.Join(" ", messages.Select(m => m.GetType().Name.Replace("Message", ""))));
            Assert.All(messages.OfType<SettingsTabMessage>(), m => Assert.Equal(Plain.Id, m.TabId));
        }
        finally
        {
            // Both policies go back to 1 whatever the case set, since the other facts read the
            // same policy key.
            registry.SetValue(policies, "ShowConsoleWindow", 1, RegistryValueKind.DWord);
            registry.SetValue(policies, "ShowAlerts", 1, RegistryValueKind.DWord);
        }
    }

    [Fact]
    public void BothFormsOfEachContextMenuCallPublishTheirMessage()
    {
        using var container = HostContainer.Build();
        var messages = Record(container, UpdateModuleContextMenuItemMessage.MessageTypeId, RemoveModuleContextMenuItemMessage.MessageTypeId);
        var menu = container.Resolve<IModuleContextMenu>();
        EventHandler click = (_, _) => { };
        var item = ContextMenuItem.Create("item", Plain).WithLabel("Item").WithClickEvent(click).WithRequiresUAC().WithRelativeOrder(7);
#pragma warning disable CS0618
        menu.UpdateModuleContextMenuItem("old", "Old", Elevated, click, true);
        menu.RemoveModuleContextMenuItem("old", Elevated);
#pragma warning restore CS0618
        menu.UpdateModuleContextMenuItem(item);
        menu.RemoveModuleContextMenuItem(item);
        // The positional overload must send RelativeOrder uint.MaxValue, while the builder item
        // sends the 7 given to WithRelativeOrder. Both pass the same click handler.
        Assert.Equal(
            new[] { ("old", "Old", Elevated, click, true, uint.MaxValue), ("item", "Item", Plain, click, true, 7u) },
            messages.OfType<UpdateModuleContextMenuItemMessage>().Select(m => (m.ItemId, m.NewLabel, m.SdkIdentifier, m.OnNewItemClicked, m.RequiresUAC, m.RelativeOrder)));
        Assert.Equal(new[] { ("old", Elevated), ("item", Plain) }, messages.OfType<RemoveModuleContextMenuItemMessage>().Select(m => (m.ItemId, m.SdkIdentifier)));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AConsoleOpenedMessageLeavesItsJsonUnderTheUsersTelemetryKey(bool fromTray)
    {
        using var container = HostContainer.Build();
        var key = KeyPathValidation.ToString(KeyPath.UserTelemetryPath);
        // Lists the value names under the telemetry key, or none when the key is absent, so the
        // new entry is the single name not present before the publish.
        string[] ValueNames() => RegistryHelper.GetBaseKeyFromKeyName(key, out var subKey).OpenSubKey(subKey)?.GetValueNames() ?? Array.Empty<string>();
        var before = ValueNames();
        BaseTelemetryMessage message = fromTray ? new ConsoleOpenedFromTrayMessage() : new ConsoleOpenedFromStartMenuMessage();
        container.Resolve<IMessageQueue>().Publish(message);
        // The JSON stored as the new value is parsed and compared field by field with the
        // published message.
        var json = JsonDocument.Parse((string)container.Resolve<IRegistryServiceLocal>().GetValue(key, Assert.Single(ValueNames().Except(before)), null)).RootElement;
        Assert.Equal(message.Message, json.GetProperty("message").GetString());
        Assert.Equal(message.Timestamp, json.GetProperty("occurred_at").GetInt64());
        // Only the type field depends on whether the console was opened from the tray; source and
        // severity stay the same.
        Assert.Equal((0x700, fromTray ? 0x701 : 0x702, 6), (json.GetProperty("source").GetInt32(), json.GetProperty("type").GetInt32(), json.GetProperty("severity").GetInt32()));
        // The version must equal the AssemblyFileVersion of the assembly that holds
        // TelemetryService.
        Assert.Equal(typeof(TelemetryService).Assembly.GetCustomAttribute<AssemblyFileVersionAttribute>().Version, json.GetProperty("version").GetString());
    }

    [Fact]
    public void TheWelcomePromptIsRememberedInTheUsersKey()
    {
        using var container = HostContainer.Build();
        // Writing 0 first makes the prompt start as not shown, whatever earlier runs left in the
        // key.
        container.Resolve<IRegistryServiceLocal>().SetValue(KeyPathValidation.ToString(UserKeyPath.SupportAssistantKey), "WelcomeEulaPromptShown", "0", RegistryValueKind.String);
        var eula = container.Resolve<IWelcomeEula>();
        Assert.False(eula.HasUserBeenPrompted());
        eula.SetPromptShown();
        // A fresh container must see the prompt as shown, so the flag is kept outside the
        // container.
        using var next = HostContainer.Build();
        Assert.True(next.Resolve<IWelcomeEula>().HasUserBeenPrompted());
    }

    [Fact]
    public void TheSuiteNameIsNullUntilANonEmptyNameIsSetAndThenKeepsIt()
    {
        using var container = HostContainer.Build();
        var provider = container.Resolve<ISuiteDisplayNameProvider>();
        Assert.Null(provider.SuiteDisplayName);
        provider.SuiteDisplayName = "Suite";
        Assert.Equal("Suite", provider.SuiteDisplayName);
        provider.SuiteDisplayName = "Other";
        Assert.Equal("Suite", provider.SuiteDisplayName);
    }

    [Fact]
    public void SuiteFeaturesAreSwitchedOnAndOffByFlag()
    {
        using var container = HostContainer.Build();
        var features = container.Resolve<ISuiteFeatureProvider>();
        // Casting 1 and 2 gives two separate bits, so their combination can be switched off one
        // bit at a time.
        var (first, second) = ((SuiteFeatureFlags)1, (SuiteFeatureFlags)2);
        features.Enable(first | second);
        features.Disable(first);
        // Contains of both bits is false once first is disabled, so Contains requires every bit of
        // its argument.
        Assert.Equal((second, true, false), (features.Features, features.Contains(second), features.Contains(first | second)));
    }
}
