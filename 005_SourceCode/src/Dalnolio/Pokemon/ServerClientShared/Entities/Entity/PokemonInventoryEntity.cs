/*
 * Holds a player's pokemon bag, keyed by Guid, with its cell count and expansion id. The private
 * constructor leaves Pokemons null, so instances should come from
 * CreatePokemonInventoryEntityForNet, which assigns an empty dictionary. AddPokemon refuses when
 * the bag is already at capacity and returns a GameErrorCode. DeletePokemon only reports whether
 * the id was present.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    public class PokemonInventoryEntity : IPokemonInventoryEntity<PokemonEntity>
    {
        #region Pokemon
        /// <summary>
        /// Calling AddPokemon, DeletePokemon or IsFull on an instance built here without the
        /// factory throws, because Pokemons is still null.
        /// </summary>
        private PokemonInventoryEntity()
        {
        }
        /// <summary>
        /// 所有宠物列表
        /// </summary>
        public Dictionary<Guid,PokemonEntity> Pokemons { get; set; }

        /// <summary>
        /// The setter is private and nothing in the class assigns it, so the value stays false.
        /// </summary>
        public bool IsClientEntity { get;private set; }

        public GameErrorCode AddPokemon(Guid id, PokemonEntity pokemon)
        {
            // This is the same test as IsFull(1): with 10 pokemons and 10 cells, 10 >= 10 gives
            // bag-full. When there is room, Add throws on a duplicate id.
            if (Pokemons.Count >= PokemonBagCellCount)
                return GameErrorCode.PokemonBagIsFull;
            Pokemons.Add(id, pokemon);
            return GameErrorCode.Success;
        }

        public bool DeletePokemon(Guid pokemonId)
        {
            // Returns false for an absent id, unlike AddPokemon, which reports through an error
            // code.
            return Pokemons.Remove(pokemonId);
        }

        public ushort PokemonBagCellCount { get; set; }//cells in package used to put pokemons, not position of pokemon

        public string PokemonBagExpandId { get; set; }
        #endregion
        public static PokemonInventoryEntity CreatePokemonInventoryEntityForNet()
        {
            PokemonInventoryEntity entity = new PokemonInventoryEntity();
            
            entity.Pokemons=new Dictionary<Guid, PokemonEntity>();
            return entity;

        }

       

        public bool IsFull(int newPokemonCount)
        {
            // With 8 held, 2 new and 10 cells, 10 > 10 is false, so exactly filling the bag counts
            // as not full.
            return (Pokemons.Count + newPokemonCount) > PokemonBagCellCount;
        }
    }


   
}
