/*
 * Opens a URI through the Windows shell's "open" verb, so the system's default handler for its
 * scheme, such as a browser, receives it; OpenUrl forwards to NavigateTo.
 */
using System;
using System.Diagnostics;
using IXVEVO.SecurityDashboard.Sdk.Modules.Routing;

namespace IXVEVO.SecurityDashboard.Sdk.Services.Browser
{
    public class BrowserNavigate: IBrowserNavigate
    {
        public static void NavigateTo(Uri uri)
        {
            var hyperLinkInfo = new ProcessStartInfo(uri.ToString())
            {
                UseShellExecute = true,
                Verb = "open"
            };
            Process.Start(hyperLinkInfo);
        }

        public void OpenUrl(Uri uri)
        {
            NavigateTo(uri);
        }
    }
}
