/*
 * Sends everything the client needs after creating or selecting a player. That is the player and
 * tutorial entities, the friend-application and destiny tower counters, the recharge and gacha
 * entities, and the friend and applied-friend id lists. It also holds the time until the tree
 * ripens, offline fight records with the player's changes after them, the countdown gift info and
 * the login activity numbers already awarded. Pack and Unpack walk the same fixed order: entities
 * go through PacketUnity, while lists go as a one-byte count followed by their items.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    /// <summary>
    /// The player a user plays (selected or just created) with what the client keeps beside it.
    /// </summary>
    [ResponseBodyFor(CommandCodes.CCreatePlayer, CommandCodes.CSelectPlayer)]
    public class SelectPlayerResponse : ResponseBodyBase
    {
        public SelectPlayerResponse()
        {
            FriendList = new List<Guid>();
            AppliedFriendList = new List<Guid>();
            AwardedLoginPokemonActivityNumbers = new List<int>();
        }

        public PlayerEntity Player { get; set; }

        public TutorialEntity TutorialEntity { get; set; }

        /// <summary>
        /// how many friend applications the player may still send today
        /// </summary>
        public byte ApplyFriendCount { get; set; }

        public byte DestinyTowerLayer { get; set; }

        public byte DestinyTowerSweepCount { get; set; }

        public RechargeEntity RechargeEntity { get; set; }

        public GachaEntity GachaEntity { get; set; }

        public List<Guid> FriendList { get; set; }

        /// <summary>
        /// the players this player applied to be friends with
        /// </summary>
        public List<Guid> AppliedFriendList { get; set; }

        /// <summary>
        /// Sent as its tick count, a signed 64-bit integer. For example, 90 seconds travels as
        /// 900000000 ticks.
        /// </summary>
        public TimeSpan RemainTreeRipeTime { get; set; }

        /// <summary>
        /// the fights fought while the player was offline
        /// </summary>
        public MutipleFightRecord Record { get; set; }

        public PlayerChangesAfterFight PlayerChangesAfterFight { get; set; }

        public CountdownGiftInfo CountdownGiftInfo { get; set; }

        /// <summary>
        /// The login activity numbers already awarded, sent last as a byte count of Int32 values.
        /// </summary>
        public List<int> AwardedLoginPokemonActivityNumbers { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // Each read must follow Pack's write order exactly. The stream carries no field tags,
            // so one misplaced read shifts every field after it.
            this.Player = PacketUnity.ReadPlayerEntity(reader);
            this.TutorialEntity = PacketUnity.ReadTutorialEntity(reader);
            this.ApplyFriendCount = reader.ReadByte();
            this.DestinyTowerLayer = reader.ReadByte();
            this.DestinyTowerSweepCount = reader.ReadByte();
            this.RechargeEntity = PacketUnity.ReadRechargeEntity(reader);
            this.GachaEntity = PacketUnity.ReadGachaEntity(reader);
            // Each list is rebuilt on unpack, so entries from an earlier unpack are not kept.
            this.FriendList = new List<Guid>();
            var count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                this.FriendList.Add(reader.ReadGuid());
            }
            this.AppliedFriendList = new List<Guid>();
            count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                this.AppliedFriendList.Add(reader.ReadGuid());
            }
            // The Int64 is taken as ticks, undoing the RemainTreeRipeTime.Ticks write in Pack.
            this.RemainTreeRipeTime = new TimeSpan(reader.ReadInt64());
            this.Record = PacketUnity.ReadMutipleFightRecord(reader);
            this.PlayerChangesAfterFight = PacketUnity.ReadPlayerChangesAfterFight(reader);
            this.CountdownGiftInfo = PacketUnity.ReadCountdownGiftInfo(reader);
            this.AwardedLoginPokemonActivityNumbers = new List<int>();
            // The count variable is reused for each list, and every read of it sits right before
            // its own loop.
            count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                this.AwardedLoginPokemonActivityNumbers.Add(reader.ReadInt32());
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // Null entities are replaced by their net or empty forms before writing, so the reader
            // finds a full entity at each of these positions.
            this.Player = this.Player ?? PlayerEntity.CreatePlayerEntityForNet();
            PacketUnity.Write(writer, this.Player);
            this.TutorialEntity = this.TutorialEntity ?? TutorialEntity.CreateEmptyTutorialEntity();
            PacketUnity.Write(writer, this.TutorialEntity);
            writer.Write(this.ApplyFriendCount);
            writer.Write(this.DestinyTowerLayer);
            writer.Write(this.DestinyTowerSweepCount);
            this.RechargeEntity = this.RechargeEntity ?? RechargeEntity.CreateForNet();
            PacketUnity.Write(writer, this.RechargeEntity);
            PacketUnity.Write(writer, this.GachaEntity);
            this.FriendList = this.FriendList ?? new List<Guid>();
            // Id lists go as a one-byte count, so at most 255 ids fit, each written as a Guid.
            writer.Write((byte)this.FriendList.Count);
            foreach (var id in this.FriendList)
            {
                writer.Write(id);
            }
            this.AppliedFriendList = this.AppliedFriendList ?? new List<Guid>();
            writer.Write((byte)this.AppliedFriendList.Count);
            foreach (var id in this.AppliedFriendList)
            {
                writer.Write(id);
            }
            // Ticks keep the full TimeSpan precision, and a negative span stays negative because
            // the value is signed.
            writer.Write(this.RemainTreeRipeTime.Ticks);
            this.Record = this.Record ?? new MutipleFightRecord();
            PacketUnity.Write(writer, this.Record);
            this.PlayerChangesAfterFight = this.PlayerChangesAfterFight ?? new PlayerChangesAfterFight();
            PacketUnity.Write(writer, this.PlayerChangesAfterFight);
            PacketUnity.Write(writer, this.CountdownGiftInfo);
            // A null list of activity numbers is written as a zero count.
            this.AwardedLoginPokemonActivityNumbers = this.AwardedLoginPokemonActivityNumbers ?? new List<int>();
            writer.Write((byte)this.AwardedLoginPokemonActivityNumbers.Count);
            foreach (var number in this.AwardedLoginPokemonActivityNumbers)
            {
                writer.Write(number);
            }
        }
    }
}
