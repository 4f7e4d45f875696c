/*
 * Carries a shop purchase result shared by the single-item and buy-all commands: real and game
 * money totals, the bought items, any equipment entities gained, and, only when the shop was
 * refreshed, the new shop state. Lists are prefixed by one-byte counts, and the refresh flag
 * decides whether a shop block follows, so both methods must test the same flag.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CBuyShopItems, CommandCodes.CBuyAllShopItems)]
    public class BuyItemsResponse : ResponseBodyBase
    {
        public BuyItemsResponse()
        {
            ShopItems = new List<TemplateWithCount>();
            PlayerEquipments = new List<PlayerEquipmentEntity>();
        }

        #region Fields

        public uint RealMoney { get; set; }
        public ulong GameMoney { get; set; }
        public List<TemplateWithCount> ShopItems { get; set; }
        public List<PlayerEquipmentEntity> PlayerEquipments { get; set; }
        public bool IsRefreshedShop { get; set; }
        public ShopEntity ShopEntity { get; set; }
        #endregion

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            RealMoney = reader.ReadUInt32();
            GameMoney = reader.ReadUInt64();
            var count = reader.ReadByte();
            for (int i = 0; i < count; i++)
            {
                // The initializer reads the template id string before the count byte, the same
                // order the writer uses.
                ShopItems.Add(new TemplateWithCount { TemplateId = reader.ReadString(), Count = reader.ReadByte() });
            }

            count = reader.ReadByte();
            for (int i = 0; i < count; i++)
            {
                PlayerEquipments.Add(PacketUnity.ReadPlayerEquipmentEntity(reader));
            }

            IsRefreshedShop = reader.ReadBoolean();
            // When the flag is false no shop block is in the stream, and ShopEntity keeps its
            // previous value, which is null on a fresh object.
            if (IsRefreshedShop)
            {
                ShopEntity = PacketUnity.ReadShopEntity(reader);
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(RealMoney);
            writer.Write(GameMoney);
            writer.Write((byte)ShopItems.Count);
            foreach (var item in ShopItems)
            {
                writer.Write(item.TemplateId);
                writer.Write((byte)item.Count);
            }
            // The equipment and item lists must each stay within 255 entries to fit their one-byte
            // counts.
            writer.Write((byte)PlayerEquipments.Count);
            foreach (var entity in PlayerEquipments)
            {
                PacketUnity.Write(writer, entity);
            }
            writer.Write(IsRefreshedShop);
            if (IsRefreshedShop)
            {
                PacketUnity.Write(writer, ShopEntity);
            }
        }

    }
}
