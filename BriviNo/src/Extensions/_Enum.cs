using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace BriviNo.Extensions
{
    public static class _Enum
    {
        /// <summary>
        /// Walks all enum values and all entries of a Dictionary.
        /// </summary>
        /// <typeparam name="T1">Type of enum values.</typeparam>
        /// <typeparam name="T2">Type of dictionary values.</typeparam>
        /// <param name="_this">The instance of <see cref="IReadOnlyDictionary{T,U}"/> to extend.</param>
        public static void TestDictionary<T1, T2>(this IReadOnlyDictionary<T1, T2> _this)
            where T1 : struct
        {
            // Only enumerates both sequences, which forces enumeration exceptions and lazy work to
            // happen here rather than later.
            Enum.GetValues( typeof( T1 ) ).Cast<T1>().ToList().ForEach( x => { } );

            _this.ForEach( x => { } );
        }

        /// <summary>
        /// Returns the DescriptionAttribute text when there is one, otherwise ToString().
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            Type type = value.GetType();

            // Combined flag values and undefined numbers have no single name, so they fall back to
            // ToString(), for example "A, B" or "5".
            var name = Enum.GetName(type, value);
            if( name != null )
            {
                var field = type.GetField(name);
                if( field != null )
                {
                    if( Attribute.GetCustomAttribute(field, typeof( DescriptionAttribute ) ) is DescriptionAttribute attr )
                    {
                        return attr.Description;
                    }
                }
            }
            return value.ToString();
        }
    }
}
