/*
 * Carries the state of a group PvE fight: each member's memory data, the fight's start and end,
 * the current turn, the shared random seed and the members whose buff changed. It also carries the
 * monsters' starting blood, level and serial id for the turn. Pack and Unpack walk these fields in
 * one fixed order, and the two private helpers serialize each GroupMemberMemoryData field by field
 * in both directions.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    /// <summary>
    /// The state of the group competition (magnificent match) the player is in.
    /// </summary>
    [ResponseBodyFor(CommandCodes.CGetGroupPveFightInfo)]
    public class GroupPveFightInfoResponse : ResponseBodyBase
    {
        public GroupPveFightInfoResponse()
        {
            MemberMemoryDatas = new List<GroupMemberMemoryData>();
            BuffChangePlayers = new List<Guid>();
        }

        public List<GroupMemberMemoryData> MemberMemoryDatas { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public int CurrentTurn { get; set; }

        /// <summary>
        /// the seed of the fight's random numbers, the same on server and client
        /// </summary>
        public int Seed { get; set; }

        /// <summary>
        /// the members whose buff changed this turn
        /// </summary>
        public List<Guid> BuffChangePlayers { get; set; }

        /// <summary>
        /// Total monster blood at the start of the turn, an unsigned 64-bit value written and read
        /// as UInt64.
        /// </summary>
        public ulong TurnBeginTotalMonsterBlood { get; set; }

        /// <summary>
        /// the monsters' level
        /// </summary>
        public int Level { get; set; }

        public int TurnBeginMonsterSerialId { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // Unpack starts new lists for members and buff changes, so an earlier unpack leaves
            // nothing behind.
            this.MemberMemoryDatas = new List<GroupMemberMemoryData>();
            // The member count is one byte, so at most 255 members round-trip.
            var count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                this.MemberMemoryDatas.Add(ReadGroupMemberMemoryData(reader));
            }
            this.StartTime = reader.ReadDateTime();
            this.EndTime = reader.ReadDateTime();
            this.CurrentTurn = reader.ReadInt32();
            this.Seed = reader.ReadInt32();
            // The second list reuses count. It is read only after the four fixed fields that
            // follow the member list.
            this.BuffChangePlayers = new List<Guid>();
            count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                this.BuffChangePlayers.Add(reader.ReadGuid());
            }
            // This is read after the buff list and before Level and the serial id, matching Pack's
            // order.
            this.TurnBeginTotalMonsterBlood = reader.ReadUInt64();
            this.Level = reader.ReadInt32();
            this.TurnBeginMonsterSerialId = reader.ReadInt32();
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            this.MemberMemoryDatas = this.MemberMemoryDatas ?? new List<GroupMemberMemoryData>();
            writer.Write((byte)this.MemberMemoryDatas.Count);
            foreach (var member in this.MemberMemoryDatas)
            {
                // A null member is sent as a default GroupMemberMemoryData, which keeps the count
                // and the entries actually written in step.
                WriteGroupMemberMemoryData(writer, member ?? new GroupMemberMemoryData());
            }
            writer.Write(this.StartTime);
            writer.Write(this.EndTime);
            writer.Write(this.CurrentTurn);
            writer.Write(this.Seed);
            this.BuffChangePlayers = this.BuffChangePlayers ?? new List<Guid>();
            writer.Write((byte)this.BuffChangePlayers.Count);
            foreach (var id in this.BuffChangePlayers)
            {
                writer.Write(id);
            }
            writer.Write(this.TurnBeginTotalMonsterBlood);
            writer.Write(this.Level);
            writer.Write(this.TurnBeginMonsterSerialId);
        }

        /// <summary>
        /// Builds a member from nine fields in the order WriteGroupMemberMemoryData writes them.
        /// Object initializers run in textual order, so reordering these lines changes what is read
        /// from the wire.
        /// </summary>
        private static GroupMemberMemoryData ReadGroupMemberMemoryData(IByteStreamSerializer reader)
        {
            return new GroupMemberMemoryData
            {
                MemberId = reader.ReadGuid(),
                Name = reader.ReadString(),
                AvatarIconId = reader.ReadString(),
                AvatarIconUpLoadTime = reader.ReadDateTime(),
                FightPoint = reader.ReadUInt32(),
                Point = reader.ReadInt32(),
                InvicibleEndTurn = reader.ReadInt32(),
                MemberBuffEndTurn = reader.ReadInt32(),
                BeforeChangedBuffEndTurn = reader.ReadInt32()
            };
        }

        /// <summary>
        /// Writes the nine member fields in the order ReadGroupMemberMemoryData reads them. A field
        /// added here must be added at the same position there.
        /// </summary>
        private static void WriteGroupMemberMemoryData(IByteStreamSerializer writer, GroupMemberMemoryData member)
        {
            writer.Write(member.MemberId);
            writer.Write(member.Name);
            writer.Write(member.AvatarIconId);
            writer.Write(member.AvatarIconUpLoadTime);
            writer.Write(member.FightPoint);
            writer.Write(member.Point);
            writer.Write(member.InvicibleEndTurn);
            writer.Write(member.MemberBuffEndTurn);
            writer.Write(member.BeforeChangedBuffEndTurn);
        }
    }
}
