/*
 * Carries the arena shop's state for both the open-shop and auto-refresh commands, moving one
 * ArenaShopEntity through PacketUnity in both directions.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

    [ResponseBodyFor(CommandCodes.COpenArenaShop,
        CommandCodes.CAutoRefreshArenaShopItems)]
    public class GetArenaShopItemsResponse : ResponseBodyBase
    {
        public GetArenaShopItemsResponse()
        {
            ShopEntity = ArenaShopEntity.CreateForNet();
        }

        public ArenaShopEntity ShopEntity { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            ShopEntity = PacketUnity.ReadArenaShopEntity(reader);
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // A null entity is replaced with a fresh net entity, so the writer always emits a full
            // body the reader can parse.
            ShopEntity = ShopEntity ?? ArenaShopEntity.CreateForNet();
            PacketUnity.Write(writer, ShopEntity);
        }
    }
}
