// Part of the game server stand-in: the plain fight engine behind every fight record (stages, stage bosses, quick
// and offline fights, arena, destiny tower, group match).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Stubs.GameServer
{
    /// <summary>
    /// The server's fight engine is not rebuilt; this plain one lets both sides act in rounds. In each round every
    /// standing pokemon, the fastest first (the player's side first on a tie), casts its next damaging skill (the
    /// PokemonSkill.xml power at its skill level; its accuracy and critical rate drawn from the world's random source)
    /// on the other side's first standing pokemon, or on all of them for an EnemyAll skill, until one side is out.
    /// The side left standing wins; after MaxRounds the enemy holds. A pokemon's attributes at its level are
    /// PokemonOperator's (an enemy's of a new entity of its template and level).
    /// </summary>
    public static class FightRecords
    {
        private const int MaxRounds = 50;

        /// <summary>What the fight needs of each pokemon Info made, beside what the record shows of it.</summary>
        private sealed class Fighter
        {
            public PokemonAttribute Attribute;
            public List<KeyValuePair<TemplateRow, byte>> Skills = new List<KeyValuePair<TemplateRow, byte>>();
            public bool PlayerSide;
            public int Hp;
        }

        private static readonly ConditionalWeakTable<FightPokemonInfo, Fighter> Fighters = new ConditionalWeakTable<FightPokemonInfo, Fighter>();

        /// <summary>
        /// The player's fighting pokemons against the enemies (of Info), fought out; infos that Info did not make
        /// (a trainer beside its pokemons) are named in the record and do not fight.
        /// </summary>
        public static Record Fight(World world, PlayerState player, string enemyName, byte stageOrDestinyId, IEnumerable<FightPokemonInfo> enemies)
        {
            var record = new Record { EnemeyName = enemyName, StageOrDestinyId = stageOrDestinyId };
            record.PlayerFightPokemonInfos.AddRange(FightPokemons(world, player, true));
            record.EnemyFightPokemonsInfos.AddRange(enemies);
            var fighters = new Dictionary<FightPokemonInfo, Fighter>();
            foreach (var info in record.PlayerFightPokemonInfos.Concat(record.EnemyFightPokemonsInfos))
            {
                Fighter fighter;
                if (!Fighters.TryGetValue(info, out fighter))
                    continue;
                fighter.PlayerSide = record.PlayerFightPokemonInfos.Contains(info);
                fighter.Hp = info.MaxHp;
                fighters[info] = fighter;
            }
            while (record.Rounds.Count < MaxRounds && fighters.Values.Any(f => f.PlayerSide && f.Hp > 0) && fighters.Values.Any(f => !f.PlayerSide && f.Hp > 0))
            {
                var round = new Round();
                foreach (var actor in fighters.OrderByDescending(f => f.Value.Attribute.Speed).ThenBy(f => f.Value.PlayerSide ? 0 : 1).ToList())
                {
                    var targets = fighters.Where(f => f.Value.Hp > 0 && f.Value.PlayerSide != actor.Value.PlayerSide).ToList();
                    if (actor.Value.Hp <= 0 || targets.Count == 0)
                        continue;
                    var action = new PokemonAction();
                    action.Actions.Add(Cast(world, actor, targets, record.Rounds.Count));
                    round.PokemonActions.Add(action);
                }
                record.Rounds.Add(round);
            }
            record.Win = fighters.Values.Any(f => f.PlayerSide && f.Hp > 0) && !fighters.Values.Any(f => !f.PlayerSide && f.Hp > 0);
            return record;
        }

        /// <summary>The actor's skill of this round (its damaging skills in turn) cast on its targets.</summary>
        private static CastAction Cast(World world, KeyValuePair<FightPokemonInfo, Fighter> actor, List<KeyValuePair<FightPokemonInfo, Fighter>> targets, int round)
        {
            var skills = actor.Value.Skills;
            if (skills.Count == 0)
                return new CastAction { CastType = CastType.NoEffectCast, CastId = actor.Key.Id };
            var skill = skills[round % skills.Count];
            var all = skill.Key.Get("targettype") == PokemonTargetTypes.EnemyAll.ToString();
            var cast = new CastAction { CastType = CastType.SelfEffectActive | (all ? CastType.AllEnemy : CastType.OneEnemy), SkillId = skill.Key.Id, CastId = actor.Key.Id };
            foreach (var target in all ? targets : targets.Take(1))
            {
                var victim = new Victim { TargetId = target.Key.Id, EffectLevel = EffectLevels.Normal };
                if (skill.Key.Get("alwayshit") == "1" || world.Random.Next(100) < skill.Key.GetInt32("accuracy", 100))
                {
                    var critical = world.Random.Next(100) < skill.Key.GetInt32("critical");
                    var damage = Damage(actor, target, skill.Key, skill.Value, critical);
                    target.Value.Hp = Math.Max(0, target.Value.Hp - damage);
                    victim.ActionType = critical ? ActionType.Hit | ActionType.Critical : ActionType.Hit;
                    victim.ChangeValue = -damage;
                }
                victim.SelfHp = actor.Value.Hp;
                victim.TargetHp = target.Value.Hp;
                cast.Victims.Add(victim);
            }
            return cast;
        }

        /// <summary>The skill's power at its level, scaled by the actor's level and its attack over the target's defense.</summary>
        private static int Damage(KeyValuePair<FightPokemonInfo, Fighter> actor, KeyValuePair<FightPokemonInfo, Fighter> target, TemplateRow skill, byte level, bool critical)
        {
            var physical = skill.Get("type") == PokemonSkillTypes.PhysicalMove.ToString();
            double attack = physical ? actor.Value.Attribute.Attack : actor.Value.Attribute.SpAtk;
            double defense = Math.Max(1u, physical ? target.Value.Attribute.Defense : target.Value.Attribute.SpDef);
            var increase = double.Parse(skill.Get("levelupincreasement", "0"), CultureInfo.InvariantCulture);
            var power = Math.Ceiling(skill.GetInt64("power") * (1 + increase * (level - 1)));
            var damage = (2.0 * actor.Key.Level / 5 + 2) * power * attack / defense / 50 + 2;
            return (int)(critical ? damage * 1.5 : damage);
        }

        /// <summary>The player's fighting pokemons, on the player's side or (another player's) on the enemy's.</summary>
        public static IEnumerable<FightPokemonInfo> FightPokemons(World world, PlayerState player, bool isPlayer)
        {
            foreach (var id in player.Entity.FightPokemons)
            {
                PokemonEntity pokemon;
                if (player.Entity.PokemonInventoryEntity.Pokemons.TryGetValue(id, out pokemon))
                    yield return Info(world, pokemon, GroupTypes.Player, isPlayer);
            }
        }

        /// <summary>A fighter of a Pokemon.xml row (name, little picture) at its level, its skills at level 1, full hp.</summary>
        public static FightPokemonInfo Info(World world, Guid id, string templateId, byte level, GroupTypes group, bool isPlayer)
        {
            var pokemon = PokemonEntity.CreateForNet();
            pokemon.Id = id;
            pokemon.TemplateId = templateId;
            pokemon.Level = level;
            return Info(world, pokemon, group, isPlayer);
        }

        private static FightPokemonInfo Info(World world, PokemonEntity pokemon, GroupTypes group, bool isPlayer)
        {
            var template = world.Templates.Find("Pokemon", pokemon.TemplateId);
            var fighter = new Fighter { Attribute = new PokemonAttribute() };
            if (template != null)
            {
                fighter.Attribute = world.PokemonOperator(pokemon).CalculatePokemonFightAttribute(pokemon.Level);
                for (var slot = 0; slot < template.GetByte("skillcount"); slot++)
                {
                    var skill = world.Templates.Find("PokemonSkill", template.Get("skill" + (slot + 1), string.Empty));
                    if (skill != null && skill.GetInt64("power") > 0 && skill.Get("targettype", string.Empty).StartsWith("Enemy", StringComparison.Ordinal))
                        fighter.Skills.Add(new KeyValuePair<TemplateRow, byte>(skill, Math.Max((byte)1, slot < pokemon.SkillLevels.Count ? pokemon.SkillLevels[slot] : (byte)1)));
                }
            }
            var info = new FightPokemonInfo
            {
                Id = pokemon.Id,
                GroupType = group,
                MaxHp = (int)fighter.Attribute.Hp,
                Ismale = true,
                Level = pokemon.Level,
                Name = template == null ? string.Empty : template.Get("name", string.Empty),
                AvatarId = template == null ? string.Empty : template.Get("picturelittle", string.Empty),
                IsPlayer = isPlayer
            };
            Fighters.Add(info, fighter);
            return info;
        }
    }
}
