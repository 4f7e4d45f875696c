// Part of the game server stand-in: the player's pokemons (depot bag, wonder-trade lock, attack queue, effort
// training, evolution, skills, experience potions) and the gallery.
using System;
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Dalnolio.Utilities;

namespace Stubs.GameServer
{
    public static class PokemonCommands
    {
        /// <summary>The game-money training result the player has not accepted yet, by pokemon.</summary>
        private static readonly Dictionary<Guid, PokemonAttributeChanges> PendingTrain = new Dictionary<Guid, PokemonAttributeChanges>();

        public static void Register(CommandTable table)
        {
            table.Add(CommandCodes.ExpandBag, ExpandBag);
            table.Add(CommandCodes.LockForWonder, context => Lock(context, true));
            table.Add(CommandCodes.UnLockForWonder, context => Lock(context, false));
            table.Add(CommandCodes.WonderTradePokemon, WonderTrade);
            table.Add(CommandCodes.AddPokemonIntoAttackQueue, AddToAttackQueue);
            table.Add(CommandCodes.ChangePokemonInAttackQueue, ChangeInAttackQueue);
            table.Add(CommandCodes.CRefreshEffortByGameMoney, TrainByGameMoney);
            table.Add(CommandCodes.AcceptRefreshEffortResult, AcceptTrain);
            table.Add(CommandCodes.RefreshEffortByRealMoney, TrainByRealMoney);
            table.Add(CommandCodes.EvolvePokemon, Evolve);
            table.Add(CommandCodes.LevelUpSkill, LevelUpSkill);
            table.Add(CommandCodes.EatExpPotion, EatExpPotion);
            table.Add(CommandCodes.GetGallery, GetGallery);
        }

        private static PokemonEntity FindPokemon(PlayerState player, Guid id)
        {
            PokemonEntity pokemon;
            return player != null && player.Entity.PokemonInventoryEntity.Pokemons.TryGetValue(id, out pokemon) ? pokemon : null;
        }

        /// <summary>The bag grows to the PokemonBagExpand row's limit for its real money.</summary>
        private static ResponseBodyBase ExpandBag(CommandContext context)
        {
            var player = context.Player;
            if (player == null) return CommandContext.Fail<ExpandBagResponse>(GameErrorCode.PlayerNotFound);
            var inventory = player.Entity.PokemonInventoryEntity;
            var row = context.World.Templates.Find("PokemonBagExpand", inventory.PokemonBagExpandId);
            if (row == null) return CommandContext.Fail<ExpandBagResponse>(GameErrorCode.ExpandPokemonBagAlreadyExceedTopLimit);
            player.Entity.RealMoney -= (uint)row.GetInt64("consumerealmoney");
            inventory.PokemonBagCellCount = (ushort)row.GetInt32("bagtoplimit");
            inventory.PokemonBagExpandId = row.Get("nextid", string.Empty);
            return new ExpandBagResponse { Result = GameErrorCode.Success, RealMoney = player.Entity.RealMoney, BagCellCount = (ushort)inventory.PokemonBagCellCount };
        }

        private static ResponseBodyBase Lock(CommandContext context, bool forbidden)
        {
            var request = context.RequestAs<SimpleGuidRequest>();
            var pokemon = request == null ? null : FindPokemon(context.Player, request.Id);
            if (pokemon == null) return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.PokemonNotFound);
            pokemon.ForbiddenWonder = forbidden;
            return new ErrorCodeResponse { Result = GameErrorCode.Success };
        }

