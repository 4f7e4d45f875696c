namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
  /// <summary>
  /// Describe the game money that each player earns during fight
  /// </summary>
  public class PlayerAddGameMoney
  {
    /// <summary>
    /// Both values are unsigned, so a loss cannot be expressed. GameMoney is not derived from
    /// AddGameMoney here: a caller might set 500 and 1500 separately.
    /// </summary>
    private ulong _addGameMoney;

    private ulong _gameMoney;

    public PlayerAddGameMoney()
    {
    }

    // Properties
    /// <summary>
    /// 增加的游戏币
    /// </summary>
    public ulong AddGameMoney { get { return _addGameMoney; } set { _addGameMoney = value; } }

    /// <summary>
    /// 增加后的游戏币数
    /// </summary>
    public ulong GameMoney { get { return _gameMoney; } set { _gameMoney = value; } }
  }
}
