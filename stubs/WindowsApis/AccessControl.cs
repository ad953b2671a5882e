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

        /// <summary>The rule denies access.</summary>
        Deny = 1,
    }

    /// <summary>
    /// How a rule is inherited by child objects.
    /// </summary>
    [Flags]
    public enum InheritanceFlags
    {
        /// <summary>Not inherited.</summary>
        None = 0,

        /// <summary>Inherited by child containers.</summary>
        ContainerInherit = 1,

        /// <summary>Inherited by child objects.</summary>
        ObjectInherit = 2,
    }

    /// <summary>
    /// How an inherited rule propagates.
    /// </summary>
    [Flags]
    public enum PropagationFlags
    {
        /// <summary>No propagation flags.</summary>
        None = 0,

        /// <summary>Not propagated to grandchildren.</summary>
        NoPropagateInherit = 1,

        /// <summary>Applies only to children.</summary>
        InheritOnly = 2,
    }

    /// <summary>
    /// A rule that grants or audits an identity's access.
    /// </summary>
    public abstract class AuthorizationRule
    {
        /// <summary>
        /// Creates a rule for <paramref name="identity"/> with the rights in <paramref name="accessMask"/>.
        /// </summary>
        protected internal AuthorizationRule(IdentityReference identity, int accessMask, bool isInherited, InheritanceFlags inheritanceFlags, PropagationFlags propagationFlags)
        {
            IdentityReference = identity ?? throw new ArgumentNullException(nameof(identity));
            AccessMask = accessMask != 0 ? accessMask : throw new ArgumentException("The access mask must not be zero.", nameof(accessMask));
            IsInherited = isInherited;
            InheritanceFlags = inheritanceFlags;
            PropagationFlags = propagationFlags;
        }

        /// <summary>The identity the rule applies to.</summary>
        public IdentityReference IdentityReference { get; }

        /// <summary>Whether the rule was inherited from a parent object.</summary>
        public bool IsInherited { get; }

        /// <summary>How the rule is inherited.</summary>
        public InheritanceFlags InheritanceFlags { get; }

        /// <summary>How the rule propagates.</summary>
        public PropagationFlags PropagationFlags { get; }

        /// <summary>The rights, as the object type's access mask.</summary>
        protected internal int AccessMask { get; }
    }

    /// <summary>
    /// A rule that allows or denies an identity access.
    /// </summary>
    public abstract class AccessRule : AuthorizationRule
    {
        /// <summary>
        /// Creates a rule that allows or denies <paramref name="identity"/> the rights in <paramref name="accessMask"/>.
        /// </summary>
        protected AccessRule(IdentityReference identity, int accessMask, bool isInherited, InheritanceFlags inheritanceFlags, PropagationFlags propagationFlags, AccessControlType type)
            : base(identity, accessMask, isInherited, inheritanceFlags, propagationFlags)
        {
            AccessControlType = type;
        }

        /// <summary>Whether the rule allows or denies.</summary>
        public AccessControlType AccessControlType { get; }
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
