using System;

namespace IXVEVO.SecurityDashboard.Sdk.Modules.Routing
{
    /// <summary>Opens web pages in the user's browser.</summary>
    public interface IBrowserNavigate
    {
        /// <summary>Opens a URL with its registered handler.</summary>
        /// <param name="uri">The URL.</param>
        void OpenUrl(Uri uri);
    }
}
