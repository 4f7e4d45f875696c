/*
 * Serializes a player-versus-player fight result. It holds rank, honor, money and experience with
 * their increases, level with its increase, a byte-counted map of enemies keyed by Guid, and the
 * fight record last. Pack and Unpack walk these fields in the same order, and the widths must
 * match: for example, Rank is signed 32 bits, GameMoney is 64 bits and Level is one byte.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CFightWithPlayer)]
    public class FightWithPlayerResponse : ResponseBodyBase
    {
        public FightWithPlayerResponse()
        {
            // Enemys is created here because Unpack adds into it without allocating; on a fresh
            // object the map is empty.
            this.Enemys = new Dictionary<Guid, BasePlayerEntity>();
        }
        public Record FightRecord { get; set; }
        public int Rank { get; set; }
        public uint Honor { get; set; }
        public ulong GameMoney { get; set; }
        public ulong IncreaseGameMoney { get; set; }
        public uint Exp { get; set; }
        public uint IncreaseExp { get; set; }
        public byte Level { get; set; }
        public byte IncreaseLevel { get; set; }
        public Dictionary<Guid, BasePlayerEntity> Enemys { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            this.Rank = reader.ReadInt32();
            this.Honor = reader.ReadUInt32();
            this.GameMoney = reader.ReadUInt64();
            this.IncreaseGameMoney = reader.ReadUInt64();
            this.Exp = reader.ReadUInt32();
            this.IncreaseExp = reader.ReadUInt32();
            this.Level = reader.ReadByte();
            this.IncreaseLevel = reader.ReadByte();
            // One byte holds the enemy count, so there can be up to 255 entries. Each entry is a
            // Guid followed by the player entity.
            byte enemyCount = reader.ReadByte();
            for (int i = 0; i < enemyCount; i++)
            {
                // Dictionary.Add throws on a duplicate key, so a stream that repeats a Guid fails
                // to unpack.
                this.Enemys.Add(reader.ReadGuid(), PacketUnity.ReadBasePlayerEntity(reader));
            }
            FightRecord = PacketUnity.ReadRecord(reader);
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(this.Rank);
            writer.Write(this.Honor);
            writer.Write(this.GameMoney);
            writer.Write(this.IncreaseGameMoney);
            writer.Write(this.Exp);
            writer.Write(this.IncreaseExp);
            writer.Write(this.Level);
            writer.Write(this.IncreaseLevel);
            writer.Write((byte)this.Enemys.Count);
            foreach (var pair in this.Enemys)
            {
                writer.Write(pair.Key);
                PacketUnity.Write(writer, pair.Value);
            }
            // The record is written after the enemies and defaults to an empty Record when null,
            // so the reader's final read always finds one.
            this.FightRecord = this.FightRecord ?? new Record();
            PacketUnity.Write(writer, FightRecord);
        }
    }
}
