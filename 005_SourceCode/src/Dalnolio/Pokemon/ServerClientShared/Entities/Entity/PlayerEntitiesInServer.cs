/*
 * Holds one list of login players. The getter returns that same list, so callers add and remove
 * entries directly.
 */
using System.Collections.Generic;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
  /// <summary>
  /// Entity holds player entities.
  /// </summary>
  public class PlayerEntitiesInServer
  {
    private readonly List<LoginPlayerEntity> _players = new List<LoginPlayerEntity>();

    public List<LoginPlayerEntity> Players
    {
      get { return _players; }
    }
  }
}
