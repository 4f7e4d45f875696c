/*
 * Returns a refreshed shop and the player's remaining RealMoney. The body is the shop entity,
 * handled through PacketUnity, then RealMoney as a 32-bit value.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CManualRefreshShopItems)]
    public class ManualRefreshShopItemsResponse : ResponseBodyBase
    {
        public ManualRefreshShopItemsResponse() : base()
        {
            // The right side names the ShopEntity type, so this calls the static factory rather
            // than reading the property.
            ShopEntity = ShopEntity.CreateForNet();
        }

        public ShopEntity ShopEntity { get; set; }

        public UInt32 RealMoney { get; set; }

		protected override void UnpackResponseBody(IByteStreamSerializer reader)
		{
            ShopEntity = PacketUnity.ReadShopEntity(reader);
            RealMoney = reader.ReadUInt32();
		}

		protected override void PackResponseBody(IByteStreamSerializer writer)
		{
            PacketUnity.Write(writer, ShopEntity);
            writer.Write(RealMoney);
		}
    }
}
