/*
 * Serializes the reply to entering a room. Flags written first decide which fields follow, so Pack
 * and Unpack must mirror each other field for field. Found chooses between two branches: a short
 * failure branch (kick-off flag, born flag, item count) and a longer success branch. Inside the
 * success branch, IsCreator decides whether the map of other players' asked pokemons is present.
 * Pack fills null members with empty defaults before writing, and those defaults stay assigned on
 * the object afterwards.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response {
    [ResponseBodyFor(CommandCodes.CEnterRoom)]
    public class EnterGenerateRoomResponse : ResponseBodyBase {
        public EnterGenerateRoomResponse() {
        }

        /// <summary>
        /// Written first on the wire. False means only IsKickOff, HasPokemonBorn and
        /// MaleGenerateItemCount follow; true means the creator, pokemon, id and position data
        /// follow instead.
        /// </summary>
        public bool Found { get; set; }

        public bool IsKickOff { get; set; }

        public bool HasPokemonBorn { get; set; }

        public int MaleGenerateItemCount { get; set; }

        public bool IsCreator { get; set; }

        public BasePlayerEntity CreateBasePlayerEntity { get; set; }

        public PokemonEntity CreatePokemonEntity { get; set; }

        public List<System.Guid> SelfPokemonIds { get; set; }

        /// <summary>
        /// Only sent when IsCreator is true; otherwise Unpack leaves it null.
        /// </summary>
        public Dictionary<BasePlayerEntity, PokemonEntity> OthersAskedPokemons { get; set; }

        public byte PositionCount { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader) {
            this.Found = reader.ReadBoolean();
            if (!this.Found) {
                this.IsKickOff = reader.ReadBoolean();
                this.HasPokemonBorn = reader.ReadBoolean();
                this.MaleGenerateItemCount = reader.ReadInt32();
            } else {
                this.IsCreator = reader.ReadBoolean();
                this.CreateBasePlayerEntity = PacketUnity.ReadBasePlayerEntity(reader);
                this.CreatePokemonEntity = PacketUnity.ReadPokemonEntity(reader);

                // The count prefix is one byte, so the list covers 0 to 255 ids.
                byte selfPokemonCount = reader.ReadByte();
                this.SelfPokemonIds = new List<System.Guid>();
                for (int i = 0; i < selfPokemonCount; i++) {
                    this.SelfPokemonIds.Add(reader.ReadGuid());
                }

                // The reader must test the same flag the writer used, or the following
                // PositionCount byte would be taken from the wrong offset.
                if (this.IsCreator) {
                    byte askPokemonsCount = reader.ReadByte();
                    this.OthersAskedPokemons = new Dictionary<BasePlayerEntity, PokemonEntity>();
                    for (int i = 0; i < askPokemonsCount; i++) {
                        this.OthersAskedPokemons.Add(PacketUnity.ReadBasePlayerEntity(reader), PacketUnity.ReadPokemonEntity(reader));
                    }
                }
                // Read last in the success branch, after the optional map, matching the order Pack
                // uses.
                this.PositionCount = reader.ReadByte();
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer) {
            writer.Write(this.Found);
            if (!this.Found) {
                writer.Write(this.IsKickOff);
                writer.Write(this.HasPokemonBorn);
                writer.Write(this.MaleGenerateItemCount);
            } else {
                writer.Write(this.IsCreator);
                // The reader always expects an entity here, so a null member gets a network
                // placeholder to keep the stream aligned; the placeholder replaces null on this
                // object.
                this.CreateBasePlayerEntity = this.CreateBasePlayerEntity ?? BasePlayerEntity.CreateForNet();
                PacketUnity.Write(writer, this.CreateBasePlayerEntity);

                this.CreatePokemonEntity = this.CreatePokemonEntity ?? PokemonEntity.CreateForNet();
                PacketUnity.Write(writer, this.CreatePokemonEntity);

                this.SelfPokemonIds = this.SelfPokemonIds ?? new List<System.Guid>();
                // Written as a single byte, so it must stay within 0 to 255 for the reader's loop
                // to read exactly these ids.
                writer.Write((byte)this.SelfPokemonIds.Count);
                foreach (var pokemonId in this.SelfPokemonIds) {
                    writer.Write(pokemonId);
                }

                if (this.IsCreator) {
                    this.OthersAskedPokemons = this.OthersAskedPokemons ?? new Dictionary<BasePlayerEntity, PokemonEntity>();
                    writer.Write((byte)this.OthersAskedPokemons.Count);
                    foreach (var pair in this.OthersAskedPokemons) {
                        PacketUnity.Write(writer, pair.Key);
                        PacketUnity.Write(writer, pair.Value);
                    }
                }

                writer.Write(this.PositionCount);
            }
        }
    }
}
