/*
 * Guards BIOS password validation with an attempt counter kept under the current user's registry
 * key. ValidatePasswordAsync first asks GetRemainingValidateAttemptsAsync for the count and
 * refuses when it is zero. Otherwise it passes the password to WMI and records the outcome through
 * AttemptSucceeded or AttemptFailed. Both helpers stamp the last-try time as an invariant-culture
 * UTC string. A success, a missing stamp or a boot later than the stamp restores the counter to
 * three, and the boot time is read from WMI once per instance.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using IXVEVO.SecurityDashboard.Sdk.Services.Blackjack;
using IXVEVO.SecurityDashboard.Sdk.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi;
using JetBrains.Annotations;

namespace IXVEVO.SecurityDashboard.Host.Services.Blackjack
{
    /// <summary>
    /// Defines methods to Blackjack services
    /// </summary>
    [UsedImplicitly]
    public sealed class BiosPasswordService : IBiosPasswordService
    {
        /// <summary>
        /// Registry value names under the current user's system controller key: LastTry holds a
        /// timestamp string and AttemptsRemaining holds a DWORD.
        /// </summary>
        private const string LastTryKeyName = "BiosPassword_LastTry";
        private const string AttemptsRemainingKeyName = "BiosPassword_AttemptsRemaining";
        private const uint DefaultAttemptsRemaining = 3;
        private readonly IPublicWmiService _publicWmiService;
        private readonly IRegistryService _registryService;
        /// <summary>
        /// MinValue means not yet loaded; GetLastBoot replaces it with the first boot time it
        /// obtains and never queries WMI again.
        /// </summary>
        private DateTime _lastBoot = DateTime.MinValue;

        /// <summary>
        /// Instantiates a new instance of the <see cref="BiosPasswordService"/> class.
        /// </summary>
        /// <param name="publicWmiService">The public WMI service</param>
        /// <param name="registryService">The registry service</param>
        public BiosPasswordService(IPublicWmiService publicWmiService, IRegistryService registryService)
        {
            _publicWmiService = publicWmiService;
            _registryService = registryService;
        }

        /// <inheritdoc />
        public async Task<bool> IsPasswordSetAsync()
        {
            return await _publicWmiService.IsPasswordSetAsync().ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<bool> ValidatePasswordAsync(string password)
        {
            // The counter gate runs first, so with zero attempts left the password never reaches
            // WMI and the counter is not touched.
            if (await GetRemainingValidateAttemptsAsync().ConfigureAwait(false) == 0)
            {
                HostServiceExceptionHelper.ThrowHostServiceException<BiosPasswordServiceException>(
                    "Unable to Validate Password - No Attempts Remaining", 100);
            }

            var isValid = await _publicWmiService.ValidatePasswordAsync(password).ConfigureAwait(false);
            if (isValid)
            {
                await AttemptSucceeded().ConfigureAwait(false);
            }
            else
            {
                // Each failure lowers the counter by one: 3 becomes 2, then 1, then 0, after which
                // the next call is refused.
                await AttemptFailed().ConfigureAwait(false);
            }

            return isValid;
        }

        /// <inheritdoc />
        public async Task<uint> GetRemainingValidateAttemptsAsync()
        {
            var lastBoot = await GetLastBoot().ConfigureAwait(false);
            // The counter resets to three when no parseable stamp exists, as on first use, or when
            // the machine booted after the last stamp, so failures only accumulate within one
            // boot.
            if (!DateTime.TryParse(
                  await _registryService.GetStringAsync(KeyPath.CurrentUserSoftwareSystemController, LastTryKeyName).ConfigureAwait(false),
                  CultureInfo.InvariantCulture, DateTimeStyles.None,
                  out var lastTry) || lastBoot.ToUniversalTime() > lastTry)
            {
                await AttemptSucceeded().ConfigureAwait(false);
            }

            // This read comes after any reset, so the caller sees the restored value.
            return await _registryService.GetDWordAsync(KeyPath.CurrentUserSoftwareSystemController,
              AttemptsRemainingKeyName).ConfigureAwait(false);
        }

        private async Task<DateTime> GetLastBoot()
        {
            if (_lastBoot != DateTime.MinValue)
            {
                return _lastBoot;
            }

            try
            {
                _lastBoot = await _publicWmiService.GetLastBoot().ConfigureAwait(false);
            }
            catch (WmiServiceException)
            {
                // If WMI cannot report the boot time, the current time is cached instead, so
                // stamps written before this moment count as pre-boot and cause one reset.
                _lastBoot = DateTime.UtcNow;
            }

            return _lastBoot;
        }

        private async Task AttemptFailed()
        {
            var lastVerifyTime = DateTime.UtcNow.ToString(CultureInfo.InvariantCulture);
            await _registryService
              .SetStringAsync(KeyPath.CurrentUserSoftwareSystemController, LastTryKeyName, lastVerifyTime).ConfigureAwait(false);
            var remainder =
              await _registryService.GetDWordAsync(KeyPath.CurrentUserSoftwareSystemController,
                AttemptsRemainingKeyName).ConfigureAwait(false);
            // This check keeps the unsigned counter at zero instead of letting it wrap to its
            // maximum.
            if (remainder > 0)
            {
                remainder--;
                await _registryService
                  .SetDWordAsync(KeyPath.CurrentUserSoftwareSystemController, AttemptsRemainingKeyName,
                    remainder).ConfigureAwait(false);
            }
        }

        private async Task AttemptSucceeded()
        {
            // Both the stamp and the counter are rewritten, so after a success a further reset
            // only follows another reboot.
            var lastVerifyTime = DateTime.UtcNow.ToString(CultureInfo.InvariantCulture);
            await _registryService
              .SetStringAsync(KeyPath.CurrentUserSoftwareSystemController, LastTryKeyName, lastVerifyTime).ConfigureAwait(false);

            await _registryService.SetDWordAsync(KeyPath.CurrentUserSoftwareSystemController,
              AttemptsRemainingKeyName, DefaultAttemptsRemaining).ConfigureAwait(false);
        }
    }
}
