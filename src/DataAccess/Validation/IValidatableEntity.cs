/*
 * Contract for entities that check their own state through a parameterless Validate call.
 */
namespace Telrevia.CRM.Plugins.DataAccess.Validation
{
    public interface IValidatableEntity
    {
        void Validate();
    }
}
