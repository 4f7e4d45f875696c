// Part of the game server stand-in: the account's players on a server (list, create, select) and the status poll.
using System;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Stubs.GameServer
{
    public static class PlayerCommands
    {
        public static void Register(CommandTable table)
        {
            table.Add(CommandCodes.GetPlayerList, GetPlayerList);
            table.Add(CommandCodes.CreatePlayer, CreatePlayer);
            table.Add(CommandCodes.SelectPlayer, SelectPlayer);
            table.Add(CommandCodes.UpdatePlayerStatus, UpdatePlayerStatus);
            table.Add(CommandCodes.FinishTutorial, FinishTutorial);
            table.Add(CommandCodes.FinishWelcome, FinishWelcome);
        }

        /// <summary>The session account's players on this server.</summary>
        private static ResponseBodyBase GetPlayerList(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var players = new PlayerEntitiesInServer();
            foreach (var player in context.World.PlayersOf(context.Account, context.ServerPath))
                players.Players.Add(LoginPlayerEntity.CreateLoginPlayerEntity(player.Id, player.Entity.Name, player.Entity.TemplateId));
            return new GetPlayerEntitiesInServerResponse { Result = GameErrorCode.Success, Players = players };
        }

        /// <summary>
        /// Makes the account's player on this server from the Player.xml row the request names
        /// (CreatePlayerNotFound if none), one per account and server (NoMorePlayerCreationAllowed),
        /// its name unique on the server (PlayerNameHasExist), and selects it.
        /// </summary>
        private static ResponseBodyBase CreatePlayer(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var request = context.RequestAs<CreatePlayerRequest>();
            var name = request == null ? string.Empty : (request.PlayerName ?? string.Empty).Trim();
            if (name.Length == 0)
                return CommandContext.Fail<SelectPlayerResponse>(GameErrorCode.ArgumentInvalid);
            var template = context.World.Templates.Find("Player", request.TemplateId);
            if (template == null)
                return CommandContext.Fail<SelectPlayerResponse>(GameErrorCode.CreatePlayerNotFound);
            if (context.World.PlayersOf(context.Account, context.ServerPath).Count > 0)
                return CommandContext.Fail<SelectPlayerResponse>(GameErrorCode.NoMorePlayerCreationAllowed);
            if (context.World.FindPlayerByName(context.ServerPath, name) != null)
                return CommandContext.Fail<SelectPlayerResponse>(GameErrorCode.PlayerNameHasExist);

            var player = context.World.CreatePlayer(context.Account, context.ServerPath, name, template);
            context.Account.SelectedPlayers[context.ServerPath] = player.Id;
            return Selected(player);
        }

        /// <summary>Selects one of the account's players on this server (PlayerNotFound otherwise).</summary>
        private static ResponseBodyBase SelectPlayer(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var request = context.RequestAs<SimpleGuidRequest>();
            var player = request == null ? null : context.World.FindPlayer(request.Id);
            if (player == null || player.Account != context.Account ||
                !string.Equals(player.ServerPath, context.ServerPath, StringComparison.OrdinalIgnoreCase))
                return CommandContext.Fail<SelectPlayerResponse>(GameErrorCode.PlayerNotFound);
            var response = Selected(player);
            StageCommands.FightOffLine(context.World, player, response);
            player.Entity.LastActiveTime = DateTime.Now;
            context.Account.SelectedPlayers[context.ServerPath] = player.Id;
            return response;
        }

        /// <summary>The main menu's welcome of a new player is through: its award process is finished.</summary>
        private static ResponseBodyBase FinishWelcome(CommandContext context)
        {
            if (!context.RequireAccount() || context.Player == null)
                return null;
            context.Player.Entity.FinishAwardProcess = true;
            return new ErrorCodeResponse { Result = GameErrorCode.Success };
        }

        /// <summary>A tutorial step is through: its serial number is set in the player's TutorialEntity, which SelectPlayer hands back.</summary>
        private static ResponseBodyBase FinishTutorial(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var request = context.RequestAs<SimpleInt32Request>();
            if (context.Player == null)
                return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.PlayerNotFound);
            if (request == null || request.SerialNumber < 0)
                return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.ArgumentInvalid);
            context.Player.Tutorial.SetFlag(request.SerialNumber);
            return new ErrorCodeResponse { Result = GameErrorCode.Success };
        }

        /// <summary>The 30 s status poll: the new mails and the friend applications waiting (the stand-in runs nothing else on its own).</summary>
        private static ResponseBodyBase UpdatePlayerStatus(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var player = context.Player;
            if (player == null)
                return CommandContext.Fail<StatusChangeResponse>(GameErrorCode.PlayerNotFound);
            player.Entity.LastActiveTime = DateTime.Now;
            var status = MailCommands.WithNewMailCount(StatusEntity.CreateForNet(), player);
            status.NewFriendRequestCount = (uint)FriendCommands.Applicants(context.World, player).Count();
            return new StatusChangeResponse
            {
                Result = GameErrorCode.Success,
                StatusEntity = status,
                Record = new MutipleFightRecord(),
                PlayerChangesAfterFight = new PlayerChangesAfterFight(),
                ActivityBasicDataString = string.Empty,
                RedEnvelopEntities = RedEnvelopeCommands.OnOffer(context.World, player)
            };
        }

        /// <summary>The SelectPlayerResponse for a player: the entity and what the world keeps beside it.</summary>
        internal static SelectPlayerResponse Selected(PlayerState player)
        {
            return new SelectPlayerResponse
            {
                Result = GameErrorCode.Success,
                Player = player.Entity,
                TutorialEntity = player.Tutorial,
                ApplyFriendCount = player.ApplyFriendCount,
                DestinyTowerLayer = player.DestinyTowerLayer,
                DestinyTowerSweepCount = player.DestinyTowerSweepCount,
                RechargeEntity = player.Recharge,
                GachaEntity = player.Gacha,
                FriendList = player.FriendList,
                AppliedFriendList = player.AppliedFriendList,
                RemainTreeRipeTime = TimeSpan.Zero,
                Record = new MutipleFightRecord(),
                PlayerChangesAfterFight = new PlayerChangesAfterFight(),
                CountdownGiftInfo = player.CountdownGift,
                AwardedLoginPokemonActivityNumbers = player.AwardedLoginPokemonActivityNumbers
            };
        }
    }
}
