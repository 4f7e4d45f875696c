/*
 * Returns a 32-bit and a 64-bit value for an equipment level-up, written and read in the same
 * order with no count or tags.
 */
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CLevelUpPlayerEquipment)]
    public class LevelUpPlayerEquipmentResponse : ResponseBodyBase
    {
        public LevelUpPlayerEquipmentResponse()
        {
        }

        public uint EnhanceFightPoint { get; set; }

        public ulong GameMoney { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // Keep this order in step with PackResponseBody; reading GameMoney first would assign
            // the wrong bytes to both properties.
            EnhanceFightPoint = reader.ReadUInt32();
            GameMoney = reader.ReadUInt64();
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(EnhanceFightPoint);
            writer.Write(GameMoney);
        }
    }
}
