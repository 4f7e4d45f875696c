/*
 * Response bodies for several view and trade commands. Each class is tagged with the command code
 * it answers and overrides UnpackResponseBody and PackResponseBody from ResponseBodyBase. Pack
 * writes the fields in a fixed order, and Unpack must read them in exactly that order. Each
 * collection is sent as a one-byte count followed by its entries, and nested entities go through
 * the PacketUnity read and write helpers. Before writing, the Pack methods replace a null
 * collection or entity with an empty one, except for ViewPlayerResponse's two collections, which
 * its constructor creates instead.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    /// <summary>
    /// Wire layout: MaxPoint, Point and KillCount as Int32, then a count byte with (string, Int32)
    /// pairs for ItemWithCount, then a count byte with (Guid, Int32) pairs for MemberReverge.
    /// </summary>
    [ResponseBodyFor(CommandCodes.CViewGroupCompetitionSummary)]
    public class ViewGroupCompetitionSummaryResponse : ResponseBodyBase
    {
        public int MaxPoint { get; set; }
        public int Point { get; set; }
        public int KillCount { get; set; }
        public System.Collections.Generic.Dictionary<string, int> ItemWithCount { get; set; }
        public System.Collections.Generic.Dictionary<Guid, int> MemberReverge { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader) {
            // Unpack starts from new dictionaries, so earlier contents are dropped; a duplicate
            // key in the stream makes Add throw ArgumentException.
            this.ItemWithCount = new System.Collections.Generic.Dictionary<string, int>();
            this.MemberReverge = new System.Collections.Generic.Dictionary<Guid, int>();
            this.MaxPoint = reader.ReadInt32();
            this.Point = reader.ReadInt32();
            this.KillCount = reader.ReadInt32();
            // The count is one byte, so each section holds 0 to 255 entries, and a count of 0
            // leaves the dictionary empty.
            byte num = reader.ReadByte();
            for (int i = 0; i < (int)num; i++) {
                this.ItemWithCount.Add(reader.ReadString(), reader.ReadInt32());
            }
            num = reader.ReadByte();
            for (int i = 0; i < (int)num; i++) {
                this.MemberReverge.Add(reader.ReadGuid(), reader.ReadInt32());
            }
        }
        protected override void PackResponseBody(IByteStreamSerializer writer) {
// A null dictionary becomes an empty one, so a count of 0 is written instead of Count throwing.
this.ItemWithCount = (this.ItemWithCount ?? new System.Collections.Generic.Dictionary<string, int>());
            this.MemberReverge = (this.MemberReverge ?? new System.Collections.Generic.Dictionary<Guid, int>());
            writer.Write(this.MaxPoint);
            writer.Write(this.Point);
            writer.Write(this.KillCount);
            // Casting to byte keeps only the low 8 bits, which sizes the format for at most 255
            // entries; a count of 300 would be written as 44.
            writer.Write((byte)this.ItemWithCount.Count);
            System.Collections.Generic.Dictionary<string, int>.Enumerator enumerator = this.ItemWithCount.GetEnumerator();
            // The finally block disposes the enumerator even when a write throws partway through
            // the pairs.
            try {
                while (enumerator.MoveNext()) {
                    System.Collections.Generic.KeyValuePair<string, int> current = enumerator.Current;
                    writer.Write(current.Key);
                    writer.Write(current.Value);
                }
            } finally {
                ((System.IDisposable)enumerator).Dispose();
            }
            // This section starts only after every ItemWithCount pair, matching the order Unpack
            // reads in.
            writer.Write((byte)this.MemberReverge.Count);
            System.Collections.Generic.Dictionary<Guid, int>.Enumerator enumerator2 = this.MemberReverge.GetEnumerator();
            try {
                while (enumerator2.MoveNext()) {
                    System.Collections.Generic.KeyValuePair<Guid, int> current2 = enumerator2.Current;
                    writer.Write(current2.Key);
                    writer.Write(current2.Value);
                }
            } finally {
                ((System.IDisposable)enumerator2).Dispose();
            }
        }
    }
    /// <summary>
    /// Wire layout: PresidentId as a Guid, then a count byte with vice-president Guids, then a
    /// count byte with member records in PacketUnity's player-entity format.
    /// </summary>
    [ResponseBodyFor(CommandCodes.CViewGuildMembers)]
    public class ViewGuildMembersResponse : ResponseBodyBase
    {
        public Guid PresidentId { get; set; }
        public System.Collections.Generic.List<Guid> VicePresisdentIds { get; set; }
        public System.Collections.Generic.List<BasePlayerEntity> Memebers { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader) {
            this.PresidentId = reader.ReadGuid();
            byte b = reader.ReadByte();
            this.VicePresisdentIds = new System.Collections.Generic.List<Guid>();
            for (int i = 0; i < (int)b; i++) {
                this.VicePresisdentIds.Add(reader.ReadGuid());
            }
            b = reader.ReadByte();
            this.Memebers = new System.Collections.Generic.List<BasePlayerEntity>();
            for (int i = 0; i < (int)b; i++) {
                // Each member's bytes are consumed by PacketUnity.ReadBasePlayerEntity, so its
                // layout must match the PacketUnity.Write overload used in Pack.
                this.Memebers.Add(PacketUnity.ReadBasePlayerEntity(reader));
            }
        }
        protected override void PackResponseBody(IByteStreamSerializer writer) {
            // PresidentId is a Guid struct, so it needs no null check; an unset value is written
            // as Guid.Empty.
            writer.Write(this.PresidentId);
            this.VicePresisdentIds = (this.VicePresisdentIds ?? new System.Collections.Generic.List<Guid>());
            writer.Write((byte)this.VicePresisdentIds.Count);
            System.Collections.Generic.List<Guid>.Enumerator enumerator = this.VicePresisdentIds.GetEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    Guid current = enumerator.Current;
                    writer.Write(current);
                }
            } finally {
                ((System.IDisposable)enumerator).Dispose();
            }
            this.Memebers = (this.Memebers ?? new System.Collections.Generic.List<BasePlayerEntity>());
            writer.Write((byte)this.Memebers.Count);
            System.Collections.Generic.List<BasePlayerEntity>.Enumerator enumerator2 = this.Memebers.GetEnumerator();
            try {
                while (enumerator2.MoveNext()) {
                    BasePlayerEntity current2 = enumerator2.Current;
                    // The cast to IBasePlayerEntity selects the PacketUnity.Write overload for
                    // that interface.
                    PacketUnity.Write(writer, (Entities.IBasePlayerEntity)current2);
                }
            } finally {
                ((System.IDisposable)enumerator2).Dispose();
            }
        }
    }
    /// <summary>
    /// Wire layout: a count byte with fight PokemonEntity records, then a count byte with (part
    /// byte, equipment record) pairs, then one PokemonAttribute record.
    /// </summary>
    [ResponseBodyFor(CommandCodes.CViewPlayer)]
    public class ViewPlayerResponse : ResponseBodyBase
    {
        public System.Collections.Generic.List<PokemonEntity> FightPokemonEntities { get; set; }
        public System.Collections.Generic.Dictionary<Definations.PlayerEquipmentPart, PlayerEquipmentEntity> EquippedEquipmentEntities { get; set; }
        public Definations.PokemonAttribute PlayerAttribute {
            get;
            set;
        }

        /// <summary>
        /// Both collections are created here, and Pack has no null fallback for them; if either
        /// property is set to null, Pack throws on Count.
        /// </summary>
        public ViewPlayerResponse() {
            FightPokemonEntities = new System.Collections.Generic.List<PokemonEntity>();
            EquippedEquipmentEntities = new System.Collections.Generic.Dictionary<Definations.PlayerEquipmentPart, PlayerEquipmentEntity>();
        }
        /// <summary>
        /// Unpack adds to the existing collections instead of replacing them, so unpacking twice
        /// into one instance keeps the first entries, and a repeated part key makes Add throw.
        /// </summary>
        protected override void UnpackResponseBody(IByteStreamSerializer reader) {
            byte size = reader.ReadByte();
            for (int i = 0; i < size; i++) {
                this.FightPokemonEntities.Add(PacketUnity.ReadPokemonEntity(reader));
            }
            size = reader.ReadByte();
            for (int i = 0; i < size; i++) {
                // Each entry is a one-byte part number cast to PlayerEquipmentPart, followed by
                // the equipment record; for example, byte 3 becomes (PlayerEquipmentPart)3.
                this.EquippedEquipmentEntities.Add((Definations.PlayerEquipmentPart)((int)reader.ReadByte()), PacketUnity.ReadPlayerEquipmentEntity(reader));
            }
            
            // The attribute is read last, after both counted sections, which matches its position
            // in Pack.
            this.PlayerAttribute = PacketUnity.ReadPokemonAttribute(reader);
        }
        protected override void PackResponseBody(IByteStreamSerializer writer) {
            writer.Write((byte)this.FightPokemonEntities.Count);
            System.Collections.Generic.List<PokemonEntity>.Enumerator enumerator = this.FightPokemonEntities.GetEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    PokemonEntity current = enumerator.Current;
                    PacketUnity.Write(writer, current);
                }
            } finally {
                ((System.IDisposable)enumerator).Dispose();
            }
            writer.Write((byte)this.EquippedEquipmentEntities.Count);
            System.Collections.Generic.Dictionary<Definations.PlayerEquipmentPart, PlayerEquipmentEntity>.Enumerator enumerator2 = this.EquippedEquipmentEntities.GetEnumerator();
            try {
                while (enumerator2.MoveNext()) {
                    System.Collections.Generic.KeyValuePair<Definations.PlayerEquipmentPart, PlayerEquipmentEntity> current2 = enumerator2.Current;
                    // The key goes out through Write(Enum) but comes back through ReadByte in
                    // Unpack.
                    writer.Write(current2.Key);
                    PacketUnity.Write(writer, current2.Value);
                }
            } finally {
                ((System.IDisposable)enumerator2).Dispose();
            }
            // A null attribute becomes a default PokemonAttribute, so the section Unpack always
            // reads is always written.
            this.PlayerAttribute = (this.PlayerAttribute ?? new Definations.PokemonAttribute());
            PacketUnity.Write(writer, this.PlayerAttribute);
        }
    }
    /// <summary>
    /// Wire layout: a count byte followed by that many PokemonEntity records.
    /// </summary>
    [ResponseBodyFor(CommandCodes.CViewPokemons)]
    public class ViewPokemonsResponse : ResponseBodyBase
    {
        public System.Collections.Generic.List<PokemonEntity> FightPokemons { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader) {
            // A new list replaces any earlier one; a count of 0 leaves it empty but never null.
            this.FightPokemons = new System.Collections.Generic.List<PokemonEntity>();
            byte b = reader.ReadByte();
            for (int i = 0; i < (int)b; i++) {
                this.FightPokemons.Add(PacketUnity.ReadPokemonEntity(reader));
            }
        }
        protected override void PackResponseBody(IByteStreamSerializer writer) {
            this.FightPokemons = (this.FightPokemons ?? new System.Collections.Generic.List<PokemonEntity>());
            writer.Write((byte)this.FightPokemons.Count);
            System.Collections.Generic.List<PokemonEntity>.Enumerator enumerator = this.FightPokemons.GetEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    PokemonEntity current = enumerator.Current;
                    PacketUnity.Write(writer, current);
                }
            } finally {
                ((System.IDisposable)enumerator).Dispose();
            }
        }
    }
    /// <summary>
    /// Body of two Int32 values, wins first and then losses, with no count prefix or optional
    /// parts.
    /// </summary>
    [ResponseBodyFor(CommandCodes.CViewStageStatus)]
    public class ViewStageStatusResponse : ResponseBodyBase
    {
        public int StageWinCount { get; set; }
        public int StageLossCount { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader) {
            this.StageWinCount = reader.ReadInt32();
            this.StageLossCount = reader.ReadInt32();
        }
        protected override void PackResponseBody(IByteStreamSerializer writer) {
            writer.Write(this.StageWinCount);
            writer.Write(this.StageLossCount);
        }
    }
    /// <summary>
    /// Body of one PokemonEntity record with no count prefix.
    /// </summary>
    [ResponseBodyFor(CommandCodes.CWonderTradePokemon)]
    public class WonderTradePokemonResponse : ResponseBodyBase
    {
        public PokemonEntity Pokemon { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader) {
            this.Pokemon = PacketUnity.ReadPokemonEntity(reader);
        }
        protected override void PackResponseBody(IByteStreamSerializer writer) {
            // A null Pokemon is replaced by PokemonEntity.CreateForNet(), so Unpack always finds a
            // full entity record to read.
            this.Pokemon = (this.Pokemon ?? PokemonEntity.CreateForNet());
            PacketUnity.Write(writer, this.Pokemon);
        }
    }
}