        /// <summary>
        /// The consumed pokemons go; the new one (level 1) is drawn from the PokemonWonderTrade.xml row of their rarity
        /// (its list holds pokemons of the next rarity).
        /// </summary>
        private static ResponseBodyBase WonderTrade(CommandContext context)
        {
            var request = context.RequestAs<SimpleGuidListRequest>();
            var first = request == null || request.Ids == null || request.Ids.Count == 0 ? null : FindPokemon(context.Player, request.Ids[0]);
            var template = first == null ? null : context.World.Templates.Find("Pokemon", first.TemplateId);
            var rarity = template == null ? 0 : template.GetInt32("rarity");
            var row = context.World.Templates.Rows("PokemonWonderTrade").FirstOrDefault(r => r.GetInt32("rarity") == rarity);
            var pokemons = row == null ? new string[0] : row.Get("tradepokemonsstr", string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (pokemons.Length == 0) return CommandContext.Fail<WonderTradePokemonResponse>(GameErrorCode.WonderTradeConsumptionNotMatched);
            var entity = context.Player.Entity;
            context.World.Recount(context.Player);
            foreach (var id in request.Ids)
                if (entity.PokemonInventoryEntity.Pokemons.Remove(id))
                    entity.PokemonCount--;
            var pokemon = context.World.AddNewPokemon(entity, pokemons[context.World.Random.Next(pokemons.Length)].Trim(), 1);
            return new WonderTradePokemonResponse { Result = GameErrorCode.Success, Pokemon = pokemon };
        }

        private static ResponseBodyBase AddToAttackQueue(CommandContext context)
        {
            var request = context.RequestAs<AddPokemonIntoAttckQueueRequest>();
            var pokemon = request == null ? null : FindPokemon(context.Player, request.PokemonId);
            if (pokemon == null) return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.PokemonNotFound);
            context.Player.Entity.FightPokemons.Add(pokemon.Id);
            context.World.Recount(context.Player);
            return new ErrorCodeResponse { Result = GameErrorCode.Success };
        }

