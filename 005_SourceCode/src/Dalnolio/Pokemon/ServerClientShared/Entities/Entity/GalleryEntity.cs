/*
 * Wraps a BigFlags value that records which pokemon a player has collected. It answers bit lookups
 * and exposes the raw int words for transfer. Both factories pass their flags straight to the
 * private constructor.
 */
using Dalnolio.Utilities;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
  public class GalleryEntity: IEntity, IGalleryEtity
  {
    private readonly BigFlags _collectionPokemons;
    private bool _isClientEntity;

    private GalleryEntity(BigFlags bigFlags)
    {
      _collectionPokemons = bigFlags;
    }

    public bool IsClientEntity
    {
      get { return _isClientEntity; }
    }

    #region IGalleryEtity Members


    /// <summary>
    /// Passes the backing flags' raw 32-bit words through unchanged.
    /// </summary>
    public int[] GetInt32RawData()
    {
      return _collectionPokemons.GetInt32RawData();
    }

    #endregion

    public static GalleryEntity CreateGalleryEntity(BigFlags bigFlags)
    {
      return new GalleryEntity(bigFlags);
    }

    public static GalleryEntity CreateEmptyGalleryEntity()
    {
      return new GalleryEntity(new BigFlags(0));
    }

    #region IGalleryEtity Members


    /// <summary>
    /// Delegates the bit test to the backing flags.
    /// </summary>
    public bool HasFlag(int bit)
    {
      return _collectionPokemons.HasFlag(bit);
    }

    #endregion
  }
}
