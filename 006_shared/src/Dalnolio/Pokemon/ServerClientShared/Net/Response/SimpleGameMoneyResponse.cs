/*
 * Returns the player's game money as one unsigned 64-bit value. Several commands share this body,
 * and other responses extend this class to carry it.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    /// <summary>
    /// An answer that carries the player's game money after the operation.
    /// </summary>
    [ResponseBodyFor(CommandCodes.CLearnPlayerSkill,
        CommandCodes.CDrillPlayerEquipment,
        CommandCodes.CSellPlayerEquipments)]
    public class SimpleGameMoneyResponse : ResponseBodyBase
    {
        public SimpleGameMoneyResponse()
        {
        }

        public ulong GameMoney { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // Read as UInt64 to match the ulong overload Pack writes with.
            this.GameMoney = reader.ReadUInt64();
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(this.GameMoney);
        }
    }
}
