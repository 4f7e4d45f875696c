/*
 * Carries the player's equipment inventory entity, with both directions handed to PacketUnity.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    using Dalnolio.Pokemon.ServerClientShared.Definations;
    using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

    [ResponseBodyFor(CommandCodes.CGetPlayerEquipments)]
    public class GetPlayerEquipmentsResponse : ResponseBodyBase
    {
        public GetPlayerEquipmentsResponse()
        {
        }

        /// <summary>
        /// Left null by the constructor and set only when Unpack reads it from the stream or a
        /// caller assigns it.
        /// </summary>
        public PlayerEquipmentInventoryEntity PlayerEquipmentInventory { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            PlayerEquipmentInventory = PacketUnity.ReadPlayerEquipmentInventoryEntity(reader);
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // The value is written as it stands. Unlike the gallery response, no empty inventory
            // replaces a null one.
            PacketUnity.Write(writer, PlayerEquipmentInventory);
        }
    }
}
