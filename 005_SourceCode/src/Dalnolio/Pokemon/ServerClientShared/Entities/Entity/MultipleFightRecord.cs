/*
 * Plain tally of several fights: a count of wins, a count of losses and a total duration kept as
 * whole seconds.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
  public class MutipleFightRecord
  {
    private int _winCount;

    private int _lossCount;

    private long _timeInSecond;

    public MutipleFightRecord()
    {
    }

    // Properties
    public int WinCount { get { return _winCount; } set { _winCount = value; } }

    public int LossCount { get { return _lossCount; } set { _lossCount = value; } }

    public long TimeInSecond { get { return _timeInSecond; } set { _timeInSecond = value; } }
  }
}
