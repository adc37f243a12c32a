/*
 * Shallow copy of an entity into a new instance.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace BriviNo.Extensions
{
    public static class _EntityFramework
    {
        public static TEntity ShallowCopyEntity<TEntity>(this TEntity _This) where TEntity : class, new()
        {
            // Only public properties that are both readable and writable and not marked NotMapped
            // are copied. References are shared, not cloned, so collections stay the same objects.
            var fieldsToCopy = typeof(TEntity).GetProperties().Where(p =>
                p.CanRead && p.CanWrite && p.GetCustomAttributes(typeof(NotMappedAttribute), true).Length == 0);
            var newTEntity = new TEntity();
            foreach ( var field in fieldsToCopy )
                field.SetValue(newTEntity, field.GetValue(_This, null), null);
            return newTEntity;
        }
    }
}
