/*
 * Drives the per-boot attempt limit through a fresh host container for each recorded boot time.
 * Culture, BIOS password and boot time are restored in finally, even when an assertion fails.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Autofac;
using IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.Support;
using IXVEVO.SecurityDashboard.Sdk.Services.Blackjack;
using Xunit;

namespace IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.EndToEnd;

/// <summary>The BIOS password service's attempts per boot, through the elevated program.</summary>
public sealed class BiosPasswordTests
{
    [Fact]
    public async Task AttemptsCountDownToARefusalAndStartOverAfterANewBootUnderADayFirstCulture()
    {
        var culture = CultureInfo.CurrentCulture;
        // en-GB writes dates day first.
        CultureInfo.CurrentCulture = new CultureInfo("en-GB");
        StandIn.SetBiosPassword("bios-right");
        try
        {
            await BootNow();
            await using (var container = HostContainer.Build())
            {
                var service = container.Resolve<IBiosPasswordService>();
                Assert.True(await service.IsPasswordSetAsync());
                // The remaining count reads 3, 2, 1 before each wrong password, then 0.
                for (var left = 3u; left > 0; left--)
                {
                    Assert.Equal(left, await service.GetRemainingValidateAttemptsAsync());
                    Assert.False(await service.ValidatePasswordAsync("bios-wrong"));
                }

                Assert.Equal(0u, await service.GetRemainingValidateAttemptsAsync());
                // With no attempts left, even the right password throws instead of returning a
                // result.
                await Assert.ThrowsAsync<BiosPasswordServiceException>(() => service.ValidatePasswordAsync("bios-right"));
            }

            // A later boot resets the count to 3.
            await BootNow();
            await using (var container = HostContainer.Build())
            {
                var service = container.Resolve<IBiosPasswordService>();
                Assert.Equal(3u, await service.GetRemainingValidateAttemptsAsync());
                Assert.True(await service.ValidatePasswordAsync("bios-right"));
            }
        }
        finally
        {
            StandIn.SetBiosPassword("");
            HostFixture.SetLastBoot(null);
            CultureInfo.CurrentCulture = culture;
        }
    }

    private static async Task BootNow()
    {
        var now = DateTime.UtcNow;
        // Rounds up to the next whole second: at 12:00:00.300 the boot becomes 12:00:01.000, and
        // the delay below is 710 ms.
        var boot = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond + TimeSpan.TicksPerSecond);
        // Waiting 10 ms past that second puts the recorded boot in the past, and each call records
        // a later boot than the one before.
        await Task.Delay(boot - now + TimeSpan.FromMilliseconds(10));
        HostFixture.SetLastBoot(boot);
    }
}
