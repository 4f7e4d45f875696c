/*
 * Carries the result of placing a payment order: the player's real money, a base real-money count,
 * the VIP level and a list of order records. PackResponseBody and UnpackResponseBody must keep the
 * same field order, since the reader relies only on position. The order list is prefixed by a
 * one-byte count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CMakeOrder)]
    public class MakeOrderResponse : ResponseBodyBase
    {
        public MakeOrderResponse()
            : base()
        {
            // Starts with an empty list so UnpackResponseBody can append to it and
            // PackResponseBody can read Count without a null check.
            OrderInfos = new List<OrderInfo>();
        }

		public UInt32 RealMoney { get; set; }
		public UInt32 BaseRealMoneyCount { get; set; }
        public byte VipLevel { get; set; }
		public List<OrderInfo> OrderInfos { get; set; }

		protected override void UnpackResponseBody(IByteStreamSerializer reader)
		{
            RealMoney = reader.ReadUInt32();
            BaseRealMoneyCount = reader.ReadUInt32();
            VipLevel = reader.ReadByte();
            // The record count is a single byte, so the loop reads between 0 and 255 records.
            var count = reader.ReadByte();
            for (int i = 0; i < count; ++i)
            {
                var info = new OrderInfo();
                info.OrderId = reader.ReadString();
                info.OrderType = reader.ReadString();
                // Status travels as one byte and is cast back to OrderStatus, so
                // PackResponseBody's write of Status must produce that one byte.
                info.Status = (OrderStatus)reader.ReadByte();
                info.IncreaseRealMoney = reader.ReadUInt32();
                info.BaseRealMoney = reader.ReadUInt32();
                OrderInfos.Add(info);
            }
		}

		protected override void PackResponseBody(IByteStreamSerializer writer)
		{
            writer.Write(RealMoney);
            writer.Write(BaseRealMoneyCount);
            writer.Write(VipLevel);
            // The count is narrowed to a byte to match the ReadByte in UnpackResponseBody.
            writer.Write((byte)OrderInfos.Count);
            foreach (var info in OrderInfos)
            {
                writer.Write(info.OrderId);
                writer.Write(info.OrderType);
                writer.Write((Enum)info.Status);
                writer.Write(info.IncreaseRealMoney);
                writer.Write(info.BaseRealMoney);
            }
		}
    }
}
