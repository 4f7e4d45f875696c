// Part of the game server stand-in: the destiny tower (enter, fight the layer's boss, auto fight, sweep).
using System;
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Stubs.GameServer
{
    /// <summary>
    /// The tower as the player's state holds it. A fight is fought out by FightRecords between the player's fighting
    /// pokemons and the layer's boss (DestinyTower.xml: its pokemon at its level); a won one climbs a layer and gives
    /// the layer's drops, a lost one nothing.
    /// </summary>
    public static class DestinyTowerCommands
    {
        public static void Register(CommandTable table)
        {
            table.Add(CommandCodes.EnterDestinyTower, Enter);
            table.Add(CommandCodes.FightWithDestinyTowerBoss, FightWithBoss);
            table.Add(CommandCodes.AutoFightWithDestinyTowerBoss, AutoFight);
            table.Add(CommandCodes.SweepDestinyTower, Sweep);
        }

        private static DestinyTowerEntity Tower(PlayerState player)
        {
            // a player who never entered stands before the first layer
            if (player.DestinyTowerLayer == 0)
                player.DestinyTowerLayer = 1;
            var tower = DestinyTowerEntity.CreateForNet();
            tower.Layer = player.DestinyTowerLayer;
            tower.SweepCount = player.DestinyTowerSweepCount;
            tower.BuySweepCount = player.DestinyTowerBuySweepCount;
            tower.LastSweepTime = player.DestinyTowerLastSweepTime;
            return tower;
        }

        private static ResponseBodyBase Enter(CommandContext context)
        {
            if (!context.RequireAccount() || context.Player == null)
                return null;
            return new EnterDestinyTowerResponse { Result = GameErrorCode.Success, DestinyTower = Tower(context.Player) };
        }

        private static TemplateRow LayerRow(CommandContext context, byte layer)
        {
            return context.World.Templates.Rows("DestinyTower").FirstOrDefault(row => row.Get("layer") == layer.ToString());
        }

        private static Record Fight(CommandContext context, TemplateRow boss)
        {
            var name = boss.Get("bossname", string.Empty);
            var enemy = FightRecords.Info(context.World, Guid.NewGuid(), boss.Get("bossid", string.Empty), byte.Parse(boss.Get("bosslevel", "1")), GroupTypes.DestinyTowerAi, false);
            enemy.Name = name;
            return FightRecords.Fight(context.World, context.Player, name, byte.Parse(boss.Get("layer")), new[] { enemy });
        }

        private static List<string> Drops(TemplateRow boss)
        {
            return boss.Get("FirstPassAward.itemsstr", string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        private static ResponseBodyBase FightWithBoss(CommandContext context)
        {
            if (!context.RequireAccount() || context.Player == null)
                return null;
            var player = context.Player;
            var boss = LayerRow(context, Tower(player).Layer);
            if (boss == null)
                return CommandContext.Fail<FightWithDestinyTowerBossResponse>(GameErrorCode.ArgumentInvalid);
            var response = new FightWithDestinyTowerBossResponse { Result = GameErrorCode.Success, FightRecord = Fight(context, boss) };
            response.IsPass = response.FightRecord.Win;
            if (response.IsPass)
            {
                response.Items.AddRange(Drops(boss));
                foreach (var item in response.Items)
                    player.Entity.ItemInventory.AddItem(item, 1);
                player.DestinyTowerLayer++;
            }
            response.Layer = player.DestinyTowerLayer;
            return response;
        }

        private static ResponseBodyBase AutoFight(CommandContext context)
        {
            if (!context.RequireAccount() || context.Player == null)
                return null;
            var player = context.Player;
            var response = new AutoFightWithDestinyTowerBossResponse { Result = GameErrorCode.Success, StartLayer = Tower(player).Layer };
            // up to the first lost fight, whose record ends the list (its layer stays the player's)
            for (var boss = LayerRow(context, player.DestinyTowerLayer); boss != null; boss = LayerRow(context, player.DestinyTowerLayer))
            {
                var record = Fight(context, boss);
                response.FightRecords[player.DestinyTowerLayer] = record;
                if (!record.Win)
                    break;
                response.Items[player.DestinyTowerLayer] = Drops(boss);
                foreach (var item in response.Items[player.DestinyTowerLayer])
                    player.Entity.ItemInventory.AddItem(item, 1);
                player.DestinyTowerLayer++;
            }
            response.EndLayer = (byte)(response.StartLayer + response.FightRecords.Count);
            return response;
        }

        /// <summary>
        /// A sweep as the shared DestinyTowerOperator allows and charges it (the day's first free, each next bought);
        /// the drops of every layer passed, kept in the bag.
        /// </summary>
        private static ResponseBodyBase Sweep(CommandContext context)
        {
            if (!context.RequireAccount() || context.Player == null)
                return null;
            var player = context.Player;
            var tower = Tower(player);
            var towerOperator = new DestinyTowerOperator(SharedEntityView<IDestinyTowerEntity>.Of(tower));
            var playerOperator = context.World.PlayerOperator(player.Entity);
            var vip = context.World.Templates.Rows("Vip").FirstOrDefault(row => row.GetByte("level") == player.Entity.VipLevel);
            bool needBuySweepCount;
            var error = towerOperator.CheckCanSweepDestinyTower(playerOperator,
                OperatorBase.TemplateManager.FindTemplateFromCache<VipTemplate>(vip == null ? null : vip.Id), DateTime.Now, out needBuySweepCount);
            if (error != GameErrorCode.Success)
                return CommandContext.Fail<SweepDestinyTowerResponse>(error);
            uint realMoney;
            towerOperator.SweepDestinyTower(playerOperator, DateTime.Now, out realMoney);
            player.DestinyTowerSweepCount = tower.SweepCount;
            player.DestinyTowerBuySweepCount = tower.BuySweepCount;
            player.DestinyTowerLastSweepTime = tower.LastSweepTime;
            var response = new SweepDestinyTowerResponse { Result = GameErrorCode.Success };
            for (byte layer = 1; layer < tower.Layer; layer++)
            {
                var boss = LayerRow(context, layer);
                if (boss == null) continue;
                foreach (var item in Drops(boss))
                {
                    TemplateWithCount counted;
                    if (!response.Items.TryGetValue(item, out counted))
                        response.Items[item] = counted = new TemplateWithCount { TemplateId = item };
                    counted.Count++;
                    player.Entity.ItemInventory.AddItem(item, 1);
                }
            }
            return response;
        }
    }
}
