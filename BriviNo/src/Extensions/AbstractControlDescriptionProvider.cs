/*
 * Type description provider that reports TBase wherever TAbstract is asked for, so reflection and
 * instance creation use the concrete type. It wraps the existing provider of TAbstract and hands
 * every other type to it unchanged.
 */
using System;
using System.ComponentModel;

namespace BriviNo.Extensions
{
    public class AbstractControlDescriptionProvider<TAbstract, TBase> : TypeDescriptionProvider
    {
        public AbstractControlDescriptionProvider()
            : base( TypeDescriptor.GetProvider( typeof( TAbstract ) ) )
        {
        }

        public override Type GetReflectionType(Type objectType, object instance)
        {
            if( objectType == typeof( TAbstract ) )
                return typeof( TBase );

            return base.GetReflectionType( objectType, instance );
        }

        public override object CreateInstance(IServiceProvider provider, Type objectType, Type[] argTypes, object[] args)
        {
            // Only the type is swapped; the constructor arguments pass through unchanged and must
            // suit TBase.
            if( objectType == typeof( TAbstract ) )
                objectType = typeof( TBase );

            return base.CreateInstance( provider, objectType, argTypes, args );
        }
    }
}
