/*
 * Carries a pokemon id and a room title for CCreateRoom, written as a Guid and then a string;
 * UnpackBody reads them back in that same order.
 */
using System;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Request
{
    [RequestBodyFor(CommandCodes.CCreateRoom)]
    public class CreateRoomRequest : PacketBodyBase
    {
        public CreateRoomRequest()
        {
        }

        public Guid PokemonId { get; set; }

        public string Title { get; set; }

        protected override void UnpackBody(IByteStreamSerializer reader)
        {
            this.PokemonId = reader.ReadGuid();
            this.Title = reader.ReadString();
        }

        protected override void PackBody(IByteStreamSerializer writer)
        {
            writer.Write(this.PokemonId);
            writer.Write(this.Title);
        }
    }
}
