/*
 * Carries a player's blacklist as base player entities, packed as a one-byte count followed by
 * each entry through PacketUnity. UnpackResponseBody builds a fresh list with ReadBasePlayerEntity
 * for every entry.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CViewBlacklist)]
    public class ViewBlacklistResponse : ResponseBodyBase
    {
        public ViewBlacklistResponse()
        {
            Blacklist = new List<BasePlayerEntity>();
        }

        public List<BasePlayerEntity> Blacklist { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            this.Blacklist = new List<BasePlayerEntity>();
            var count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                this.Blacklist.Add(PacketUnity.ReadBasePlayerEntity(reader));
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // A null Blacklist is packed as an empty list.
            this.Blacklist = this.Blacklist ?? new List<BasePlayerEntity>();
            writer.Write((byte)this.Blacklist.Count);
            foreach (var player in this.Blacklist)
            {
                // The cast to the interface makes the compiler pick the PacketUnity.Write overload
                // that takes IBasePlayerEntity.
                PacketUnity.Write(writer, (Entities.IBasePlayerEntity)player);
            }
        }
    }
}
