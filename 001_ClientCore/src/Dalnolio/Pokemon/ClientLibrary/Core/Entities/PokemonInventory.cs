/*
 * Wraps a server-sent PokemonInventoryEntity for the client. FromServer converts each server
 * pokemon into a client Pokemon and keeps them in a separate client dictionary. The bag size and
 * expansion id read and write straight through to the wrapped entity. AddPokemon and DeletePokemon
 * change only that client dictionary, then raise the inventory-changed logic event, so listeners
 * see the updated contents.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Entities
{
    /// <summary>
    /// 宝可梦背包（客户端实体）
    /// </summary>
    public class PokemonInventory : IEntity, IPokemonInventoryEntity<Pokemon>
    {
        private PokemonInventoryEntity _sharedInventoryEntity;

        private PokemonInventory()
        {
        }

        /// <summary>
        /// serverEntity must not be null, because its Pokemons is read directly; a null Pokemons
        /// just leaves the client dictionary empty.
        /// </summary>
        public static PokemonInventory FromServer(PokemonInventoryEntity serverEntity)
        {
            var inventory = new PokemonInventory
            {
                _sharedInventoryEntity = serverEntity,
                Pokemons = new Dictionary<Guid, Pokemon>()
            };

            if (serverEntity.Pokemons != null)
            {
                foreach (var pair in serverEntity.Pokemons)
                {
                    inventory.Pokemons.Add(pair.Key, Pokemon.FromServer(pair.Value));
                }
            }

            return inventory;
        }

        public bool IsClientEntity
        {
            get { return true; }
        }

        /// <summary>
        /// 背包中的宝可梦
        /// </summary>
        public Dictionary<Guid, Pokemon> Pokemons { get; set; }

        public GameErrorCode AddPokemon(Guid id, Pokemon pokemon)
        {
            // The indexer overwrites an existing entry. Adding an id that is already present
            // replaces that pokemon, and still raises the event and reports Success.
            Pokemons[id] = pokemon;
            EventSenders.LogicEventHolder.OnPokemonInventroyChanged();
            return GameErrorCode.Success;
        }

        public bool DeletePokemon(Guid pokemonId)
        {
            // An unknown id returns false without raising the event.
            if (!Pokemons.Remove(pokemonId)) return false;
            EventSenders.LogicEventHolder.OnPokemonInventroyChanged();
            return true;
        }

        /// <summary>
        /// 宝可梦背包格子数
        /// </summary>
        public ushort PokemonBagCellCount
        {
            get { return _sharedInventoryEntity.PokemonBagCellCount; }
            set { _sharedInventoryEntity.PokemonBagCellCount = value; }
        }

        public string PokemonBagExpandId
        {
            get { return _sharedInventoryEntity.PokemonBagExpandId; }
            set { _sharedInventoryEntity.PokemonBagExpandId = value; }
        }

        public bool IsFull(int newPokemonCount)
        {
            // Full means going over the cell count, not reaching it. With 48 pokemon and 50 cells,
            // 2 new gives 50 > 50, which is false; 3 new gives 51 > 50, which is true.
            return (Pokemons.Count + newPokemonCount) > PokemonBagCellCount;
        }
    }
}
