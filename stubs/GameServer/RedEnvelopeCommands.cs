// Part of the game server stand-in: grabbing a red envelope (the envelopes on offer reach the client with the status poll).
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Stubs.GameServer
{
    public static class RedEnvelopeCommands
    {
        public static void Register(CommandTable table)
        {
            table.Add(CommandCodes.Client_GetRedEnvelope, GetRedEnvelope);
        }

        /// <summary>The envelopes the player has not grabbed and that are not used up (the status poll carries them).</summary>
        internal static List<RedEnvelopEntity> OnOffer(World world, PlayerState player)
        {
            return world.RedEnvelopes
                .Where(e => !e.GrabbedBy.Contains(player.Id) && e.GrabbedBy.Count < e.Entity.SendCount)
                .Select(e => e.Entity).ToList();
        }

        /// <summary>
        /// One grab of an envelope on offer (ArgumentInvalid for one the player grabbed or that is used up): its money
        /// goes to the player, its diamonds count on the red envelope rank list.
        /// </summary>
        private static ResponseBodyBase GetRedEnvelope(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var request = context.RequestAs<SimpleGuidRequest>();
            var player = context.Player;
            if (player == null || request == null)
                return CommandContext.Fail<GetRedEnvelopeResponse>(GameErrorCode.PlayerNotFound);
            var envelope = context.World.RedEnvelopes.FirstOrDefault(e => e.Entity.EnvelopeId == request.Id);
            if (envelope == null || envelope.GrabbedBy.Contains(player.Id) || envelope.GrabbedBy.Count >= envelope.Entity.SendCount)
                return CommandContext.Fail<GetRedEnvelopeResponse>(GameErrorCode.ArgumentInvalid);
            envelope.GrabbedBy.Add(player.Id);
            player.Entity.GameMoney += envelope.GameMoney;
            player.Entity.RealMoney += envelope.RealMoney;
            uint diamonds;
            context.World.RedEnvelopeDiamonds.TryGetValue(player.Id, out diamonds);
            context.World.RedEnvelopeDiamonds[player.Id] = diamonds + envelope.RealMoney;
            var award = new AwardFromRedEnvelope { GameMoneyAddition = envelope.GameMoney, RealMoneyAddition = envelope.RealMoney };
            return new GetRedEnvelopeResponse { Result = GameErrorCode.Success, AwardFromRedEnvelope = award };
        }
    }
}
