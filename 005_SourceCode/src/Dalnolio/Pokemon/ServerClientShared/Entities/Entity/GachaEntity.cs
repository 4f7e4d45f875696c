/*
 * Keeps a player's free rare gacha state: when the free rare draw was last taken and a flag for
 * the first rare draw. Instances come only from CreateForNet, because the constructor is private.
 */
using System;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
  public class GachaEntity : IEntity, IGachaEntity
  {
    private DateTime _lastFreeRareGachaTime;
    private bool _isFirstRareGacha;

    /// <summary>
    /// Gets or sets the time that player triggers free rare gacha.
    /// </summary>
    public DateTime LastFreeRareGachaTime
    {
      get
      {
        return _lastFreeRareGachaTime;
      }
      set
      {
        _lastFreeRareGachaTime = value;
      }
    }

    public bool IsFirstRareGacha
    {
      get
      {
        return _isFirstRareGacha;
      }
      set
      {
        _isFirstRareGacha = value;
      }
    }

    private GachaEntity() { }

    public static GachaEntity CreateForNet()
    {
      return new GachaEntity();
    }

    /// <summary>
    /// Fixed to false for this type.
    /// </summary>
    public bool IsClientEntity { get { return false; } }
  }
}
