/*
 * Carries one shop entity for both opening the shop and its automatic refresh, read and written
 * whole through PacketUnity.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

    [ResponseBodyFor(CommandCodes.COpenShop,
        CommandCodes.CAutoRefreshShopItems)]
    public class GetShopItemsResponse : ResponseBodyBase
    {
        public GetShopItemsResponse()
        {
            // CreateForNet gives a new response a shop value before any Unpack replaces it with
            // the one read from the stream.
            ShopEntity = ShopEntity.CreateForNet();
        }

        public ShopEntity ShopEntity { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            ShopEntity = PacketUnity.ReadShopEntity(reader);
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            PacketUnity.Write(writer, ShopEntity);
        }
    }
}
