/*
 * Body for CRefreshEffortByRealMoney holding a pokemon Guid and a 32-bit refresh count, written by
 * PackBody and read by UnpackBody in the order Guid then count.
 */
using System;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Request
{
    [RequestBodyFor(CommandCodes.CRefreshEffortByRealMoney)]
    public class RefreshEffortByRealMoneyRequest : PacketBodyBase
    {
        private Guid pokemonId;
        private int refeshCount;

        public RefreshEffortByRealMoneyRequest()
        {
        }

        public Guid PokemonId
        {
            get { return this.pokemonId; }
            set { this.pokemonId = value; }
        }

        public int RefreshCount
        {
            get { return this.refeshCount; }
            set { this.refeshCount = value; }
        }

        /// <summary>
        /// Reads the Guid first and then the Int32, matching PackBody; the count is signed and not
        /// range-checked here, so any Int32 passes through.
        /// </summary>
        protected override void UnpackBody(IByteStreamSerializer reader)
        {
            this.PokemonId = reader.ReadGuid();
            this.RefreshCount = reader.ReadInt32();
        }

        protected override void PackBody(IByteStreamSerializer writer)
        {
            writer.Write(this.PokemonId);
            writer.Write(this.RefreshCount);
        }
    }
}
