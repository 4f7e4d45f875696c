/*
 * Returns the result of rerolling a player's equipment. The body holds the rerolled attributes
 * keyed by fight-attribute type, then the real money, the game money and two fight-point values.
 * The attributes are prefixed by a one-byte count and written through PacketUnity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CRefreshPlayerEquipment)]
    public class RefreshPlayerEquipmentResponse : ResponseBodyBase
    {
        public RefreshPlayerEquipmentResponse()
            : base()
        {
            // Starts empty so unpacking can add entries and packing can read Count.
            RandomAttributes = new Dictionary<FightAttributeTypes, PlayerEquipmentAttribute>();
        }

        /// <summary>
        /// 更新了的装备属性
        /// </summary>
        public Dictionary<FightAttributeTypes, PlayerEquipmentAttribute> RandomAttributes { get; set; }

        /// <summary>
        /// 洗炼以后的真实货币数
        /// </summary>
        public UInt32 RealMoney { get; set; }

        /// <summary>
        /// 洗炼以后的游戏货币数
        /// </summary>
        public UInt64 GameMoney { get; set; }

        public UInt32 BaseFightPoint { get; set; }

        public UInt32 EnhanceFightPoint { get; set; }

		protected override void UnpackResponseBody(IByteStreamSerializer reader)
		{
            // At most 255 attributes can be read, because the count is a single byte.
            byte count = reader.ReadByte();
            for (int i = 0; i < count; ++ i)
            {
                var att = PacketUnity.ReadPlayerEquipmentAttribute(reader);
                // Each entry is keyed by the Type read with it. A repeated type in one body makes
                // Dictionary.Add throw ArgumentException.
                RandomAttributes.Add(att.Type, att);
            }
            RealMoney = reader.ReadUInt32();
            GameMoney = reader.ReadUInt64();
            BaseFightPoint = reader.ReadUInt32();
            EnhanceFightPoint = reader.ReadUInt32();
		}

		protected override void PackResponseBody(IByteStreamSerializer writer)
		{
            // The count is narrowed to a byte to match the ReadByte when reading.
            writer.Write((byte)RandomAttributes.Count);
            foreach (var kvp in RandomAttributes)
            {
                // Only the value is written, and the reader rebuilds the key from Value.Type. An
                // entry whose key differs from its Type comes back under its Type after a round
                // trip.
                PacketUnity.Write(writer, kvp.Value);
            }
            writer.Write(RealMoney);
            writer.Write(GameMoney);
            writer.Write(BaseFightPoint);
            writer.Write(EnhanceFightPoint);
        }
    }
}
