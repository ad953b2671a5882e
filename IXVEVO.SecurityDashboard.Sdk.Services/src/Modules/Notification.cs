namespace IXVEVO.SecurityDashboard.Sdk.Modules
{
    /// <summary>A quick action that a module shows in the notification area.</summary>
    public class Notification
    {
        /// <summary>Creates a notification.</summary>
        /// <param name="id">The id that a later notification of the module replaces it by.</param>
        public Notification(string id)
        {
            Id = id;
        }

        /// <summary>The id, unique within the module.</summary>
        public string Id { get; }
    }
}
