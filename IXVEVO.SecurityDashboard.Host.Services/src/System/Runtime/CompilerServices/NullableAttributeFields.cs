namespace System.Runtime.CompilerServices
{
	internal sealed partial class NullableAttribute
	{
		/// <summary>
		/// The nullability flags, one per type in the annotated type's signature.
		/// </summary>
		public readonly byte[] NullableFlags;
	}

	internal sealed partial class NullableContextAttribute
	{
		/// <summary>
		/// The nullability flag that applies to the annotated member or type.
		/// </summary>
		public readonly byte Flag;
	}
}