        private static ResponseBodyBase ChangeInAttackQueue(CommandContext context)
        {
            var request = context.RequestAs<ChangePokemonInAttackQueueRequest>();
            var pokemon = request == null ? null : FindPokemon(context.Player, request.NewPokemonId);
            if (pokemon == null || request.Slot >= context.Player.Entity.FightPokemons.Count)
                return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.PokemonNotFound);
            context.Player.Entity.FightPokemons[request.Slot] = pokemon.Id;
            context.World.Recount(context.Player);
            return new ErrorCodeResponse { Result = GameErrorCode.Success };
        }

        /// <summary>A training's effort changes: each attribute moves by -3..+5, staying within 0..max.</summary>
        private static PokemonAttributeChanges NewChanges(World world, PokemonEntity pokemon, int count, uint max)
        {
            var e = pokemon.EffortAttributes ?? new PokemonAttribute();
            var changes = new PokemonAttributeChanges();
            Func<uint, int, int> step = (value, delta) =>
            {
                return Math.Max(-(int)value, Math.Min((int)max - (int)value, delta + world.Random.Next(-3, 6)));
            };
            for (var i = 0; i < count; i++)
            {
                changes.Hp = step(e.Hp, changes.Hp);
                changes.Attack = step(e.Attack, changes.Attack);
                changes.Defense = step(e.Defense, changes.Defense);
                changes.SpAtk = step(e.SpAtk, changes.SpAtk);
                changes.SpDef = step(e.SpDef, changes.SpDef);
                changes.Speed = step(e.Speed, changes.Speed);
            }
            return changes;
        }

        private static void ApplyChanges(PokemonEntity pokemon, PokemonAttributeChanges changes)
        {
            var e = pokemon.EffortAttributes ?? new PokemonAttribute();
            Func<uint, int, uint> add = (value, delta) => (uint)Math.Max(0, (long)value + delta);
            e.Hp = add(e.Hp, changes.Hp);
            e.Attack = add(e.Attack, changes.Attack);
            e.Defense = add(e.Defense, changes.Defense);
            e.SpAtk = add(e.SpAtk, changes.SpAtk);
            e.SpDef = add(e.SpDef, changes.SpDef);
            e.Speed = add(e.Speed, changes.Speed);
            pokemon.EffortAttributes = e;
        }

        private static ResponseBodyBase TrainByGameMoney(CommandContext context)
        {
            var request = context.RequestAs<SimpleGuidRequest>();
            var pokemon = request == null ? null : FindPokemon(context.Player, request.Id);
            if (pokemon == null) return CommandContext.Fail<CRefreshEffortByGameMoneyResponse>(GameErrorCode.PokemonNotFound);
            var setting = context.World.NewCoreSetting(null);
            var cost = setting.GameMoneyForRefreshEffort;
            context.Player.Entity.GameMoney -= cost;
            var changes = NewChanges(context.World, pokemon, 1, setting.MaxEffortAttribute);
            lock (PendingTrain) PendingTrain[pokemon.Id] = changes;
            return new CRefreshEffortByGameMoneyResponse
            {
                Result = GameErrorCode.Success, Changes = changes, GameMoney = context.Player.Entity.GameMoney, DetaGameMoney = -(long)cost
            };
        }

        private static ResponseBodyBase AcceptTrain(CommandContext context)
        {
            var request = context.RequestAs<SimpleGuidRequest>();
            var pokemon = request == null ? null : FindPokemon(context.Player, request.Id);
            PokemonAttributeChanges changes = null;
            if (pokemon != null)
                lock (PendingTrain)
                    if (PendingTrain.TryGetValue(pokemon.Id, out changes)) PendingTrain.Remove(pokemon.Id);
            if (changes == null) return CommandContext.Fail<PokemonAttributeResponse>(GameErrorCode.PokemonNotFound);
            ApplyChanges(pokemon, changes);
            context.World.Recount(context.Player);
            return new PokemonAttributeResponse
            {
                Result = GameErrorCode.Success, PokemonAttribute = pokemon.EffortAttributes,
                PokemonFightPoint = pokemon.PokemonFightPoint, PlayerFightPoint = context.Player.Entity.FightPoint,
                GameMoney = context.Player.Entity.GameMoney
            };
        }

        /// <summary>Real-money training is kept at once (the client accepts it without asking).</summary>
        private static ResponseBodyBase TrainByRealMoney(CommandContext context)
        {
            var request = context.RequestAs<RefreshEffortByRealMoneyRequest>();
            var pokemon = request == null ? null : FindPokemon(context.Player, request.PokemonId);
            if (pokemon == null || request.RefreshCount < 1) return CommandContext.Fail<RefreshEffortByRealMoneyResponse>(GameErrorCode.PokemonNotFound);
            var setting = context.World.NewCoreSetting(null);
            var cost = setting.RealMoneyForRefreshEffort * (uint)request.RefreshCount;
            context.Player.Entity.RealMoney -= cost;
            var changes = NewChanges(context.World, pokemon, request.RefreshCount, setting.MaxEffortAttribute);
            ApplyChanges(pokemon, changes);
            context.World.Recount(context.Player);
            return new RefreshEffortByRealMoneyResponse
            {
                Result = GameErrorCode.Success, Changes = changes, PokemonAttribute = pokemon.EffortAttributes,
                PokemonFightPoint = pokemon.PokemonFightPoint, PlayerFightPoint = context.Player.Entity.FightPoint,
                RealMoney = context.Player.Entity.RealMoney, DetaRealMoney = -(int)cost
            };
        }

        /// <summary>
        /// The pokemon becomes its template's evolveid, as the shared PokemonOperator allows and charges it: the
        /// consumed pokemons, money and the template's EvolveItems go.
        /// </summary>
        private static ResponseBodyBase Evolve(CommandContext context)
        {
            var request = context.RequestAs<EvolvePokemonRequest>();
            var pokemon = request == null ? null : FindPokemon(context.Player, request.EvolvePokemonId);
            var template = pokemon == null ? null : context.World.Templates.Find("Pokemon", pokemon.TemplateId);
            if (template == null || string.IsNullOrEmpty(template.Get("evolveid")))
                return CommandContext.Fail<EvolveResponse>(GameErrorCode.PokemonNoEvolve);
            var entity = context.Player.Entity;
            context.World.Recount(context.Player);
            var consumed = (request.ConsumePokemonIds ?? new List<Guid>()).ConvertAll(id => FindPokemon(context.Player, id));
            if (consumed.Contains(null))
                return CommandContext.Fail<EvolveResponse>(GameErrorCode.PokemonNotFound);
            var pokemonOperator = context.World.PokemonOperator(pokemon);
            var playerOperator = context.World.PlayerOperator(entity);
            var items = SharedEntityView<IItemInventoryEntity>.Of(entity.ItemInventory);
            var inventory = SharedEntityView<IPokemonInventoryEntity<PokemonEntity>>.Of(entity.PokemonInventoryEntity);
            var error = pokemonOperator.CanEvolve(playerOperator, consumed, items, inventory, DateTime.Now);
            if (error != GameErrorCode.Success)
                return CommandContext.Fail<EvolveResponse>(error);
            pokemonOperator.EvolveUseResource(playerOperator, consumed, items, inventory);
            pokemon.TemplateId = template.Get("evolveid");
            context.World.Recount(context.Player);
            return new EvolveResponse
            {
                Result = GameErrorCode.Success, PokeTemplateId = pokemon.TemplateId, PokemonFightPoint = pokemon.PokemonFightPoint,
                GameMoney = entity.GameMoney, PlayerFightPoint = entity.FightPoint
            };
        }

        /// <summary>
        /// A skill slot goes one level up (an unlearnt slot counts as level 1) as the shared PokemonOperator allows and
        /// charges it (game money and skill book); it succeeds at the level's success rate.
        /// </summary>
        private static ResponseBodyBase LevelUpSkill(CommandContext context)
        {
            var request = context.RequestAs<LearnOrLevelUpSkillRequest>();
            var pokemon = request == null ? null : FindPokemon(context.Player, request.PokemonId);
            if (pokemon == null) return CommandContext.Fail<LevelUpSkillResponse>(GameErrorCode.PokemonNotFound);
            var pokemonOperator = context.World.PokemonOperator(pokemon);
            var playerOperator = context.World.PlayerOperator(context.Player.Entity);
            var items = context.Player.Entity.ItemInventory;
            var error = pokemonOperator.CanLevelUpSkill(request.SlotKey, items, playerOperator, DateTime.Now);
            if (error != GameErrorCode.Success) return CommandContext.Fail<LevelUpSkillResponse>(error);
            KeyValuePair<string, int> consumed;
            float successRate;
            pokemonOperator.LevelUpSkillConsume(request.SlotKey, items, playerOperator, out consumed, out successRate);
            var success = context.World.Random.NextDouble() < successRate;
            byte levelUp;
            if (success) pokemonOperator.LevelUpSkillOnSuccess(request.SlotKey, out levelUp);
            context.World.Recount(context.Player);
            return new LevelUpSkillResponse { Result = GameErrorCode.Success, Success = success };
        }

        /// <summary>The potions eaten as the shared PokemonOperator allows it: taken from the items, their experience levelling the pokemon up.</summary>
        private static ResponseBodyBase EatExpPotion(CommandContext context)
        {
            var request = context.RequestAs<EatExpPotionRequest>();
            var pokemon = request == null ? null : FindPokemon(context.Player, request.Id);
            if (pokemon == null) return CommandContext.Fail<EatExpPotionResponse>(GameErrorCode.PokemonNotFound);
            var items = context.Player.Entity.ItemInventory;
            var pokemonOperator = context.World.PokemonOperator(pokemon);
            foreach (var potion in request.ExpPotions ?? new Dictionary<string, int>())
            {
                var error = pokemonOperator.CanEatExperiencePotion(context.Player.Entity, potion.Key, items, potion.Value, DateTime.Now);
                if (error != GameErrorCode.Success) return CommandContext.Fail<EatExpPotionResponse>(error);
                int detaPlayerFightPoint, detaPlayerDefenseFightPoint, detaExp;
                byte detaLevel;
                pokemonOperator.EatExperiencePotion(context.World.PlayerOperator(context.Player.Entity), potion.Key, items,
                    out detaPlayerFightPoint, out detaPlayerDefenseFightPoint, out detaExp, out detaLevel, potion.Value);
            }
            context.World.Recount(context.Player);
            return new EatExpPotionResponse
            {
                Result = GameErrorCode.Success, PokemonFightPoint = pokemon.PokemonFightPoint, PokemonLevel = pokemon.Level,
                PokemonExp = pokemon.Exp, PlayerFightPoint = context.Player.Entity.FightPoint
            };
        }

        /// <summary>The gallery flags: the serial numbers of the gallery rows whose pokemon the player owns or has owned.</summary>
        private static ResponseBodyBase GetGallery(CommandContext context)
        {
            var player = context.Player;
            if (player == null) return CommandContext.Fail<GetGalleryResponse>(GameErrorCode.PlayerNotFound);
            context.World.Recount(player);
            var owned = player.OwnedPokemons;
            var flags = new BigFlags((int)context.World.NewCoreSetting(null).GalleryCount + 1);
            foreach (var row in context.World.Templates.Rows("Gallery"))
                if (owned.Contains(row.Get("pokemontemplateid")))
                    flags.SetFlag(row.GetInt32("serialnumber"));
            return new GetGalleryResponse { Result = GameErrorCode.Success, Gallery = GalleryEntity.CreateGalleryEntity(flags) };
        }
    }
}
