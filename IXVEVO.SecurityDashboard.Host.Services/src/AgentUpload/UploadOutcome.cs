namespace IXVEVO.SecurityDashboard.Host.Services.AgentUpload
{
	/// <summary>
	/// The outcome of uploading a set of log bundles.
	/// </summary>
	public enum UploadOutcome
	{
		/// <summary>No bundle was answered.</summary>
		Default,

		/// <summary>Every bundle was uploaded.</summary>
		Success,

		/// <summary>Some bundles were uploaded and some failed.</summary>
		PartialSuccess,

		/// <summary>Every bundle failed.</summary>
		Failure,

		/// <summary>At least one bundle was too large to upload.</summary>
		FileTooBig
	}
}
