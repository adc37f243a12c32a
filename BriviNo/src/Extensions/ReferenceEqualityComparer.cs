/*
 * Equality comparer that treats two references as equal only when they are the same object.
 * Because T is constrained to class, == compares references, and RuntimeHelpers.GetHashCode hashes
 * by identity, so any Equals or GetHashCode override on T is ignored. One shared Instance serves
 * each T.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace BriviNo.Extensions
{
    public sealed class ReferenceEqualityComparer<T> : IEqualityComparer<T>
        where T : class
    {
        private static readonly ReferenceEqualityComparer<T> __instance =
            new ReferenceEqualityComparer<T> ();

        public static ReferenceEqualityComparer<T> Instance =>
            __instance;

        public bool Equals ( T left, T right )
        {
            return left == right;
        }

        public int GetHashCode ( T value )
        {
            return RuntimeHelpers.GetHashCode ( value );
        }
    }
}
