namespace IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP
{
	/// <summary>
	/// Reads the BIOS's feature byte string.
	/// </summary>
	public interface IFeatureByteReader
	{
		/// <summary>
		/// Gets the feature byte string: hex pairs, a dot and a two-character checksum.
		/// </summary>
		string GetFeatureByte();
	}
}
