/*
 * Carries the arena entry state: a byte-counted set of opponents keyed by Guid, followed by the
 * player's arena entity.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CEnterArena)]
    public class EnterArenaResponse : ResponseBodyBase
    {
        public EnterArenaResponse()
        {
            Enemys = new Dictionary<Guid, BasePlayerEntity>();
        }
        public Dictionary<Guid, BasePlayerEntity> Enemys;
        public ArenaEntity ArenaInfo;

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            var count = reader.ReadByte();
            for (int i = 0; i < count; i++)
            {
                // Each entry is a Guid key followed by a player entity; a repeated Guid makes
                // Dictionary.Add throw.
                Enemys.Add(reader.ReadGuid(), PacketUnity.ReadBasePlayerEntity(reader));
            }
            ArenaInfo = PacketUnity.ReadArenaEntity(reader);
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write((byte)Enemys.Count);
            foreach (var item in Enemys)
            {
                writer.Write(item.Key);
                // The cast to IBasePlayerEntity selects which PacketUnity.Write overload runs.
                PacketUnity.Write(writer, (IBasePlayerEntity)item.Value);
            }
            // A null ArenaInfo is replaced by ArenaEntity.CreateForNet(), so an arena block is
            // always written.
            ArenaInfo = ArenaInfo ?? ArenaEntity.CreateForNet();
            PacketUnity.Write(writer, ArenaInfo);
        }
    }
}
