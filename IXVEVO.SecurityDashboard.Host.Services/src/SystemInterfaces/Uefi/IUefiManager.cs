namespace IXVEVO.SecurityDashboard.SystemInterfaces.Uefi
{
    /// <summary>
    /// The UEFI variable store: variables named by a name and a vendor Guid.
    /// </summary>
    public interface IUefiManager
    {
        /// <summary>
        /// Writes the variable, creating or replacing it.
        /// </summary>
        /// <param name="keyName">The variable name.</param>
        /// <param name="keyValue">The variable data.</param>
        /// <param name="keyGuid">The vendor Guid, e.g. <c>{34C6D749-A442-47F0-99A4-18D468652F1A}</c>.</param>
        void SaveKey(string keyName, byte[] keyValue, string keyGuid);

        /// <summary>
        /// Reads the variable; fails when it does not exist.
        /// </summary>
        /// <param name="keyName">The variable name.</param>
        /// <param name="keyGuid">The vendor Guid.</param>
        /// <returns>The variable data.</returns>
        byte[] LoadKey(string keyName, string keyGuid);

        /// <summary>
        /// Deletes the variable; fails when it does not exist.
        /// </summary>
        /// <param name="keyName">The variable name.</param>
        /// <param name="keyGuid">The vendor Guid.</param>
        void DeleteKey(string keyName, string keyGuid);
    }
}
