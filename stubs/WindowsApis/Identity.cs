// Stand-in for Windows accounts (System.Security.Principal): the current user is the Unix user, whose security
// identifier is built from the Unix user id (S-1-5-21-1000-1000-1000-<uid>); well-known SIDs have their Windows values.
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace System.Security.Principal
{
    /// <summary>
    /// The well-known security identifiers the code names.
    /// </summary>
    public enum WellKnownSidType
    {
        /// <summary>The creator owner, S-1-3-0.</summary>
        CreatorOwnerSid = 3,
    }

    /// <summary>
    /// An identity (user, group or account), compared by value.
    /// </summary>
    public abstract class IdentityReference
    {
        internal IdentityReference()
        {
        }

        /// <summary>
        /// Whether two identities are the same.
        /// </summary>
        public static bool operator ==(IdentityReference left, IdentityReference right) =>
            left is null ? right is null : left.Equals(right);

        /// <summary>
        /// Whether two identities differ.
        /// </summary>
        public static bool operator !=(IdentityReference left, IdentityReference right) => !(left == right);

        /// <summary>
        /// The identity as <paramref name="targetType"/>.
        /// </summary>
        public abstract IdentityReference Translate(Type targetType);

        /// <inheritdoc />
        public abstract override bool Equals(object o);

        /// <inheritdoc />
        public abstract override int GetHashCode();
    }

    /// <summary>
    /// A security identifier (SID) such as <c>S-1-5-32-544</c>.
    /// </summary>
    public sealed class SecurityIdentifier : IdentityReference
    {
        /// <summary>
        /// Parses a SID's string form, <c>S-1-</c> followed by the authority and the sub authorities.
        /// </summary>
        /// <exception cref="ArgumentException">The string is not a SID.</exception>
        public SecurityIdentifier(string sddlForm)
        {
            ArgumentNullException.ThrowIfNull(sddlForm);
            var parts = sddlForm.Split('-');
            if (parts.Length < 3 || !parts[0].Equals("S", StringComparison.OrdinalIgnoreCase) || parts[1] != "1"
                || !ulong.TryParse(parts[2], out var authority) || parts.Skip(3).Any(part => !uint.TryParse(part, out _)))
            {
                throw new ArgumentException("Value was invalid.", nameof(sddlForm));
            }

            Value = string.Join("-", new[] { "S", "1", authority.ToString() }.Concat(parts.Skip(3).Select(part => uint.Parse(part).ToString())));
        }

        /// <summary>
        /// The SID of a well-known account or group; <paramref name="domainSid"/> is not needed for the ones here.
        /// </summary>
        public SecurityIdentifier(WellKnownSidType sidType, SecurityIdentifier domainSid)
            : this(sidType switch
            {
                WellKnownSidType.CreatorOwnerSid => "S-1-3-0",
                _ => throw new ArgumentException($"The well-known SID type {sidType} is not known.", nameof(sidType)),
            })
        {
        }

        /// <summary>
        /// The SID in its string form.
        /// </summary>
        public string Value { get; }

        /// <inheritdoc />
        public override IdentityReference Translate(Type targetType) =>
            targetType == typeof(SecurityIdentifier)
                ? this
                : throw new ArgumentException("Only SecurityIdentifier is a valid target type here.", nameof(targetType));

        /// <inheritdoc />
        public override bool Equals(object o) => o is SecurityIdentifier other && other.Value == Value;

        /// <inheritdoc />
        public override int GetHashCode() => Value.GetHashCode(StringComparison.Ordinal);
    }

    /// <summary>
    /// The account the process runs as.
    /// </summary>
    public sealed class WindowsIdentity : IDisposable
    {
        private WindowsIdentity(SecurityIdentifier user)
        {
            User = user;
            Owner = user;
        }

        /// <summary>
        /// The user's SID.
        /// </summary>
        public SecurityIdentifier User { get; }

        /// <summary>
        /// The SID that owns the objects the process creates: the user.
        /// </summary>
        public SecurityIdentifier Owner { get; }

        /// <summary>
        /// The identity of the Unix user the process runs as.
        /// </summary>
        public static WindowsIdentity GetCurrent() =>
            new WindowsIdentity(new SecurityIdentifier("S-1-5-21-1000-1000-1000-" + GetUserId()));

        /// <summary>
        /// Releases the identity; it holds no token here, so nothing is left open.
        /// </summary>
        public void Dispose()
        {
        }

        [DllImport("libc", EntryPoint = "getuid")]
        private static extern uint GetUserId();
    }
}
