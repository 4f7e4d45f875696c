/*
 * Carries the player's item inventory entity, with reading and writing both handed to PacketUnity.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

    [ResponseBodyFor(CommandCodes.CGetItems)]
    public class GetItemsResponse : ResponseBodyBase
    {
        public GetItemsResponse()
        {
        }

        public ItemInventoryEntity ItemInventory { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            ItemInventory = PacketUnity.ReadItemInventoryEntity(reader);
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // No empty default replaces a null ItemInventory here; whatever the property holds
            // goes straight to PacketUnity.Write.
            PacketUnity.Write(writer, ItemInventory);
        }
    }
}
