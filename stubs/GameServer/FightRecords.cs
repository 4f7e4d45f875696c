// Part of the game server stand-in: the record of a fight it does not run (arena, destiny tower, stages).
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Stubs.GameServer
{
    /// <summary>
    /// The server's fight engine is not rebuilt: a fight's record names the player's fighting pokemons and the
    /// enemies, and the player wins.
    /// </summary>
    public static class FightRecords
    {
        public static Record Won(World world, PlayerState player, string enemyName, byte stageOrDestinyId, IEnumerable<FightPokemonInfo> enemies)
        {
            var record = new Record { Win = true, EnemeyName = enemyName, StageOrDestinyId = stageOrDestinyId };
            record.PlayerFightPokemonInfos.AddRange(FightPokemons(world, player, true));
            record.EnemyFightPokemonsInfos.AddRange(enemies);
            return record;
        }

        /// <summary>The player's fighting pokemons, on the player's side or (another player's) on the enemy's.</summary>
        public static IEnumerable<FightPokemonInfo> FightPokemons(World world, PlayerState player, bool isPlayer)
        {
            foreach (var id in player.Entity.FightPokemons)
            {
                PokemonEntity pokemon;
                if (player.Entity.PokemonInventoryEntity.Pokemons.TryGetValue(id, out pokemon))
                    yield return Info(world, pokemon.Id, pokemon.TemplateId, pokemon.Level, GroupTypes.Player, isPlayer);
            }
        }

        /// <summary>A fighter of a Pokemon.xml row (name, little picture), full at 100 hp.</summary>
        public static FightPokemonInfo Info(World world, Guid id, string templateId, byte level, GroupTypes group, bool isPlayer)
        {
            var template = world.Templates.Find("Pokemon", templateId);
            return new FightPokemonInfo
            {
                Id = id,
                GroupType = group,
                MaxHp = 100,
                Ismale = true,
                Level = level,
                Name = template == null ? string.Empty : template.Get("name", string.Empty),
                AvatarId = template == null ? string.Empty : template.Get("picturelittle", string.Empty),
                IsPlayer = isPlayer
            };
        }
    }
}
