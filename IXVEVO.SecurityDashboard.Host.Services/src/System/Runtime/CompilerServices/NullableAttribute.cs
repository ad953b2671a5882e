/*
 * Attribute holding nullability flags as a byte array, allowed once per target, not inherited.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter,
        AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableAttribute : Attribute
    {
        /// <summary>
        /// One byte becomes a one-element array, so 1 gives {1}; the array overload stores the
        /// caller's array reference.
        /// </summary>
        public NullableAttribute(byte i) => NullableFlags = new byte[] { i };

        public NullableAttribute(byte[] i) => NullableFlags = i;
    }
}
