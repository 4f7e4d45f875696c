// Part of the game server stand-in: the player's equipment (equip, remove, replace, auto dress, level up, refresh,
// fusion, forge, jewels, relics) and player skills. The client's PlayerEquipmentOperations and the shared operators
// check and compute; the stand-in answers Success and keeps where each equipment is (bag or worn).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Stubs.GameServer
{
    /// <summary>
    /// Maps equipment, jewel, relic, forge and skill request codes to handlers, and add and replace
    /// share one handler. Most handlers get the player through PlayerOf, find the equipment in the
    /// bag or among worn parts, let a shared operator check the request and then apply it, and call
    /// World.Recount. Wearing moves an equipment from the bag's Equipments to PlayerEquipments
    /// under its part and sets IsEquipped, and taking off does the reverse. The bag holds the forge
    /// state: ForgeResponse fills empty ForgeRandomAttributes from a freshly made equipment, and
    /// NextForgeTemplate steps to the next id of the level's normalforgestr, wrapping round, and
    /// clears them.
    /// </summary>
    public static class PlayerEquipmentCommands
    {
        /// <summary>Jewel positions of an equipment (0: drilled with game money, 1-3: with the hammers).</summary>
        private const byte JewelPositionCount = 4;

        public static void Register(CommandTable table)
        {
            table.Add(CommandCodes.AddPlayerEquipmentRequest, AddPlayerEquipment);
            table.Add(CommandCodes.ReplacePlayerEquipmentRequest, AddPlayerEquipment);
            table.Add(CommandCodes.RemovePlayerEquipmentRequest, RemovePlayerEquipment);
            table.Add(CommandCodes.FastChangePlayerEquipment, FastChangePlayerEquipment);
            table.Add(CommandCodes.LevelUpPlayerEquipmentRequest, LevelUpPlayerEquipment);
            table.Add(CommandCodes.FusionPlayerEquipmentRequest, FusionPlayerEquipment);
            table.Add(CommandCodes.RefreshPlatePlayerEquipmentRequest, RefreshPlayerEquipment);
            table.Add(CommandCodes.GetForgePlayerEquipmentRequest, GetForgePlayerEquipment);
            table.Add(CommandCodes.RefreshForgePlayerEquipmentRequest, RefreshForgePlayerEquipment);
            table.Add(CommandCodes.ForgePlayerEquipmentRequest, ForgePlayerEquipment);
            table.Add(CommandCodes.GetArenaInfoRequest, GetArenaInfoForHonor);
            table.Add(CommandCodes.HonorForgePlayerEquipmentRequest, HonorForgePlayerEquipment);
            table.Add(CommandCodes.LevelUpRelicPlayerEquipmentRequest, LevelUpRelic);
            table.Add(CommandCodes.InheritRelicPlayerEquipmentRequest, InheritRelic);
            table.Add(CommandCodes.DrillPlayerEquipmentRequest, DrillPlayerEquipment);
            table.Add(CommandCodes.InlayJewelPlayerEquipmentRequest, InlayJewel);
            table.Add(CommandCodes.DigoutJewelPlayerEquipmentRequest, DigoutJewel);
            table.Add(CommandCodes.LevelUpEquippedJewelRequest, LevelUpEquippedJewel);
            table.Add(CommandCodes.LevelUpJewelRequest, LevelUpJewel);
            table.Add(CommandCodes.DisassembleJewelRequest, DisassembleJewel);
            table.Add(CommandCodes.ExpandPlayerEquipmentBag, ExpandPlayerEquipmentBag);
            table.Add(CommandCodes.LearnSkill, LearnPlayerSkill);
            table.Add(CommandCodes.LevelUpPlayerSkill, LevelUpPlayerSkill);
        }

        /// <summary>What a new player wears: the Player.xml row's initplayerequipment (the bag is World.xml's NewPlayer, BackpackCommands).</summary>
        internal static void WearNewPlayerEquipment(World world, PlayerEntity entity, TemplateRow template)
        {
            var worn = template.Get("initplayerequipment");
            if (!string.IsNullOrEmpty(worn))
            {
                var equipment = NewEquipment(world, worn);
                if (equipment != null)
                {
                    equipment.IsEquipped = true;
                    entity.PlayerEquipments[Part(world, worn)] = equipment;
                }
            }
        }

        /// <summary>A new equipment of the PlayerEquipment.xml row: its fixed attributes, randomattributecount of its random ones drawn, each within its limits, closed jewel positions.</summary>
        internal static PlayerEquipmentEntity NewEquipment(World world, string templateId)
        {
            var element = EquipmentElement(world, templateId);
            if (element == null)
            {
                world.Warn("PlayerEquipment.xml has no {0}", templateId);
                return null;
            }
            var equipment = PlayerEquipmentEntity.CreateForNet();
            equipment.Id = Guid.NewGuid();
            equipment.TemplateId = templateId;
            var fixedAttributes = element["FixedAttributes"];
            if (fixedAttributes != null)
            {
                foreach (XmlAttribute attribute in fixedAttributes.Attributes)
                {
                    FightAttributeTypes type;
                    ushort value;
                    if (Enum.TryParse(attribute.Name, true, out type) && ushort.TryParse(attribute.Value, out value) && value > 0)
                        equipment.FixedAttributes[type] = new PlayerEquipmentAttribute { Type = type, BaseAttributeValue = value };
                }
            }
            var randomAttributes = element["RandomAttributes"];
            var count = int.Parse(element.GetAttribute("randomattributecount") == string.Empty ? "0" : element.GetAttribute("randomattributecount"), CultureInfo.InvariantCulture);
            if (randomAttributes != null)
            {
                foreach (var item in world.DrawDistinct(randomAttributes.ChildNodes.OfType<XmlElement>(), count))
                {
                    FightAttributeTypes type;
                    if (Enum.TryParse(item.GetAttribute("attributetype"), true, out type))
                        equipment.RandomAttributes[type] = new PlayerEquipmentAttribute { Type = type, BaseAttributeValue = DrawAttribute(world, item) };
                }
            }
            for (byte position = 0; position < JewelPositionCount; position++)
                equipment.JewelList[position] = new PlayerEquipmentJewelInfo { Position = position, IsOpened = false, JewelItemId = string.Empty };
            equipment.BaseFightPoint = PlayerEquipmentUtility.CalculateBaseFightPoint(equipment);
            return equipment;
        }

        private static XmlElement EquipmentElement(World world, string templateId)
        {
            var row = world.Templates.Find("PlayerEquipment", templateId);
            return row == null ? null : row.Element;
        }

        private static PlayerEquipmentPart Part(World world, string templateId)
        {
            var row = world.Templates.Find("PlayerEquipment", templateId);
            PlayerEquipmentPart part;
            return row != null && Enum.TryParse(row.Get("part"), true, out part) ? part : PlayerEquipmentPart.None;
        }

        /// <summary>The player's equipment of that id, in the bag or worn (null if none).</summary>
        internal static PlayerEquipmentEntity FindEquipment(PlayerEntity entity, Guid id)
        {
            PlayerEquipmentEntity equipment;
            if (entity.PlayerEquipmentInventory.Equipments.TryGetValue(id, out equipment))
                return equipment;
            foreach (var worn in entity.PlayerEquipments.Values)
                if (worn.Id == id)
                    return worn;
            return null;
        }

        /// <summary>Wears the bag's equipment at the part; what was worn there goes to the bag.</summary>
        private static void Wear(PlayerEntity entity, PlayerEquipmentPart part, PlayerEquipmentEntity equipment)
        {
            PlayerEquipmentEntity old;
            if (entity.PlayerEquipments.TryGetValue(part, out old) && old.Id != equipment.Id)
                TakeOff(entity, part);
            entity.PlayerEquipmentInventory.Equipments.Remove(equipment.Id);
            equipment.IsEquipped = true;
            entity.PlayerEquipments[part] = equipment;
        }

        private static void TakeOff(PlayerEntity entity, PlayerEquipmentPart part)
        {
            PlayerEquipmentEntity old;
            if (!entity.PlayerEquipments.TryGetValue(part, out old))
                return;
            entity.PlayerEquipments.Remove(part);
            old.IsEquipped = false;
            entity.PlayerEquipmentInventory.Equipments[old.Id] = old;
        }

        private static PlayerState PlayerOf(CommandContext context)
        {
            return context.RequireAccount() ? context.Player : null;
        }

        /// <summary>Add and replace: the equipment of the request worn at its part (CanNotFindPlayerEquipment if the player has none of that id).</summary>
        private static ResponseBodyBase AddPlayerEquipment(CommandContext context)
        {
            var player = PlayerOf(context);
            if (player == null)
                return context.Account == null ? null : CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.PlayerNotFound);
            var request = context.RequestAs<AddOrChangePlayerEquipmentRequest>();
            var equipment = request == null ? null : FindEquipment(player.Entity, request.NewPlayerEquipment);
            if (equipment == null)
                return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.CanNotFindPlayerEquipment);
            Wear(player.Entity, request.Part, equipment);
            context.World.Recount(player);
            return new ErrorCodeResponse { Result = GameErrorCode.Success };
        }

        private static ResponseBodyBase RemovePlayerEquipment(CommandContext context)
        {
            var player = PlayerOf(context);
            if (player == null)
                return context.Account == null ? null : CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.PlayerNotFound);
            var request = context.RequestAs<RemovePlayerEquipmentRequest>();
            if (request == null || !player.Entity.PlayerEquipments.ContainsKey(request.Part))
                return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.CanNotFindEquipment);
            TakeOff(player.Entity, request.Part);
            context.World.Recount(player);
            return new ErrorCodeResponse { Result = GameErrorCode.Success };
        }

        /// <summary>
        /// Auto dress (and a single replace): each new equipment worn at its part, the jewels moved over where asked (its
        /// holes drilled for hammers, gold or diamonds), as the shared FastChangePlayerEquipmentOperator allows and does it.
        /// </summary>
        private static ResponseBodyBase FastChangePlayerEquipment(CommandContext context)
        {
            var player = PlayerOf(context);
            if (player == null)
                return context.Account == null ? null : CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.PlayerNotFound);
            var request = context.RequestAs<FastChangePlayerEquipmentRequest>();
            if (request == null || request.PlayerEquipmentInfos == null)
                return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.ArgumentInvalid);
            var infos = new List<FastChangePlayerEquipmentInfo<PlayerEquipmentEntity>>();
            foreach (var info in request.PlayerEquipmentInfos)
            {
                var equipment = FindEquipment(player.Entity, info.NewPlayerEquipment);
                if (equipment == null)
                    return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.CanNotFindPlayerEquipment);
                var old = info.OldPlayerEquipment == Guid.Empty ? null : FindEquipment(player.Entity, info.OldPlayerEquipment);
                // an empty part comes flagged IsSwapJewel; the client's own list holds false for it
                infos.Add(new FastChangePlayerEquipmentInfo<PlayerEquipmentEntity>(equipment, old, old != null && info.IsSwapJewel));
            }
            var changeOperator = new FastChangePlayerEquipmentOperator<PlayerEquipmentEntity>(context.World.PlayerOperator(player.Entity), infos);
            var error = changeOperator.CheckCanChangeEquipment(player.Entity.ItemInventory);
            if (error != GameErrorCode.Success)
                return CommandContext.Fail<ErrorCodeResponse>(error);
            int deltaFightPoint;
            changeOperator.ChangeEquipment(player.Entity.PlayerEquipmentInventory, player.Entity.ItemInventory, out deltaFightPoint);
            context.World.Recount(player);
            return new ErrorCodeResponse { Result = GameErrorCode.Success };
        }

        /// <summary>Level up: as the shared PlayerEquipmentOperator allows and does it (its game money and material taken).</summary>
        private static ResponseBodyBase LevelUpPlayerEquipment(CommandContext context)
        {
            var player = PlayerOf(context);
            if (player == null)
                return context.Account == null ? null : CommandContext.Fail<LevelUpPlayerEquipmentResponse>(GameErrorCode.PlayerNotFound);
            var request = context.RequestAs<SimpleGuidRequest>();
            var equipment = request == null ? null : FindEquipment(player.Entity, request.Id);
            if (equipment == null)
                return CommandContext.Fail<LevelUpPlayerEquipmentResponse>(GameErrorCode.CanNotFindPlayerEquipment);
            var playerOperator = context.World.PlayerOperator(player.Entity);
            var equipmentOperator = new PlayerEquipmentOperator(equipment);
            var error = equipmentOperator.CheckCanLevelUpPlayerEquipment(playerOperator, player.Entity.ItemInventory);
            if (error != GameErrorCode.Success)
                return CommandContext.Fail<LevelUpPlayerEquipmentResponse>(error);
            int deltaFightPoint;
            equipmentOperator.LevelUpPlayerEquipment(playerOperator, player.Entity.ItemInventory, out deltaFightPoint);
            context.World.Recount(player);
            return new LevelUpPlayerEquipmentResponse { Result = GameErrorCode.Success, GameMoney = player.Entity.GameMoney, EnhanceFightPoint = equipment.EnhanceFightPoint };
        }

        /// <summary>Learn: the skill of the request at level 1, as the shared PlayerOperator allows and charges it.</summary>
        private static ResponseBodyBase LearnPlayerSkill(CommandContext context)
        {
            var player = PlayerOf(context);
            if (player == null)
                return context.Account == null ? null : CommandContext.Fail<SimpleGameMoneyResponse>(GameErrorCode.PlayerNotFound);
            var request = context.RequestAs<SimpleStringRequest>();
            if (request == null || string.IsNullOrEmpty(request.Name))
                return CommandContext.Fail<SimpleGameMoneyResponse>(GameErrorCode.ArgumentInvalid);
            var playerOperator = context.World.PlayerOperator(player.Entity);
            ulong consumeGameMoney;
            var error = playerOperator.CanLearnPlayerSkill(request.Name, out consumeGameMoney);
            if (error != GameErrorCode.Success)
                return CommandContext.Fail<SimpleGameMoneyResponse>(error);
            playerOperator.LearnPlayerSkill(request.Name, consumeGameMoney);
            context.World.Recount(player);
            return new SimpleGameMoneyResponse { Result = GameErrorCode.Success, GameMoney = player.Entity.GameMoney };
        }

        /// <summary>Level up: the skill of the request up to the level it asks, each level as the shared PlayerOperator allows and charges it.</summary>
        private static ResponseBodyBase LevelUpPlayerSkill(CommandContext context)
        {
            var player = PlayerOf(context);
            if (player == null)
                return context.Account == null ? null : CommandContext.Fail<LevelUpPlayerSkillResponse>(GameErrorCode.PlayerNotFound);
            var request = context.RequestAs<LevelUpPlayerSkillRequest>();
            if (request == null || string.IsNullOrEmpty(request.SkillName))
                return CommandContext.Fail<LevelUpPlayerSkillResponse>(GameErrorCode.ArgumentInvalid);
            var playerOperator = context.World.PlayerOperator(player.Entity);
            while (!player.Entity.PlayerSkills.ContainsKey(request.SkillName) || player.Entity.PlayerSkills[request.SkillName] < request.RearchLevel)
            {
                ulong consumeGameMoney;
                var error = playerOperator.CanLevelUpPlayerSkill(request.SkillName, out consumeGameMoney);
                if (error != GameErrorCode.Success)
                    return CommandContext.Fail<LevelUpPlayerSkillResponse>(error);
                playerOperator.LevelUpPlayerSkill(consumeGameMoney);
                playerOperator.LevelUpPlayerSkillOnSuccess(request.SkillName);
            }
            context.World.Recount(player);
            return new LevelUpPlayerSkillResponse { Result = GameErrorCode.Success };
        }

        /// <summary>
        /// Fusion: the bag's equipments of the request go, as the shared operators allow it and consume them (their enhance
        /// material and jewels back to the bag); the fusion point grows by their templates' fusionpoint; no new equipment.
        /// </summary>
        private static ResponseBodyBase FusionPlayerEquipment(CommandContext context)
        {
            var player = PlayerOf(context);
            if (player == null)
                return context.Account == null ? null : CommandContext.Fail<FusionPlayerEquipmentResponse>(GameErrorCode.PlayerNotFound);
            var request = context.RequestAs<FusionPlayerEquipmentRequest>();
            var bag = player.Entity.PlayerEquipmentInventory;
            if (request == null || request.ConsumeEquipmentIds.Count == 0 || !request.ConsumeEquipmentIds.TrueForAll(bag.Equipments.ContainsKey))
                return CommandContext.Fail<FusionPlayerEquipmentResponse>(GameErrorCode.CanNotFindPlayerEquipment);
            var error = context.World.PlayerEquipmentInventoryOperator(player.Entity).CheckCanFusionPlayerEquipment(request.ConsumeEquipmentIds.ConvertAll(id => bag.Equipments[id]));
            if (error != GameErrorCode.Success)
                return CommandContext.Fail<FusionPlayerEquipmentResponse>(error);
            foreach (var id in request.ConsumeEquipmentIds)
            {
                var row = context.World.Templates.Find("PlayerEquipment", bag.Equipments[id].TemplateId);
                bag.FusionPoint += (uint)(row == null ? 0 : row.GetInt64("fusionpoint"));
                PlayerEquipmentOperator.ConsumeEquipment(bag.Equipments[id], player.Entity.ItemInventory, bag);
            }
            return new FusionPlayerEquipmentResponse
            {
                Result = GameErrorCode.Success,
                FusionPoint = bag.FusionPoint,
                Equipments = new List<PlayerEquipmentEntity>()
            };
        }

        /// <summary>Refresh the plate: each random attribute not locked (the tag holds their type bits) is drawn anew within the template's limits.</summary>
        private static ResponseBodyBase RefreshPlayerEquipment(CommandContext context)
        {
            var player = PlayerOf(context);
            if (player == null)
                return context.Account == null ? null : CommandContext.Fail<RefreshPlayerEquipmentResponse>(GameErrorCode.PlayerNotFound);
            var request = context.RequestAs<RefreshPlayerEquipmentRequest>();
            var equipment = request == null ? null : FindEquipment(player.Entity, request.EquipmentId);
            if (equipment == null)
                return CommandContext.Fail<RefreshPlayerEquipmentResponse>(GameErrorCode.CanNotFindPlayerEquipment);
            var playerOperator = context.World.PlayerOperator(player.Entity);
            int lockedCount;
            var equipmentOperator = new PlayerEquipmentOperator(equipment);
            var error = equipmentOperator.CheckCanRefreshPlayerEquipment(playerOperator, request.LockedAttributeTag, out lockedCount);
            if (error != GameErrorCode.Success)
                return CommandContext.Fail<RefreshPlayerEquipmentResponse>(error);
            equipmentOperator.RefreshPlayerEquipment(playerOperator, lockedCount);
            var randomAttributes = EquipmentElement(context.World, equipment.TemplateId)["RandomAttributes"];
            foreach (XmlNode node in randomAttributes == null ? (IEnumerable)new XmlNode[0] : randomAttributes.ChildNodes)
            {
                var item = node as XmlElement;
                FightAttributeTypes type;
                PlayerEquipmentAttribute attribute;
                if (item == null || !Enum.TryParse(item.GetAttribute("attributetype"), true, out type)
                    || !equipment.RandomAttributes.TryGetValue(type, out attribute) || ((byte)type & request.LockedAttributeTag) == (byte)type)
                    continue;
                attribute.BaseAttributeValue = DrawAttribute(context.World, item);
            }
            equipment.BaseFightPoint = PlayerEquipmentUtility.CalculateBaseFightPoint(equipment);
            return new RefreshPlayerEquipmentResponse
            {
                Result = GameErrorCode.Success,
                RandomAttributes = new Dictionary<FightAttributeTypes, PlayerEquipmentAttribute>(equipment.RandomAttributes),
                RealMoney = player.Entity.RealMoney,
                GameMoney = player.Entity.GameMoney,
                BaseFightPoint = equipment.BaseFightPoint,
                EnhanceFightPoint = equipment.EnhanceFightPoint
            };
        }

        /// <summary>A random attribute's value drawn within its RandomAttributes item's lowerlimit..upperlimit.</summary>
        private static ushort DrawAttribute(World world, XmlElement item)
        {
            return (ushort)world.DrawWithin(int.Parse(item.GetAttribute("lowerlimit"), CultureInfo.InvariantCulture),
                int.Parse(item.GetAttribute("upperlimit"), CultureInfo.InvariantCulture));
        }

        /// <summary>The equipment the player may forge now: the bag's forge template (World.xml NewPlayer forgetemplateid), its random attributes made once.</summary>
        private static ResponseBodyBase GetForgePlayerEquipment(CommandContext context)
        {
            var player = PlayerOf(context);
            if (player == null)
                return context.Account == null ? null : CommandContext.Fail<GetForgePlayerEquipmentTemplateResponse>(GameErrorCode.PlayerNotFound);
            return ForgeResponse(context.World, player.Entity.PlayerEquipmentInventory, new GetForgePlayerEquipmentTemplateResponse());
        }

        /// <summary>Refresh the forge: the next equipment of the PlayerEquipmentForge row for the player's level; the refresh count one up.</summary>
        private static ResponseBodyBase RefreshForgePlayerEquipment(CommandContext context)
        {
            var player = PlayerOf(context);
            if (player == null)
                return context.Account == null ? null : CommandContext.Fail<RefreshForgePlayerEquipmentTemplateResponse>(GameErrorCode.PlayerNotFound);
            var bag = player.Entity.PlayerEquipmentInventory;
            NextForgeTemplate(context.World, player.Entity);
            bag.RefreshForgeTemplateCount++;
            return ForgeResponse(context.World, bag, new RefreshForgePlayerEquipmentTemplateResponse { RealMoney = player.Entity.RealMoney });
        }

        /// <summary>Forge: the forge template's equipment with its random attributes into the bag, its normalforgeconsumefusionpoint taken; then the next one to forge.</summary>
        private static ResponseBodyBase ForgePlayerEquipment(CommandContext context)
        {
            var player = PlayerOf(context);
            if (player == null)
                return context.Account == null ? null : CommandContext.Fail<ForgePlayerEquipmentResponse>(GameErrorCode.PlayerNotFound);
            var bag = player.Entity.PlayerEquipmentInventory;
            var equipment = string.IsNullOrEmpty(bag.ForgeTemplateId) ? null : NewEquipment(context.World, bag.ForgeTemplateId);
            if (equipment == null)
                return CommandContext.Fail<ForgePlayerEquipmentResponse>(GameErrorCode.CanNotFindPlayerEquipment);
            var row = context.World.Templates.Find("PlayerEquipment", bag.ForgeTemplateId);
            bag.FusionPoint -= Math.Min(bag.FusionPoint, (uint)row.GetInt64("normalforgeconsumefusionpoint"));
            if (bag.ForgeRandomAttributes.Count > 0)
            {
                equipment.RandomAttributes = bag.ForgeRandomAttributes;
                equipment.BaseFightPoint = PlayerEquipmentUtility.CalculateBaseFightPoint(equipment);
            }
            bag.Equipments[equipment.Id] = equipment;
            NextForgeTemplate(context.World, player.Entity);
            return ForgeResponse(context.World, bag, new ForgePlayerEquipmentResponse { FusionPoint = bag.FusionPoint, Equipment = equipment });
        }

        /// <summary>The player's level's PlayerEquipmentForge row: the first whose levelupperlimit reaches it (null past them all).</summary>
        private static TemplateRow ForgeRow(World world, PlayerEntity entity)
        {
            return world.Templates.Rows("PlayerEquipmentForgeTemplate").FirstOrDefault(r => r.GetInt64("levelupperlimit") >= entity.Level);
        }

        /// <summary>The next id of the normalforgestr of the player's level's ForgeRow (after the current one), with new random attributes.</summary>
        private static void NextForgeTemplate(World world, PlayerEntity entity)
        {
            var bag = entity.PlayerEquipmentInventory;
            var row = ForgeRow(world, entity);
            var ids = (row == null ? string.Empty : row.Get("normalforgestr") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (ids.Length == 0)
                return;
            bag.ForgeTemplateId = ids[(Array.IndexOf(ids, bag.ForgeTemplateId) + 1) % ids.Length];
            bag.ForgeRandomAttributes = new Dictionary<FightAttributeTypes, PlayerEquipmentAttribute>();
        }

        private static T ForgeResponse<T>(World world, PlayerEquipmentInventoryEntity bag, T response) where T : GetForgePlayerEquipmentTemplateResponse
        {
            if (bag.ForgeRandomAttributes.Count == 0 && !string.IsNullOrEmpty(bag.ForgeTemplateId))
            {
                var equipment = NewEquipment(world, bag.ForgeTemplateId);
                if (equipment != null)
                    bag.ForgeRandomAttributes = equipment.RandomAttributes;
            }
            response.Result = GameErrorCode.Success;
            response.EquipmentTemplateId = bag.ForgeTemplateId ?? string.Empty;
            response.RandomAttributes = bag.ForgeRandomAttributes;
            return response;
        }

        /// <summary>The player's arena entity (its honor), asked by the honor forge page.</summary>
        private static ResponseBodyBase GetArenaInfoForHonor(CommandContext context)
        {
            var player = PlayerOf(context);
            if (player == null)
                return context.Account == null ? null : CommandContext.Fail<GetArenaInfoResponse>(GameErrorCode.PlayerNotFound);
            var place = context.World.ArenaPlaceOf(player);
            place.Arena.Rank = context.World.ArenaRankOf(place);
            return new GetArenaInfoResponse { Result = GameErrorCode.Success, ArenaInfo = place.Arena };
        }

        /// <summary>
        /// Honor forge: the request's equipment into the bag with relic attributes of its relicattributeliststr at level 1,
        /// drawn: two at the honorforgedoublerelicrate of the player's level's PlayerEquipmentForge row (the one the page
        /// lists), else one; its honorforgeconsumefusionpoint and honorforgeconsumehonorpoint taken.
        /// </summary>
        private static ResponseBodyBase HonorForgePlayerEquipment(CommandContext context)
        {
            var player = PlayerOf(context);
            if (player == null)
                return context.Account == null ? null : CommandContext.Fail<HonorForgePlayerEquipmentResponse>(GameErrorCode.PlayerNotFound);
            var request = context.RequestAs<SimpleTemplateIdRequest>();
            var row = request == null ? null : context.World.Templates.Find("PlayerEquipment", request.TemplateId);
            if (row == null)
                return CommandContext.Fail<HonorForgePlayerEquipmentResponse>(GameErrorCode.CanNotFindPlayerEquipment);
            var bag = player.Entity.PlayerEquipmentInventory;
            var arena = context.World.ArenaPlaceOf(player).Arena;
            bag.FusionPoint -= Math.Min(bag.FusionPoint, (uint)row.GetInt64("honorforgeconsumefusionpoint"));
            arena.Honor -= Math.Min(arena.Honor, (uint)row.GetInt64("honorforgeconsumehonorpoint"));
            var equipment = context.World.AddNewEquipment(player.Entity, request.TemplateId);
            var forge = ForgeRow(context.World, player.Entity);
            var doubleRate = StageCommands.Rate(forge == null ? null : forge.Get("honorforgedoublerelicrate"));
            var relicIds = (row.Get("relicattributeliststr") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var relicId in context.World.DrawDistinct(relicIds, context.World.Random.NextDouble() < doubleRate ? 2 : 1))
            {
                var relicRow = context.World.Templates.Find("RelicAttribute", relicId);
                if (relicRow != null)
                    equipment.RelicAttributes[relicId] = new RelicAttribute { TemplateId = relicId, Level = 1, AttributeValue = (ushort)relicRow.GetInt32("value") };
            }
            return new HonorForgePlayerEquipmentResponse
            {
                Result = GameErrorCode.Success,
                Honor = arena.Honor,
                FusionPoint = bag.FusionPoint,
                Equipment = equipment
            };
        }

        /// <summary>
        /// Relic level up: the bag's equipments of the request are eaten (their enhance material and jewels back to the
        /// bag) and the relic levelled up for their relic exp, as the shared PlayerEquipmentOperator allows and charges it.
        /// </summary>
        private static ResponseBodyBase LevelUpRelic(CommandContext context)
        {
            var player = PlayerOf(context);
            if (player == null)
                return context.Account == null ? null : CommandContext.Fail<LevelUpRelicResponse>(GameErrorCode.PlayerNotFound);
            var request = context.RequestAs<LevelUpRelicRequest>();
            var equipment = request == null ? null : FindEquipment(player.Entity, request.EquipmentId);
            var bag = player.Entity.PlayerEquipmentInventory;
            if (equipment == null || request.ConsumeEquipmentIds == null || !request.ConsumeEquipmentIds.TrueForAll(bag.Equipments.ContainsKey))
                return CommandContext.Fail<LevelUpRelicResponse>(GameErrorCode.CanNotFindPlayerEquipment);
            var consumed = request.ConsumeEquipmentIds.ConvertAll(id => bag.Equipments[id]);
            var playerOperator = context.World.PlayerOperator(player.Entity);
            var equipmentOperator = new PlayerEquipmentOperator(equipment);
            uint consumeGameMoney;
            var error = equipmentOperator.CheckCanLevelUpRelic(playerOperator, consumed, out consumeGameMoney);
            if (error != GameErrorCode.Success)
                return CommandContext.Fail<LevelUpRelicResponse>(error);
            equipmentOperator.LevelUpRelic(playerOperator, consumed, bag, player.Entity.ItemInventory, consumeGameMoney);
            context.World.Recount(player);
            return new LevelUpRelicResponse
            {
                Result = GameErrorCode.Success,
                RelicExp = equipment.RelicExp,
                GameMoney = player.Entity.GameMoney,
                RelicAttributes = new List<RelicAttribute>(equipment.RelicAttributes.Values)
            };
        }

        /// <summary>Relic inherit: the relic attributes of the one equipment move to the other, as the shared PlayerEquipmentOperator allows and charges it.</summary>
        private static ResponseBodyBase InheritRelic(CommandContext context)
        {
            var player = PlayerOf(context);
            if (player == null)
                return context.Account == null ? null : CommandContext.Fail<InheritRelicResponse>(GameErrorCode.PlayerNotFound);
            var request = context.RequestAs<InheritRelicRequest>();
            var from = request == null ? null : FindEquipment(player.Entity, request.FromEquipmentId);
            var to = request == null ? null : FindEquipment(player.Entity, request.ToEquipmentId);
            if (from == null || to == null)
                return CommandContext.Fail<InheritRelicResponse>(GameErrorCode.CanNotFindPlayerEquipment);
            var playerOperator = context.World.PlayerOperator(player.Entity);
            var equipmentOperator = new PlayerEquipmentOperator(from);
            var error = equipmentOperator.CheckCanInheritRelic(playerOperator, to);
            if (error != GameErrorCode.Success)
                return CommandContext.Fail<InheritRelicResponse>(error);
            equipmentOperator.InheritRelic(playerOperator, to);
            context.World.Recount(player);
            return new InheritRelicResponse { Result = GameErrorCode.Success, FromEquipment = from, ToEquipment = to, GameMoney = player.Entity.GameMoney };
        }

        /// <summary>Drill: the jewel position of the request opened, as the shared PlayerEquipmentOperator allows and charges it.</summary>
        private static ResponseBodyBase DrillPlayerEquipment(CommandContext context)
        {
            var player = PlayerOf(context);
            if (player == null)
                return context.Account == null ? null : CommandContext.Fail<SimpleGameMoneyResponse>(GameErrorCode.PlayerNotFound);
            var request = context.RequestAs<DrillPlayerEquipmentRequest>();
            var jewel = request == null ? null : JewelAt(player.Entity, request.EquipmentId, request.Position);
            if (jewel == null)
                return CommandContext.Fail<SimpleGameMoneyResponse>(GameErrorCode.CanNotFindPlayerEquipment);
            var playerOperator = context.World.PlayerOperator(player.Entity);
            var equipmentOperator = new PlayerEquipmentOperator(FindEquipment(player.Entity, request.EquipmentId));
            uint realMoneyCost;
            var error = equipmentOperator.CheckCanDrillPlayerEquipment(playerOperator, request.Position, player.Entity.ItemInventory, out realMoneyCost);
            if (error != GameErrorCode.Success)
                return CommandContext.Fail<SimpleGameMoneyResponse>(error);
            equipmentOperator.DrillPlayerEquipment(playerOperator, request.Position, player.Entity.ItemInventory);
            return new SimpleGameMoneyResponse { Result = GameErrorCode.Success, GameMoney = player.Entity.GameMoney };
        }

        /// <summary>Inlay: the bag's jewel of the request set in its position, as the shared PlayerEquipmentOperator allows and does it; answers the equipment's enhance fight point.</summary>
        private static ResponseBodyBase InlayJewel(CommandContext context)
        {
            var player = PlayerOf(context);
            if (player == null)
                return context.Account == null ? null : CommandContext.Fail<FightPointResponse>(GameErrorCode.PlayerNotFound);
            var request = context.RequestAs<InlayJewelRequest>();
            var jewel = request == null ? null : JewelAt(player.Entity, request.EquipmentId, request.Position);
            if (jewel == null || context.World.Templates.Find("PokemonItem", request.JewelId) == null)
                return CommandContext.Fail<FightPointResponse>(GameErrorCode.CanNotFindPlayerEquipment);
            var equipment = FindEquipment(player.Entity, request.EquipmentId);
            var playerOperator = context.World.PlayerOperator(player.Entity);
            var equipmentOperator = new PlayerEquipmentOperator(equipment);
            var error = equipmentOperator.CheckCanInlayJewel(request.JewelId, request.Position, player.Entity.ItemInventory);
            if (error != GameErrorCode.Success)
                return CommandContext.Fail<FightPointResponse>(error);
            equipmentOperator.InlayJewel(playerOperator, request.JewelId, request.Position, player.Entity.ItemInventory);
            context.World.Recount(player);
            return new FightPointResponse { Result = GameErrorCode.Success, FightPoint = equipment.EnhanceFightPoint };
        }

        /// <summary>Dig out: the jewels of the request's positions back to the bag, as the shared PlayerEquipmentOperator allows and does it.</summary>
        private static ResponseBodyBase DigoutJewel(CommandContext context)
        {
            var player = PlayerOf(context);
            if (player == null)
                return context.Account == null ? null : CommandContext.Fail<FightPointResponse>(GameErrorCode.PlayerNotFound);
            var request = context.RequestAs<DigoutJewelRequest>();
            var equipment = request == null ? null : FindEquipment(player.Entity, request.EquipmentId);
            if (equipment == null || request.Positions == null || !request.Positions.TrueForAll(equipment.JewelList.ContainsKey))
                return CommandContext.Fail<FightPointResponse>(GameErrorCode.CanNotFindPlayerEquipment);
            var playerOperator = context.World.PlayerOperator(player.Entity);
            var equipmentOperator = new PlayerEquipmentOperator(equipment);
            var error = equipmentOperator.CheckCanDigoutJewel(request.Positions);
            if (error != GameErrorCode.Success)
                return CommandContext.Fail<FightPointResponse>(error);
            equipmentOperator.DigoutJewel(playerOperator, request.Positions, player.Entity.ItemInventory);
            context.World.Recount(player);
            return new FightPointResponse { Result = GameErrorCode.Success, FightPoint = equipment.EnhanceFightPoint };
        }

        /// <summary>
        /// Level up an inlaid jewel: on success (JewelLevelUpSucceeds) the position holds the Jewel.xml row's
        /// leveluptargetitemid; the shared PlayerEquipmentOperator checks and charges it.
        /// </summary>
        private static ResponseBodyBase LevelUpEquippedJewel(CommandContext context)
        {
            var player = PlayerOf(context);
            if (player == null)
                return context.Account == null ? null : CommandContext.Fail<LevelUpEquippedJewelResponse>(GameErrorCode.PlayerNotFound);
            var request = context.RequestAs<LevelUpEquippedJewelRequest>();
            var jewel = request == null ? null : JewelAt(player.Entity, request.EquipmentId, request.Position);
            if (jewel == null || string.IsNullOrEmpty(jewel.JewelItemId))
                return CommandContext.Fail<LevelUpEquippedJewelResponse>(GameErrorCode.CanNotFindPlayerEquipment);
            var equipment = FindEquipment(player.Entity, request.EquipmentId);
            var playerOperator = context.World.PlayerOperator(player.Entity);
            var equipmentOperator = new PlayerEquipmentOperator(equipment);
            var error = equipmentOperator.CheckCanLevelUpEquippedJewel(playerOperator, player.Entity.ItemInventory, request.Position);
            if (error != GameErrorCode.Success)
                return CommandContext.Fail<LevelUpEquippedJewelResponse>(error);
            var item = context.World.Templates.Find("PokemonItem", jewel.JewelItemId);
            var isSuccess = JewelLevelUpSucceeds(context.World, player.Entity, item == null ? null : context.World.Templates.Find("Jewel", item.Get("jewelid")));
            equipmentOperator.LevelUpEquippedJewel(playerOperator, player.Entity.ItemInventory, request.Position, isSuccess);
            context.World.Recount(player);
            return new LevelUpEquippedJewelResponse { Result = GameErrorCode.Success, IsSuccess = isSuccess, GameMoney = player.Entity.GameMoney, EnhanceFightPoint = equipment.EnhanceFightPoint };
        }

        /// <summary>
        /// Level up a jewel of the bag: on success (JewelLevelUpSucceeds) the jewel becomes one of the next level; the
        /// shared ItemOperator checks it, charges it and changes the items (as the client's BackpackOperations does).
        /// </summary>
        private static ResponseBodyBase LevelUpJewel(CommandContext context)
        {
            var player = PlayerOf(context);
            if (player == null)
                return context.Account == null ? null : CommandContext.Fail<LevelUpJewelResponse>(GameErrorCode.PlayerNotFound);
            var request = context.RequestAs<SimpleTemplateIdRequest>();
            var item = request == null ? null : context.World.Templates.Find("PokemonItem", request.TemplateId);
            if (item == null)
                return CommandContext.Fail<LevelUpJewelResponse>(GameErrorCode.ArgumentInvalid);
            var playerOperator = context.World.PlayerOperator(player.Entity);
            var itemOperator = context.World.ItemOperator(player.Entity);
            var error = itemOperator.CheckCanLevelUpJewel(playerOperator, request.TemplateId);
            if (error != GameErrorCode.Success)
                return CommandContext.Fail<LevelUpJewelResponse>(error);
            var isSuccess = JewelLevelUpSucceeds(context.World, player.Entity, context.World.Templates.Find("Jewel", item.Get("jewelid")));
            itemOperator.LevelUpJewel(playerOperator, request.TemplateId, isSuccess);
            return new LevelUpJewelResponse { Result = GameErrorCode.Success, IsSuccess = isSuccess, GameMoney = player.Entity.GameMoney };
        }

        /// <summary>
        /// Draws a jewel level up of the Jewel.xml row: it succeeds by the row's baseleveluprate (percent), or surely once the
        /// player's luck point has reached maxluckpoint. False for no row.
        /// </summary>
        private static bool JewelLevelUpSucceeds(World world, PlayerEntity entity, TemplateRow row)
        {
            return row != null && (entity.ItemInventory.LevelUpJewelLuckPoint >= row.GetInt64("maxluckpoint") ||
                                   world.Random.Next(100) < row.GetInt32("baseleveluprate"));
        }

        /// <summary>Disassemble jewels of the bag: the shared ItemOperator checks it, charges it and changes the items (as the client's operations do).</summary>
        private static ResponseBodyBase DisassembleJewel(CommandContext context)
        {
            var player = PlayerOf(context);
            if (player == null)
                return context.Account == null ? null : CommandContext.Fail<DisassembleJewelResponse>(GameErrorCode.PlayerNotFound);
            var request = context.RequestAs<DisassembleJewelRequest>();
            if (request == null || context.World.Templates.Find("PokemonItem", request.JewelItemId) == null)
                return CommandContext.Fail<DisassembleJewelResponse>(GameErrorCode.ArgumentInvalid);
            var playerOperator = context.World.PlayerOperator(player.Entity);
            var itemOperator = context.World.ItemOperator(player.Entity);
            var error = itemOperator.CheckCanDisassembleJewel(playerOperator, request.JewelItemId, request.Count);
            if (error != GameErrorCode.Success)
                return CommandContext.Fail<DisassembleJewelResponse>(error);
            itemOperator.DisassembleJewel(playerOperator, request.JewelItemId, request.Count);
            return new DisassembleJewelResponse { Result = GameErrorCode.Success, GameMoney = player.Entity.GameMoney, RealMoney = player.Entity.RealMoney };
        }

        private static PlayerEquipmentJewelInfo JewelAt(PlayerEntity entity, Guid equipmentId, byte position)
        {
            var equipment = FindEquipment(entity, equipmentId);
            PlayerEquipmentJewelInfo jewel;
            return equipment != null && equipment.JewelList.TryGetValue(position, out jewel) ? jewel : null;
        }

        /// <summary>Expand the equipment bag: it grows to the EquipmentBagExpand row's limit for its real money.</summary>
        private static ResponseBodyBase ExpandPlayerEquipmentBag(CommandContext context)
        {
            var player = PlayerOf(context);
            if (player == null)
                return context.Account == null ? null : CommandContext.Fail<ExpandBagResponse>(GameErrorCode.PlayerNotFound);
            var bag = player.Entity.PlayerEquipmentInventory;
            var row = context.World.Templates.Find("EquipmentBagExpand", bag.EquipmentBagExpandId);
            if (row == null)
                return CommandContext.Fail<ExpandBagResponse>(GameErrorCode.PlayerEquipmentBagExpandTopLimited);
            player.Entity.RealMoney -= Math.Min(player.Entity.RealMoney, (uint)row.GetInt64("consumerealmoney"));
            bag.EquipmentBagCellCount = (ushort)row.GetInt32("bagtoplimit");
            bag.EquipmentBagExpandId = row.Get("nextid", string.Empty);
            return new ExpandBagResponse { Result = GameErrorCode.Success, RealMoney = player.Entity.RealMoney, BagCellCount = bag.EquipmentBagCellCount };
        }
    }
}
