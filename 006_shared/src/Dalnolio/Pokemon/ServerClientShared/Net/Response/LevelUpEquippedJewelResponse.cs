/*
 * Extends the jewel level-up response with one 32-bit value appended after the base fields. It
 * reuses the base class's pack and unpack, so both layouts share the same prefix.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CLevelUpEquippedJewel)]
    public class LevelUpEquippedJewelResponse : LevelUpJewelResponse
    {
        public LevelUpEquippedJewelResponse()
            :base()
        {
        }

        /// <summary>
        /// 增加宝石对装备造成的战斗力增加量
        /// </summary>
        public uint EnhanceFightPoint { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // Calling base first keeps IsSuccess, LuckPoint and GameMoney at the front, and
            // EnhanceFightPoint is read after them, mirroring PackResponseBody.
            base.UnpackResponseBody(reader);
            EnhanceFightPoint = reader.ReadUInt32();
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            base.PackResponseBody(writer);
            writer.Write(EnhanceFightPoint);
        }
    }
}
