/*
 * Returns the berries gathered and the game money gained, for CGatherBerry. The berries are a
 * one-byte count of template id strings, each followed by an Int16 count. The money follows the
 * map as an unsigned 64-bit value.
 */
using System.Collections.Generic;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CGatherBerry)]
    public class GatherBerryResponse : ResponseBodyBase
    {
        public GatherBerryResponse()
        {
            Berries = new Dictionary<string, short>();
        }

        /// <summary>
        /// berry item template id - count
        /// </summary>
        public Dictionary<string, short> Berries { get; set; }

        public ulong IncreasedGameMoney { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            Berries = new Dictionary<string, short>();
            var count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                // Dictionary.Add throws if the stream repeats a template id, which stops the
                // unpack partway through.
                Berries.Add(reader.ReadString(), reader.ReadInt16());
            }
            IncreasedGameMoney = reader.ReadUInt64();
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            Berries = Berries ?? new Dictionary<string, short>();
            writer.Write((byte)Berries.Count);
            foreach (var berry in Berries)
            {
                writer.Write(berry.Key);
                writer.Write(berry.Value);
            }
            // The money is written after the map, so UnpackResponseBody reads it only once every
            // berry entry has been consumed.
            writer.Write(IncreasedGameMoney);
        }
    }
}
