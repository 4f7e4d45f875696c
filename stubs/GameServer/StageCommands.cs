// Part of the game server stand-in: the stages (change stage, the online fight, the stage boss, sweep, quick fight,
// fight settings and statistics, first-blood awards).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Stubs.GameServer
{
    /// <summary>
    /// The stages of Stage.xml. A fight is fought out by FightRecords against the stage's minions (Minion row) or its
    /// boss (BossInfo row); a won one gets what the row gives for it, a lost one nothing. A boss fight beyond the
    /// free ones of the day is one bought: it costs the RealMoneyForBuyFightWithBoss diamonds the client asked for.
    /// </summary>
    public static class StageCommands
    {
        /// <summary>The seconds a quick fight stands for, and the seconds of one online fight.</summary>
        private const int QuickFightSeconds = 2 * 3600, FightSeconds = 10;

        public static void Register(CommandTable table)
        {
            table.Add(CommandCodes.CMD_CHANGE_STAGE, ChangeStage);
            table.Add(CommandCodes.CMD_ONLINE_STAGE_FIGHT_RECORD, OnlineFight);
            table.Add(CommandCodes.CMD_FIGHT_WITH_STAGE_BOSS, FightWithBoss);
            table.Add(CommandCodes.CMD_SWEEP_STAGE_BOSS, SweepBoss);
            table.Add(CommandCodes.CMD_QUICK_FIGHT_IN_STAGE, QuickFight);
            table.Add(CommandCodes.CMD_SET_ONLINE_FIGHT_SELL_EQUIPMENT_CONFIG, SetSellEquipment);
            table.Add(CommandCodes.CMD_QUEST_STAGE_STATUS, StageStatus);
            table.Add(CommandCodes.CMD_FRIST_FIGHT_WITH_BOSS_AWARD, FirstBloodAward);
        }

        private static TemplateRow Stage(CommandContext context, byte serialNum)
        {
            return Stage(context.World, serialNum);
        }

        private static TemplateRow Stage(World world, byte serialNum)
        {
            return world.Templates.Rows("Stage").FirstOrDefault(row => row.GetByte("serialnum") == serialNum);
        }

        /// <summary>The StageBoss.xml row of the stage's BossList (its pokemon and level), or null.</summary>
        private static TemplateRow Boss(World world, byte serialNum)
        {
            var document = new XmlDocument();
            document.Load(Path.Combine(world.Templates.Directory, "Stage.xml"));
            var item = document.SelectSingleNode("/Root/Stage[@serialnum='" + serialNum + "']/BossList/Item") as XmlElement;
            return item == null ? null : world.Templates.Find("StageBoss", item.GetAttribute("id"));
        }

        private static byte RequestedStage(CommandContext context)
        {
            var request = context.RequestAs<ChangeStageRequest>();
            return request == null ? (byte)0 : request.StageNum;
        }

        /// <summary>
        /// What winning COUNT fights of the row's part (Minion or BossInfo) gives, given to the player: its player exp
        /// (levelled up), game money, its exp to each pokemon of the team, per fight its loot (one of lootitemsstr at
        /// lootrate), an equipment at the same lootrate (LootEquipment) and the stage's TreasureDrop items (each at its
        /// treasurelootrate), and the boss's enhancematerialid (enhancematerialcount per fight).
        /// </summary>
        private static PlayerChangesAfterFight Award(World world, PlayerState player, TemplateRow stage, string part, int count)
        {
            var award = new PlayerChangesAfterFight();
            award.PlayerAddExp = world.GivePlayerExp(player, (uint)(stage.GetInt64(part + ".playerexp") * count));
            award.PlayerIncreaseGameMoney.AddGameMoney = (ulong)(stage.GetInt64(part + ".gamemoney") * count);
            player.Entity.GameMoney += award.PlayerIncreaseGameMoney.AddGameMoney;
            player.Entity.StageWinCount += count;
            foreach (var id in player.Entity.FightPokemons)
            {
                PokemonEntity pokemon;
                if (player.Entity.PokemonInventoryEntity.Pokemons.TryGetValue(id, out pokemon))
                    award.PokemonIncreaseExp.Pokemons[id] = world.GivePokemonExp(player, pokemon, (uint)(stage.GetInt64(part + ".exp") * count));
            }
            award.PokemonIncreaseExp.FightPoint = player.Entity.FightPoint;
            var loot = stage.Get(part + ".lootitemsstr", string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var drops = stage.Element.SelectNodes("TreasureDrop/Item").Cast<XmlElement>().ToList();
            var lootRate = Rate(stage.Get(part + ".lootrate"));
            var equipments = LootEquipmentRows(world, stage);
            var sold = new List<PlayerEquipmentEntity>();
            for (var i = 0; i < count; i++)
            {
                if (loot.Length > 0 && world.Random.NextDouble() < lootRate)
                    Loot(player, award, loot[world.Random.Next(loot.Length)].Trim(), stage.GetInt32(part + ".lootcount", 1));
                if (world.Random.NextDouble() < lootRate)
                    LootEquipment(world, player, award, equipments, sold);
                foreach (var drop in drops)
                    if (world.Random.NextDouble() < Rate(drop.GetAttribute("treasurelootrate")))
                        Loot(player, award, drop.GetAttribute("id"), int.Parse(drop.GetAttribute("treasurelootcount")));
            }
            if (sold.Count > 0)
            {
                ulong gameMoney;
                world.PlayerEquipmentInventoryOperator(player.Entity).SellPlayerEquipments(world.PlayerOperator(player.Entity), sold, player.Entity.ItemInventory, out gameMoney);
                award.GameMoneyIncreasement += gameMoney;
            }
            award.PlayerIncreaseGameMoney.AddGameMoney += award.GameMoneyIncreasement;
            award.PlayerIncreaseGameMoney.GameMoney = player.Entity.GameMoney;
            var material = stage.Get(part + ".enhancematerialid", string.Empty);
            if (material.Length > 0 && count > 0)
                Loot(player, award, material, stage.GetInt32(part + ".enhancematerialcount") * count);
            return award;
        }

        /// <summary>
        /// The PlayerEquipment.xml rows a stage loots: their level within its lootequipmentlevellowerlimit..upperlimit,
        /// their rarity at most its lootequipmentmaxrarity.
        /// </summary>
        private static List<TemplateRow> LootEquipmentRows(World world, TemplateRow stage)
        {
            return world.Templates.Rows("PlayerEquipment").Where(row => row.GetInt32("level") >= stage.GetInt32("lootequipmentlevellowerlimit")
                && row.GetInt32("level") <= stage.GetInt32("lootequipmentlevelupperlimit") && row.GetInt32("rarity") <= stage.GetInt32("lootequipmentmaxrarity")).ToList();
        }

        /// <summary>
        /// One equipment drawn from the rows the stage loots: put with those SOLD (counted in SellCount; the award sells
        /// them together through the shared PlayerEquipmentInventoryOperator) if its rarity's bit (白 1: bit 0 .. 紫 4: bit 3)
        /// is set in the fight setting, else into the bag while the bag holds one more.
        /// </summary>
        private static void LootEquipment(World world, PlayerState player, PlayerChangesAfterFight award, List<TemplateRow> rows, List<PlayerEquipmentEntity> sold)
        {
            var row = rows.Count == 0 ? null : rows[world.Random.Next(rows.Count)];
            var equipment = row == null ? null : PlayerEquipmentCommands.NewEquipment(world, row.Id);
            var rarity = row == null ? (byte)0 : row.GetByte("rarity");
            if (equipment != null && rarity > 0 && (player.Entity.OnlineFightSellEquipmentSettings & (1 << (rarity - 1))) != 0)
            {
                sold.Add(equipment);
                int count;
                award.SellCount.TryGetValue(rarity, out count);
                award.SellCount[rarity] = count + 1;
            }
            else if (equipment != null && player.Entity.PlayerEquipmentInventory.AddEquipment(equipment.Id, equipment, default) == GameErrorCode.Success)
                award.AddPlayerEquipments.PlayerEquipmentEntities.Add(equipment);
        }

        /// <summary>A template's rate attribute (0 when missing or empty).</summary>
        internal static double Rate(string rate)
        {
            return double.Parse(string.IsNullOrEmpty(rate) ? "0" : rate, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static void Loot(PlayerState player, PlayerChangesAfterFight award, string itemId, int count)
        {
            player.Entity.ItemInventory.AddItem(itemId, count);
            int held;
            award.AddItems.Items.TryGetValue(itemId, out held);
            award.AddItems.Items[itemId] = held + count;
        }

        /// <summary>What losing COUNT fights gives: nothing; the stage's statistics count them.</summary>
        private static PlayerChangesAfterFight Lost(PlayerState player, int count)
        {
            player.Entity.StageLossCount += count;
            return new PlayerChangesAfterFight();
        }

        /// <summary>A fight of the player's team against the stage's minions (Minion row).</summary>
        private static Record MinionFight(World world, PlayerState player, TemplateRow stage)
        {
            var level = stage.GetByte("Minion.levellowerlimit", 1);
            var minions = stage.Get("Minion.minionsstr", string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(id => FightRecords.Info(world, Guid.NewGuid(), id, level, GroupTypes.Minion, false)).ToList();
            return FightRecords.Fight(world, player, stage.Get("name", string.Empty), stage.GetByte("serialnum"), minions);
        }

        /// <summary>
        /// The fights of the current stage the player fought while away (since its last activity, at most
        /// MaxOutlineTimeInSecond): fought out, the won ones given, and told in the response that selects it.
        /// </summary>
        internal static void FightOffLine(World world, PlayerState player, SelectPlayerResponse response)
        {
            var stage = Stage(world, player.Entity.CurrentStageNum);
            var seconds = (long)Math.Min((DateTime.Now - player.Entity.LastActiveTime).TotalSeconds, world.NewCoreSetting(null).MaxOutLineTimeInSecond);
            var fights = (int)(seconds / FightSeconds);
            if (stage == null || fights <= 0)
                return;
            var wins = Enumerable.Range(0, fights).Count(i => MinionFight(world, player, stage).Win);
            response.Record = new MutipleFightRecord { WinCount = wins, LossCount = fights - wins, TimeInSecond = seconds };
            Lost(player, fights - wins);
            response.PlayerChangesAfterFight = Award(world, player, stage, "Minion", wins);
        }

        private static ResponseBodyBase ChangeStage(CommandContext context)
        {
            if (!context.RequireAccount() || context.Player == null)
                return null;
            var num = RequestedStage(context);
            if (Stage(context, num) == null || num > context.Player.Entity.MaxStageNum)
                return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.NoWinTheBossOfTheStage);
            context.Player.Entity.CurrentStageNum = num;
            return new ErrorCodeResponse { Result = GameErrorCode.Success };
        }

        /// <summary>The next fight of the current stage: against its minions.</summary>
        private static ResponseBodyBase OnlineFight(CommandContext context)
        {
            if (!context.RequireAccount() || context.Player == null)
                return null;
            var player = context.Player;
            var stage = Stage(context, player.Entity.CurrentStageNum);
            if (stage == null)
                return CommandContext.Fail<FightInStageResponse>(GameErrorCode.ArgumentInvalid);
            var record = MinionFight(context.World, player, stage);
            return new FightInStageResponse
            {
                Result = GameErrorCode.Success,
                FightRecord = record,
                PlayerChangesAfterFight = record.Win ? Award(context.World, player, stage, "Minion", 1) : Lost(player, 1),
                MaxStageNum = player.Entity.MaxStageNum,
                GameMoney = player.Entity.GameMoney
            };
        }

        /// <summary>Takes one boss fight of the day (a bought one beyond the free ones).</summary>
        private static void UseBossFight(CommandContext context)
        {
            var entity = context.Player.Entity;
            var setting = context.World.NewCoreSetting(null);
            if (entity.FightWithStageBossTime.Date < DateTime.Now.Date)
                entity.FightWithBossCount = 0;
            entity.FightWithStageBossTime = DateTime.Now;
            if (entity.FightWithBossCount >= setting.FreeFightWithBossCount)
                entity.RealMoney -= Math.Min(entity.RealMoney, setting.RealMoneyForBuyFightWithBoss);
            entity.FightWithBossCount += 1;
        }

        /// <summary>The boss of the requested stage, beaten: the next stage opens and becomes the current one (as the client moves it).</summary>
        private static ResponseBodyBase FightWithBoss(CommandContext context)
        {
            if (!context.RequireAccount() || context.Player == null)
                return null;
            var player = context.Player;
            var num = RequestedStage(context);
            var stage = Stage(context, num);
            if (stage == null || num > player.Entity.MaxStageNum)
                return CommandContext.Fail<FightInStageResponse>(GameErrorCode.NoWinTheBossOfTheStage);
            var bossRow = Boss(context.World, num);
            var boss = FightRecords.Info(context.World, Guid.NewGuid(), bossRow == null ? string.Empty : bossRow.Get("character"),
                bossRow == null ? stage.GetByte("level", 1) : bossRow.GetByte("level", 1), GroupTypes.Boss, false);
            boss.Name = stage.Get("BossInfo.name", string.Empty);
            var record = FightRecords.Fight(context.World, player, boss.Name, num, new[] { boss });
            var response = new FightInStageResponse
            {
                Result = GameErrorCode.Success,
                FightRecord = record,
                PlayerChangesAfterFight = record.Win ? Award(context.World, player, stage, "BossInfo", 1) : Lost(player, 1)
            };
            if (record.Win && num == player.Entity.MaxStageNum && Stage(context, (byte)(num + 1)) != null)
                player.Entity.MaxStageNum = player.Entity.CurrentStageNum = (byte)(num + 1);
            response.MaxStageNum = player.Entity.MaxStageNum;
            response.GameMoney = player.Entity.GameMoney;
            return response;
        }

        private static ResponseBodyBase SweepBoss(CommandContext context)
        {
            if (!context.RequireAccount() || context.Player == null)
                return null;
            var player = context.Player;
            var num = RequestedStage(context);
            var stage = Stage(context, num);
            if (stage == null || num >= player.Entity.MaxStageNum)
                return CommandContext.Fail<SweepStageBossResponse>(GameErrorCode.NoWinTheBossOfTheStage);
            UseBossFight(context);
            var response = new SweepStageBossResponse { Result = GameErrorCode.Success, PlayerChangesAfterFight = Award(context.World, player, stage, "BossInfo", 1) };
            response.GameMoney = response.PlayerChangesAfterFight.PlayerIncreaseGameMoney.AddGameMoney;
            return response;
        }

        /// <summary>Two hours of the current stage's fights at once; the day's first is free, each next costs 20 more diamonds.</summary>
        private static ResponseBodyBase QuickFight(CommandContext context)
        {
            if (!context.RequireAccount() || context.Player == null)
                return null;
            var entity = context.Player.Entity;
            var stage = Stage(context, entity.CurrentStageNum);
            if (stage == null)
                return CommandContext.Fail<QuickFightResponse>(GameErrorCode.ArgumentInvalid);
            var now = DateTime.Now;
            if (entity.LastUseQuickFightTime.Date < now.Date)
                entity.UseQuickFightCount = 0;
            var cost = (uint)(20 * entity.UseQuickFightCount);
            entity.RealMoney -= Math.Min(entity.RealMoney, cost);
            entity.UseQuickFightCount += 1;
            entity.LastUseQuickFightTime = now;
            var fights = QuickFightSeconds / FightSeconds;
            var wins = Enumerable.Range(0, fights).Count(i => MinionFight(context.World, context.Player, stage).Win);
            Lost(context.Player, fights - wins);
            return new QuickFightResponse
            {
                Result = GameErrorCode.Success,
                MutipleFightRecord = new MutipleFightRecord { WinCount = wins, LossCount = fights - wins, TimeInSecond = QuickFightSeconds },
                PlayerChangesAfterFight = Award(context.World, context.Player, stage, "Minion", wins),
                UseRealMoney = cost,
                RealMoney = entity.RealMoney,
                UseQuickFightCount = entity.UseQuickFightCount,
                LastUseQuickFightTime = now
            };
        }

        private static ResponseBodyBase SetSellEquipment(CommandContext context)
        {
            if (!context.RequireAccount() || context.Player == null)
                return null;
            var request = context.RequestAs<SimpleByteRequest>();
            if (request == null)
                return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.ArgumentInvalid);
            context.Player.Entity.OnlineFightSellEquipmentSettings = request.Value;
            return new ErrorCodeResponse { Result = GameErrorCode.Success };
        }

        private static ResponseBodyBase StageStatus(CommandContext context)
        {
            if (!context.RequireAccount() || context.Player == null)
                return null;
            var entity = context.Player.Entity;
            return new ViewStageStatusResponse { Result = GameErrorCode.Success, StageWinCount = entity.StageWinCount, StageLossCount = entity.StageLossCount };
        }

        /// <summary>
        /// The first-blood award of stage AwardedStageNum (the first whose award is not taken), once its boss is beaten
        /// (NoWinTheBossOfTheStage otherwise): the row's fristaward game money, diamonds and pokemons.
        /// </summary>
        private static ResponseBodyBase FirstBloodAward(CommandContext context)
        {
            if (!context.RequireAccount() || context.Player == null)
                return null;
            var player = context.Player;
            var entity = player.Entity;
            var stage = Stage(context, entity.AwardedStageNum);
            if (stage == null || entity.AwardedStageNum >= entity.MaxStageNum)
                return CommandContext.Fail<FristFightWithBossAwardResponse>(GameErrorCode.NoWinTheBossOfTheStage);
            var response = new FristFightWithBossAwardResponse
            {
                Result = GameErrorCode.Success,
                AddGameMoney = (ulong)stage.GetInt64("fristawardgamemoney"),
                AddRealMoney = (uint)stage.GetInt64("fristawardrealmoney")
            };
            foreach (var id in stage.Get("fristawardpokemon", string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                response.AddPokemon.PokemonEntities.Add(context.World.AddNewPokemon(entity, id, 1));
            entity.GameMoney += response.AddGameMoney;
            entity.RealMoney += response.AddRealMoney;
            entity.AwardedStageNum += 1;
            response.GameMoney = entity.GameMoney;
            response.RealMoney = entity.RealMoney;
            return response;
        }
    }
}
