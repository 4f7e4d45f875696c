/*
 * Carries the result of a berry steal to the client: berries by template id with counts, how many
 * were stolen, and the game money gained. PackResponseBody and UnpackResponseBody must keep the
 * same field order, because the stream has no field tags.
 */
using System.Collections.Generic;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CStealBerry)]
    public class StealBerryResponse : ResponseBodyBase
    {
        public StealBerryResponse()
        {
            Berries = new Dictionary<string, short>();
        }

        /// <summary>
        /// berry item template id - count
        /// </summary>
        public Dictionary<string, short> Berries { get; set; }

        /// <summary>
        /// how many berries were stolen
        /// </summary>
        public int StealCount { get; set; }

        public ulong IncreasedGameMoney { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            this.Berries = new Dictionary<string, short>();
            var count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                // Dictionary.Add throws if the stream repeats a template id. The key is read
                // before its Int16 count because C# evaluates arguments left to right.
                this.Berries.Add(reader.ReadString(), reader.ReadInt16());
            }
            this.StealCount = reader.ReadInt32();
            this.IncreasedGameMoney = reader.ReadUInt64();
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // A null Berries is packed as an empty map, which gives a zero count byte.
            this.Berries = this.Berries ?? new Dictionary<string, short>();
            writer.Write((byte)this.Berries.Count);
            foreach (var berry in this.Berries)
            {
                writer.Write(berry.Key);
                writer.Write(berry.Value);
            }
            writer.Write(this.StealCount);
            writer.Write(this.IncreasedGameMoney);
        }
    }
}
