/*
 * Returns a success flag, a 32-bit value and a 64-bit money value for a jewel level-up. It is also
 * the base of the equipped-jewel response, which appends its own field to this layout.
 */
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CLevelUpJewel)]
    public class LevelUpJewelResponse : ResponseBodyBase
    {
        public LevelUpJewelResponse()
        {
        }

        public bool IsSuccess { get; set; }

        public uint LuckPoint { get; set; }

        public ulong GameMoney { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // Subclasses run these methods before handling their own fields, so changing this
            // order or adding a field here also shifts every subclass field.
            IsSuccess = reader.ReadBoolean();
            LuckPoint = reader.ReadUInt32();
            GameMoney = reader.ReadUInt64();
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(IsSuccess);
            writer.Write(LuckPoint);
            writer.Write(GameMoney);
        }
    }
}
