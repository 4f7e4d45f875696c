/*
 * Carries the result of a guild check-in as untagged fields in one fixed order: a timestamp, four
 * 64-bit counters and a one-byte level.
 */
using System;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CGuildCheckIn)]
    public class GuildCheckInResponse : ResponseBodyBase
    {
        public GuildCheckInResponse()
        {
        }

        public DateTime LastCheckInTime { get; set; }

        public ulong AddContribution { get; set; }

        public ulong Contribution { get; set; }

        public ulong AddTotalContribution { get; set; }

        public ulong TotalContribution { get; set; }

        public byte Level { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // The field order here must match PackResponseBody exactly: DateTime, four UInt64
            // values, then one byte. The stream carries no tags, so reordering or inserting a
            // field shifts every later value.
            this.LastCheckInTime = reader.ReadDateTime();
            this.AddContribution = reader.ReadUInt64();
            this.Contribution = reader.ReadUInt64();
            this.AddTotalContribution = reader.ReadUInt64();
            this.TotalContribution = reader.ReadUInt64();
            this.Level = reader.ReadByte();
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // Level is written as one byte, so it holds 0 to 255.
            writer.Write(this.LastCheckInTime);
            writer.Write(this.AddContribution);
            writer.Write(this.Contribution);
            writer.Write(this.AddTotalContribution);
            writer.Write(this.TotalContribution);
            writer.Write(this.Level);
        }
    }
}
