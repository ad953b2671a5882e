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
        /// Read from the pipe.
        /// </summary>
        Read = 1,

        /// <summary>
        /// Write to the pipe.
        /// </summary>
        Write = 2,

        /// <summary>
        /// Read from and write to the pipe.
        /// </summary>
        ReadWrite = Read | Write,
    }

    /// <summary>
    /// Allows or denies an identity rights on a pipe.
    /// </summary>
    public sealed class PipeAccessRule : AccessRule
    {
        /// <summary>
        /// Creates a rule that allows or denies <paramref name="identity"/> the <paramref name="rights"/>.
        /// </summary>
        public PipeAccessRule(IdentityReference identity, PipeAccessRights rights, AccessControlType type)
            : base(identity, (int)rights, false, InheritanceFlags.None, PropagationFlags.None, type)
        {
        }

        /// <summary>
        /// The rights the rule allows or denies.
        /// </summary>
        public PipeAccessRights PipeAccessRights => (PipeAccessRights)AccessMask;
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
        /// The pipe's owner, translated to <paramref name="targetType"/>; null when none is set.
        /// </summary>
        public IdentityReference GetOwner(Type targetType) => _owner?.Translate(targetType);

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
                    collection.AddRule(new PipeAccessRule(rule.IdentityReference.Translate(targetType), rule.PipeAccessRights, rule.AccessControlType));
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
