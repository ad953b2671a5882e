// Stand-in for the desktop's settings (System.Windows.SystemParameters, part of WPF): only the high-contrast switch,
// taken from the environment variable WINDOWS_STANDIN_HIGH_CONTRAST.
namespace System.Windows
{
    /// <summary>
    /// The desktop's settings.
    /// </summary>
    public static class SystemParameters
    {
        /// <summary>
        /// Whether the desktop shows high contrast: true when WINDOWS_STANDIN_HIGH_CONTRAST is <c>1</c>.
        /// </summary>
        public static bool HighContrast => Environment.GetEnvironmentVariable("WINDOWS_STANDIN_HIGH_CONTRAST") == "1";
    }
}
