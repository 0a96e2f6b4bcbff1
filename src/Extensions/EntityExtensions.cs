/*
 * Converts an entity to a validatable type and validates it at once. Any exception from Validate
 * passes straight to the caller.
 */
using Microsoft.Xrm.Sdk;

using Telrevia.CRM.Plugins.DataAccess.Validation;

namespace Telrevia.CRM.Plugins.Extensions
{
    public static class EntityExtensions
    {
        public static T ToValidatableEntity<T>(this Entity entity) where T : Entity, IValidatableEntity
        {
            var validatableEntity = entity.ToEntity<T>();
            if (validatableEntity == null)
                throw new InvalidPluginExecutionException($"Entity {entity.LogicalName} can't be converted to {nameof(T)}.");

            validatableEntity.Validate();

            return validatableEntity;
        }
    }
}
