/*
 * Holds the outcome of one fight against another player: the enemy, whether it was won, how long
 * it took, the rank before and after, and whether this side attacked. Every value is set through
 * plain properties after construction; nothing is checked or derived here.
 */
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
  /// <summary>
  /// Provide information of a player enemy given a dan rank.
  /// </summary>
  public class FightWithPlayerEntity
  {
    private BasePlayerEntity _enemy;
    private bool _fightResult;
    private bool _isWin;
    private System.TimeSpan _time;
    private int _previousRank;
    private int _currentRank;
    private bool _isAttacker;

    public FightWithPlayerEntity()
    {
    }

    // Properties
    public BasePlayerEntity Enemy { get { return _enemy; } set { _enemy = value; } }
    public bool IsWin { get { return _isWin; } set { _isWin = value; } }
    public System.TimeSpan Time { get { return _time; } set { _time = value; } }
    public int PreviousRank { get { return _previousRank; } set { _previousRank = value; } }
    public int CurrentRank { get { return _currentRank; } set { _currentRank = value; } }
    public bool IsAttacker { get { return _isAttacker; } set { _isAttacker = value; } }

    /// <summary>
    /// Returns a blank instance with every field at its default (null enemy, false flags, zero time
    /// and ranks).
    /// </summary>
    public static FightWithPlayerEntity CreateForNet()
    {
      return new FightWithPlayerEntity();
    }
  }
}
