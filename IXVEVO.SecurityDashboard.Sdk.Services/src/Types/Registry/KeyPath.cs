namespace IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry
{
    /// <summary>A registry key that the elevated process lets callers read and write.</summary>
    public enum KeyPath
    {
        /// <summary>The test key of the client security manager.</summary>
        HcsmTestingPath,

        /// <summary>The test key of the cloud recovery.</summary>
        HcsrTestingPath,

        /// <summary>The security update service's root key.</summary>
        RootPath,

        /// <summary>The security update service's policies.</summary>
        PoliciesPath,

        /// <summary>The security update service's settings.</summary>
        SettingsPath,

        /// <summary>The security update service's state.</summary>
        StatePath,

        /// <summary>The current user's telemetry events.</summary>
        UserTelemetryPath,

        /// <summary>The upload agent's requests.</summary>
        UploadAppStatusPath,

        /// <summary>The upload agent's progress.</summary>
        UploadProgressPath,

        /// <summary>The current user's system controller key.</summary>
        CurrentUserSoftwareSystemController,

        /// <summary>The upload agent's requests; the same key as <see cref="UploadAppStatusPath"/>.</summary>
        LogUploadRequest1 = UploadAppStatusPath,

        /// <summary>The upload agent's progress; the same key as <see cref="UploadProgressPath"/>.</summary>
        LogUploadStatus1 = UploadProgressPath
    }
}
