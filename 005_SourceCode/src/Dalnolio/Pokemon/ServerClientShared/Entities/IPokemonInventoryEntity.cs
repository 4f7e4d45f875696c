using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Entities
{
    /// <summary>
    ///     宝可梦背包
    /// </summary>
    public interface IPokemonInventoryEntity<TPokemon> : IEntity where TPokemon : IPokemonEntity
    {
        /// <summary>
        ///     宝可梦背包中的宝可梦
        /// </summary>
        Dictionary<Guid, TPokemon> Pokemons { get; set; }

        /// <summary>
        /// 加入宝可梦
        /// </summary>
        GameErrorCode AddPokemon(Guid id, TPokemon pokemon);

        /// <summary>
        /// 删除宝可梦
        /// </summary>
        bool DeletePokemon(Guid pokemonId);

        /// <summary>
        /// 宝可梦背包数量
        /// </summary>
        ushort PokemonBagCellCount { get; set; }

        /// <summary>
        /// 宝可梦背包扩张Id
        /// </summary>
        string PokemonBagExpandId { get; set; }

        /// <summary>
        /// 宝可梦背包是否已满
        /// </summary>
        bool IsFull(int newPokemonCount);
    }
}
