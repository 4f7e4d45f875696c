/*
 * Base contract for entities, exposing one read-only flag, IsClientEntity, which TutorialEntity
 * and TreeGrowthEntity both return as false.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Entities
{
    public interface IEntity
    {
        bool IsClientEntity { get; }
    }
}
