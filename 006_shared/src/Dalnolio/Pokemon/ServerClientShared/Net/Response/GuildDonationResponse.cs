/*
 * Carries the result of a guild donation as a fixed sequence of untagged fields: a timestamp, a
 * one-byte count, a 32-bit value, four 64-bit values and a one-byte level. Pack and unpack mirror
 * each other, so any field change has to be made in both methods in the same position.
 */
using System;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CGuildDonation)]
    public class GuildDonationResponse : ResponseBodyBase
    {
        public GuildDonationResponse()
        {
        }

        public byte HasDonatedCountToday { get; set; }

        public DateTime LastDonationTime { get; set; }

        public uint RealMoneyLeft { get; set; }

        public ulong AddContribution { get; set; }

        public ulong Contribution { get; set; }

        public ulong AddTotalContribution { get; set; }

        public ulong TotalContribution { get; set; }

        public byte Level { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // On the wire, LastDonationTime comes before HasDonatedCountToday, unlike the property
            // declaration order; only the order inside these two methods matters.
            this.LastDonationTime = reader.ReadDateTime();
            // A single byte, so the count ranges from 0 to 255.
            this.HasDonatedCountToday = reader.ReadByte();
            // RealMoneyLeft is 32-bit, narrower than the 64-bit contribution values that follow
            // it.
            this.RealMoneyLeft = reader.ReadUInt32();
            this.AddContribution = reader.ReadUInt64();
            this.Contribution = reader.ReadUInt64();
            this.AddTotalContribution = reader.ReadUInt64();
            this.TotalContribution = reader.ReadUInt64();
            this.Level = reader.ReadByte();
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(this.LastDonationTime);
            writer.Write(this.HasDonatedCountToday);
            writer.Write(this.RealMoneyLeft);
            writer.Write(this.AddContribution);
            writer.Write(this.Contribution);
            writer.Write(this.AddTotalContribution);
            writer.Write(this.TotalContribution);
            writer.Write(this.Level);
        }
    }
}
