// Stand-in for the vendor SDK's module identifier (IXVEVO.Honeycomb.Sdk.Win10.Identifiers).
using System;

namespace IXVEVO.Honeycomb.Sdk.Win10.Identifiers
{
    /// <summary>
    /// Identifies a module by its Guid; two identifiers with the same Id are equal.
    /// </summary>
    public sealed class SdkIdentifier : IEquatable<SdkIdentifier>
    {
        /// <summary>
        /// Creates an identifier.
        /// </summary>
        public SdkIdentifier(Guid id, string description)
        {
            Id = id;
            Description = description;
        }

        /// <summary>
        /// The module's identity.
        /// </summary>
        public Guid Id { get; }

        /// <summary>
        /// A human readable description of the module.
        /// </summary>
        public string Description { get; }

        /// <inheritdoc />
        public bool Equals(SdkIdentifier other) => other is not null && other.Id == Id;

        /// <inheritdoc />
        public override bool Equals(object obj) => Equals(obj as SdkIdentifier);

        /// <inheritdoc />
        public override int GetHashCode() => Id.GetHashCode();

        /// <summary>
        /// Equal when both are null or both have the same Id.
        /// </summary>
        public static bool operator ==(SdkIdentifier left, SdkIdentifier right) => left is null ? right is null : left.Equals(right);

        /// <summary>
        /// The negation of ==.
        /// </summary>
        public static bool operator !=(SdkIdentifier left, SdkIdentifier right) => !(left == right);

        /// <inheritdoc />
        public override string ToString() => $"{Description} ({Id:D})";
    }
}
