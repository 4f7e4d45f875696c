/*
 * Carries the result of an evolve command as four fixed fields: template id string, pokemon fight
 * point, game money and player fight point. They are written and read in that exact order.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CEvolve)]
    public class EvolveResponse : ResponseBodyBase
    {
        public EvolveResponse() { }
        public string PokeTemplateId { get; set; }
        public UInt32 PokemonFightPoint { get; set; }
        public UInt64 GameMoney { get; set; }

        public UInt32 PlayerFightPoint { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // The widths must match the writer's calls: a string, then 32, 64 and 32 unsigned
            // bits.
            this.PokeTemplateId = reader.ReadString();
            this.PokemonFightPoint = reader.ReadUInt32();
            this.GameMoney = reader.ReadUInt64();
            this.PlayerFightPoint = reader.ReadUInt32();
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(this.PokeTemplateId);
            writer.Write(this.PokemonFightPoint);
            writer.Write(this.GameMoney);
            writer.Write(this.PlayerFightPoint);
        }
    }
}
