// Stand-in for the vendor SDK's pipe access control (IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess): an owner
// and a list of access rules, kept as given. A Unix domain socket has no ACL, so nothing applies them to a pipe.
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Principal;

namespace IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess
{
    /// <summary>
    /// The rights an access rule grants on a pipe.
    /// </summary>
    [Flags]
    public enum PipeAccessRights
    {
        /// <summary>
        /// Read from and write to the pipe.
        /// </summary>
        ReadWrite = 3,
    }

    /// <summary>
    /// Allows or denies an identity rights on a pipe.
    /// </summary>
    public sealed class PipeAccessRule : AuthorizationRule
    {
        private readonly AccessControlType _type;

        /// <summary>
        /// Creates a rule that allows or denies <paramref name="identity"/> the <paramref name="rights"/>.
        /// </summary>
        public PipeAccessRule(IdentityReference identity, PipeAccessRights rights, AccessControlType type)
            : base(identity, (int)rights)
        {
            _type = type;
        }

        // The same rule, its identity translated to targetType.
        internal PipeAccessRule Translate(Type targetType) =>
            new PipeAccessRule(IdentityReference.Translate(targetType), (PipeAccessRights)AccessMask, _type);
    }

    /// <summary>
    /// A pipe's owner and access rules.
    /// </summary>
    public sealed class PipeSecurity
    {
        private readonly List<PipeAccessRule> _rules = new List<PipeAccessRule>();
        private IdentityReference _owner;

        /// <summary>
        /// Sets the pipe's owner.
        /// </summary>
        public void SetOwner(IdentityReference identity) => _owner = identity ?? throw new ArgumentNullException(nameof(identity));

        /// <summary>
        /// The access rules, with identities translated to <paramref name="targetType"/>; all rules here are explicit.
        /// </summary>
        public AuthorizationRuleCollection GetAccessRules(bool includeExplicit, bool includeInherited, Type targetType)
        {
            var collection = new AuthorizationRuleCollection();
            if (includeExplicit)
            {
                foreach (var rule in _rules)
                {
                    collection.AddRule(rule.Translate(targetType));
                }
            }

            return collection;
        }

        /// <summary>
        /// Removes every rule for <paramref name="identity"/>.
        /// </summary>
        public void PurgeAccessRules(IdentityReference identity) => _rules.RemoveAll(rule => rule.IdentityReference == identity);

        /// <summary>
        /// Adds <paramref name="rule"/>.
        /// </summary>
        public void AddAccessRule(PipeAccessRule rule) => _rules.Add(rule ?? throw new ArgumentNullException(nameof(rule)));
    }
}
