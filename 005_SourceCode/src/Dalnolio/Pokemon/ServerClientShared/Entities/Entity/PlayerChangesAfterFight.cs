/*
 * Gathers everything a player gains from one fight: experience for pokemon and for the player,
 * game money, new items, pokemon and equipment, a raw money increase and a sale count per key. The
 * constructor creates an empty object for each part. A freshly built instance therefore returns
 * null from no getter; only a caller that assigns null through a setter can change that.
 */
using System;
using System.Collections.Generic;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
  /// <summary>
  /// Entity describes player's changes earned after a fight.
  /// </summary>
  public class PlayerChangesAfterFight
  {
    private PokemonAddExp _pokemonIncreaseExp;

    private PlayerAddGameMoney _playerIncreaseGameMoney;

    private ExpAndLevel _playerAddExp;

    private AddItems _addItems;

    private AddPokemons _addPokemons;

    private AddPlayerEquipments _addPlayerEquipments;

    /// <summary>
    /// Stored apart from PlayerIncreaseGameMoney, and nothing here ties the two values together, so
    /// whoever fills them must keep them consistent.
    /// </summary>
    private UInt64 _gameMoneyIncreasement;
    /// <summary>
    /// Keyed by a byte, so it holds at most 256 distinct keys; the constructor starts it empty.
    /// </summary>
    private Dictionary<byte, int> _sellCount;

    public PlayerChangesAfterFight()
    {
      PokemonIncreaseExp = new PokemonAddExp();
      PlayerIncreaseGameMoney = new PlayerAddGameMoney();
      PlayerAddExp = new ExpAndLevel();
      AddItems = new AddItems();
      AddPokemons = new AddPokemons();
      AddPlayerEquipments = new AddPlayerEquipments();
      SellCount = new Dictionary<byte, int>();
    }

    // Properties
    /// <summary>
    /// Pokemon's increased Exp
    /// </summary>
    public PokemonAddExp PokemonIncreaseExp { get { return _pokemonIncreaseExp; } set { _pokemonIncreaseExp = value; } }

    /// <summary>
    /// Player's increased game money
    /// </summary>
    public PlayerAddGameMoney PlayerIncreaseGameMoney { get { return _playerIncreaseGameMoney; } set { _playerIncreaseGameMoney = value; } }

    public ExpAndLevel PlayerAddExp { get { return _playerAddExp; } set { _playerAddExp = value; } }

    public AddItems AddItems { get { return _addItems; } set { _addItems = value; } }

    public AddPokemons AddPokemons { get { return _addPokemons; } set { _addPokemons = value; } }

    public AddPlayerEquipments AddPlayerEquipments { get { return _addPlayerEquipments; } set { _addPlayerEquipments = value; } }

    public UInt64 GameMoneyIncreasement { get { return _gameMoneyIncreasement; } set { _gameMoneyIncreasement = value; } }

    public Dictionary<byte, int> SellCount { get { return _sellCount; } set { _sellCount = value; } }
  }
}
