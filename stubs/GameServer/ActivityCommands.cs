// Part of the game server stand-in: the activities (their basic data, the countdown gift, the login pokemon gift).
using System;
using System.Collections.Generic;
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
    /// The activities: no activity of the activity screen's scripts runs (their data is an empty json object); the
    /// countdown gifts (ActivityCountdownGift.xml) and the login pokemon gifts (ActivityLoginPokemonGift.xml) give
    /// what their rows name into the player's bags.
    /// </summary>
    public static class ActivityCommands
    {
        public static void Register(CommandTable table)
        {
            table.Add(CommandCodes.CGetActivityBasicData, BasicData);
            table.Add(CommandCodes.CGetCountdownGift, CountdownGift);
            table.Add(CommandCodes.CGetLoginPokemonGift, LoginPokemonGift);
        }

        private static ResponseBodyBase BasicData(CommandContext context)
        {
            if (!context.RequireAccount() || context.Player == null)
                return null;
            return new GetActivityBasicDataResponse { Result = GameErrorCode.Success, DataString = "{}" };
        }

        /// <summary>Puts COUNT of a pokemon, an equipment or an item (whichever template the id names) in the bags.</summary>
        private static void Give(World world, PlayerEntity entity, string templateId, int count)
        {
            for (var i = 0; i < count && world.Templates.Find("Pokemon", templateId) != null; i++)
                world.AddNewPokemon(entity, templateId, 1);
            for (var i = 0; i < count && world.Templates.Find("PlayerEquipment", templateId) != null; i++)
                world.AddNewEquipment(entity, templateId);
            if (world.Templates.Find("PokemonItem", templateId) != null)
                entity.ItemInventory.AddItem(templateId, count);
        }

        /// <summary>The gift of the requested serial number, when it is the next one (ActivityNotFound otherwise).</summary>
        private static ResponseBodyBase CountdownGift(CommandContext context)
        {
            if (!context.RequireAccount() || context.Player == null)
                return null;
            var request = context.RequestAs<GetActivityAwardRequest>();
            var info = context.Player.CountdownGift;
            var next = info.HasAwardedActivityList.Count == 0 ? 1 : info.HasAwardedActivityList.Max() + 1;
            var gift = request == null || request.ActivitySerialNumber != next ? null
                : context.World.Templates.Rows("ActivityCountdownGift").FirstOrDefault(row => row.GetInt32("serialnumber") == next);
            if (gift == null)
                return CommandContext.Fail<GetCountdownGiftResponse>(GameErrorCode.ActivityNotFound);
            Give(context.World, context.Player.Entity, gift.Get("templateid"), gift.GetInt32("count", 1));
            info.HasAwardedActivityList.Add(next);
            info.LastAwardTime = DateTime.Now;
            return new GetCountdownGiftResponse { Result = GameErrorCode.Success, AwardTime = info.LastAwardTime };
        }

        /// <summary>
        /// The login gift of the requested serial number, once (LoginActivityAwardHasReceived), from the day the player
        /// has logged in requirelogindays days since its creation (NotReachActivityAwardTime before).
        /// </summary>
        private static ResponseBodyBase LoginPokemonGift(CommandContext context)
        {
            if (!context.RequireAccount() || context.Player == null)
                return null;
            var request = context.RequestAs<GetActivityAwardRequest>();
            var player = context.Player;
            var gift = request == null ? null : LoginGifts(context.World).FirstOrDefault(row => row.GetAttribute("serialnumber") == request.ActivitySerialNumber.ToString());
            if (gift == null)
                return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.ActivityNotFound);
            if (player.AwardedLoginPokemonActivityNumbers.Contains(request.ActivitySerialNumber))
                return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.LoginActivityAwardHasReceived);
            if (DateTime.Now.Date < player.Entity.CreateTime.Date.AddDays(int.Parse(gift.GetAttribute("requirelogindays")) - 1))
                return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.NotReachActivityAwardTime);
            foreach (XmlElement item in gift.SelectNodes("Awards/Item"))
                Give(context.World, player.Entity, item.GetAttribute("templateid"), int.Parse(item.GetAttribute("count")));
            player.AwardedLoginPokemonActivityNumbers.Add(request.ActivitySerialNumber);
            return new ErrorCodeResponse { Result = GameErrorCode.Success };
        }

        /// <summary>The rows of ActivityLoginPokemonGift.xml as elements (their awards are grandchildren).</summary>
        private static IEnumerable<XmlElement> LoginGifts(World world)
        {
            return world.Templates.Rows("ActivityLoginPokemonGift").Select(row => row.Element);
        }
    }
}
