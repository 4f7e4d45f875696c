// Part of the game server stand-in: the shared rules (003_SharedCore's operators, FightPointUtility) applied to its
// world's entities: player and pokemon experience, fight points.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Dalnolio.Pokemon.ClientLibrary.Core.Generated;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Stubs.GameServer
{
    /// <summary>The shared operators' templates on the server: the game's own TemplateLoader reading the template files.</summary>
    internal sealed class SharedTemplates : ITemplateManager
    {
        private readonly string _directory;
        private readonly Dictionary<Type, Dictionary<string, ITemplate>> _byType = new Dictionary<Type, Dictionary<string, ITemplate>>();

        public SharedTemplates(string directory)
        {
            _directory = directory;
        }

        public T FindTemplateFromCache<T>(string templateId) where T : class, ITemplate
        {
            ITemplate template;
            return templateId != null && All<T>().TryGetValue(templateId, out template) ? (T)template : null;
        }

        public Dictionary<string, ITemplate> All<T>() where T : ITemplate
        {
            lock (_byType)
            {
                Dictionary<string, ITemplate> templates;
                if (_byType.TryGetValue(typeof(T), out templates))
                    return templates;
                templates = new Dictionary<string, ITemplate>();
                var path = Path.Combine(_directory ?? string.Empty, TemplateLoader.GetDataFileNameOfTemplate(typeof(T)) + ".xml");
                if (File.Exists(path))
                    foreach (var node in new NanoXMLDocument(File.ReadAllText(path)).RootNode.SubNodes)
                    {
                        var template = TemplateLoader.GetTemplateReadDelegate(typeof(T))(node);
                        templates[template.Id] = template;
                    }
                return _byType[typeof(T)] = templates;
            }
        }
    }

    /// <summary>A server entity shown to the shared operators, which take client entities only (IsClientEntity).</summary>
    public class SharedEntityView<T> : DispatchProxy where T : class
    {
        private object _entity;

        public static T Of(object entity)
        {
            var view = Create<T, SharedEntityView<T>>();
            ((SharedEntityView<T>)(object)view)._entity = entity;
            return view;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            if (method.Name == "get_IsClientEntity")
                return true;
            try
            {
                return method.Invoke(_entity, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }

    public sealed partial class World
    {
        private SharedTemplates _sharedTemplates;

        /// <summary>Reads the templates of the shared operators and their level tables (PlayerLevelUp.xml, PokemonLevelUp.xml).</summary>
        private void InitSharedRules()
        {
            _sharedTemplates = new SharedTemplates(Templates.Directory);
            PlayerConfig.SetPlayerConfig(_sharedTemplates.All<PlayerLevelUpTemplate>().Values.Cast<PlayerLevelUpTemplate>().ToList());
            PokemonConfig.SetPokemonConfig(_sharedTemplates.All<PokemonLevelUpTemplate>().Values.Cast<PokemonLevelUpTemplate>().ToList());
        }

        /// <summary>
        /// Gives the shared operators (static: what else runs in the process may have set them) this world's templates
        /// and core setting (World.xml's).
        /// </summary>
        private void UseSharedRules()
        {
            OperatorBase.TemplateManager = _sharedTemplates;
            OperatorBase.CoreSetting = NewCoreSetting(null);
        }

        public PlayerOperator PlayerOperator(PlayerEntity entity)
        {
            UseSharedRules();
            return new PlayerOperator(SharedEntityView<IPlayerEntity>.Of(entity), SharedEntityView<IBasePlayerEntity>.Of(entity));
        }

        public ItemOperator ItemOperator(PlayerEntity entity)
        {
            UseSharedRules();
            return new ItemOperator(SharedEntityView<IItemInventoryEntity>.Of(entity.ItemInventory));
        }

        public PlayerEquipmentInventoryOperator<PlayerEquipmentEntity> PlayerEquipmentInventoryOperator(PlayerEntity entity)
        {
            UseSharedRules();
            return new PlayerEquipmentInventoryOperator<PlayerEquipmentEntity>(
                SharedEntityView<IPlayerEquipmentInventoryEntity<PlayerEquipmentEntity>>.Of(entity.PlayerEquipmentInventory));
        }

        public PokemonOperator PokemonOperator(PokemonEntity pokemon)
        {
            UseSharedRules();
            return new PokemonOperator(SharedEntityView<IPokemonEntity>.Of(pokemon));
        }

        /// <summary>
        /// Experience for the player, levelled up by the shared PlayerOperator (as the client does with the AddExp it is
        /// told); what a response carries of it.
        /// </summary>
        public ExpAndLevel GivePlayerExp(PlayerState player, uint exp)
        {
            uint detaExp;
            byte detaLevel;
            int detaFightPoint;
            PlayerOperator(player.Entity).IncreasePlayerExperince(exp, out detaExp, out detaLevel, out detaFightPoint);
            Recount(player);
            return new ExpAndLevel { AddExp = exp, Exp = player.Entity.Exp, Level = player.Entity.Level, AddLevel = detaLevel };
        }

        /// <summary>Experience for a pokemon, levelled up (up to the player's level) by the shared PokemonOperator.</summary>
        public PokemonExpAndLevel GivePokemonExp(PlayerState player, PokemonEntity pokemon, uint exp)
        {
            int detaFightPoint, detaDefenseFightPoint;
            uint detaExp;
            byte detaLevel;
            var fightPoint = pokemon.PokemonFightPoint;
            PokemonOperator(pokemon).IncreaseExperience(player.Entity, exp, PlayerOperator(player.Entity), out detaFightPoint,
                out detaDefenseFightPoint, out detaExp, out detaLevel);
            Recount(player);
            return new PokemonExpAndLevel
            {
                AddExp = exp, Exp = pokemon.Exp, Level = pokemon.Level, AddLevel = detaLevel,
                FightPoint = pokemon.PokemonFightPoint, DetaFightPoint = (int)(pokemon.PokemonFightPoint - fightPoint)
            };
        }

        /// <summary>
        /// What the world derives from what a player has, called whenever pokemons, levels, equipment or the team
        /// change. The gallery: the templates of the pokemons it has (once owned, kept), counted by Gallery.xml rows.
        /// The fight points as the shared rules compute them (FightPointUtility): each pokemon's from its level's
        /// attributes and skills, the player's from the attributes its levels gave (PlayerLevelUp.xml), its equipment
        /// and skills, the team's as the sum of its pokemons'.
        /// </summary>
        public void Recount(PlayerState player)
        {
            var entity = player.Entity;
            player.OwnedPokemons.UnionWith(entity.PokemonInventoryEntity.Pokemons.Values.Select(pokemon => pokemon.TemplateId));
            entity.GalleryPokemonCount = (uint)Templates.Rows("Gallery").Count(row => player.OwnedPokemons.Contains(row.Get("pokemontemplateid")));
            foreach (var pokemon in entity.PokemonInventoryEntity.Pokemons.Values)
            {
                var pokemonOperator = PokemonOperator(pokemon);
                pokemonOperator.GetFightPoint(pokemonOperator.CalculatePokemonFightAttribute(pokemon.Level));
            }
            var attribute = new PokemonAttribute();
            Action<double, double, double, double, double, double> add = (hp, attack, defense, spAtk, spDef, speed) =>
            {
                attribute.Hp += (uint)hp; attribute.Attack += (uint)attack; attribute.Defense += (uint)defense;
                attribute.SpAtk += (uint)spAtk; attribute.SpDef += (uint)spDef; attribute.Speed += (uint)speed;
            };
            foreach (var level in _sharedTemplates.All<PlayerLevelUpTemplate>().Values.Cast<PlayerLevelUpTemplate>())
                if (level.Level < entity.Level)
                    add(level.Hp, level.Attack, level.Defense, level.SpAtk, level.SpDef, level.Speed);
            foreach (var equipment in entity.PlayerEquipments.Values)
            {
                var total = PlayerEquipmentUtility.GetPlayerEquipmentTotalAttribute(equipment);
                add(total.Hp, total.Attack, total.Defense, total.SpAtk, total.SpDef, total.Speed);
                attribute.Critical += total.Critical;
                attribute.AvoidCritical += total.AvoidCritical;
            }
            entity.PlayerAttribute = attribute;
            entity.PlayerFightPoint = FightPointUtility.CalculatePlayerFightPoint(attribute, entity.PlayerSkills);
            entity.FightPoint = (uint)entity.FightPokemons.Sum(id =>
            {
                PokemonEntity pokemon;
                return entity.PokemonInventoryEntity.Pokemons.TryGetValue(id, out pokemon) ? pokemon.PokemonFightPoint : 0;
            });
        }
    }
}
