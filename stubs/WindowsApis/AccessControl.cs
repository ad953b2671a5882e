// Stand-in for Windows access control lists (System.Security.AccessControl): the rule types that pipe security is
// written in. Nothing on this machine enforces them.
using System.Collections;
using System.Security.Principal;

namespace System.Security.AccessControl
{
    /// <summary>
    /// Whether a rule allows or denies access.
    /// </summary>
    public enum AccessControlType
    {
        /// <summary>The rule allows access.</summary>
        Allow = 0,
    }

    /// <summary>
    /// A rule that grants or audits an identity's access.
    /// </summary>
    public abstract class AuthorizationRule
    {
        /// <summary>
        /// Creates a rule for <paramref name="identity"/> with the rights in <paramref name="accessMask"/>.
        /// </summary>
        protected internal AuthorizationRule(IdentityReference identity, int accessMask)
        {
            IdentityReference = identity ?? throw new ArgumentNullException(nameof(identity));
            AccessMask = accessMask != 0 ? accessMask : throw new ArgumentException("The access mask must not be zero.", nameof(accessMask));
        }

        /// <summary>The identity the rule applies to.</summary>
        public IdentityReference IdentityReference { get; }

        /// <summary>The rights, as the object type's access mask.</summary>
        protected internal int AccessMask { get; }
    }

    /// <summary>
    /// A list of rules, as a security descriptor's access rules are read.
    /// </summary>
    public sealed class AuthorizationRuleCollection : ReadOnlyCollectionBase
    {
        /// <summary>
        /// Adds a rule to the list.
        /// </summary>
        public void AddRule(AuthorizationRule rule) => InnerList.Add(rule);
    }
}
