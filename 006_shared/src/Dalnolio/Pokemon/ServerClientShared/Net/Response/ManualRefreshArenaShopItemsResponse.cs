/*
 * Returns a refreshed arena shop and the player's remaining Honor. The body holds the shop entity,
 * written and read through PacketUnity, followed by Honor as a 32-bit value.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CManualRefreshArenaShopItems)]
    public class ManualRefreshArenaShopItemsResponse : ResponseBodyBase
    {
        public ManualRefreshArenaShopItemsResponse() : base()
        {
            // Gives a non-null shop so a new instance can be packed. UnpackResponseBody replaces
            // it with the entity it reads.
            ShopEntity = ArenaShopEntity.CreateForNet();
        }

        public ArenaShopEntity ShopEntity { get; set; }

        public UInt32 Honor { get; set; }

		protected override void UnpackResponseBody(IByteStreamSerializer reader)
		{
            ShopEntity = PacketUnity.ReadArenaShopEntity(reader);
            Honor = reader.ReadUInt32();
		}

		protected override void PackResponseBody(IByteStreamSerializer writer)
		{
            PacketUnity.Write(writer, ShopEntity);
            writer.Write(Honor);
		}
    }
}
