/*
 * Exposes gallery state only as a bit query by index, in the same way that TutorialEntity.HasFlag
 * answers.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Entities
{
    public interface IGalleryEtity : IEntity
    {
        bool HasFlag(int bit);
    }
}
