/*
 * Returns relic experience, a money value and a list of relic attributes. The list is written as a
 * one-byte count followed by each attribute through PacketUnity, and it is read back with the same
 * count loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CLevelUpRelic)]
    public class LevelUpRelicResponse : ResponseBodyBase
    {
        public LevelUpRelicResponse()
        {
            // The constructor creates the list so unpacking can Add to it directly; a list
            // assigned from outside must be non-null before packing, since Count is read on it.
            RelicAttributes = new List<RelicAttribute>();
        }

        public uint RelicExp { get; set; }

        public ulong GameMoney { get; set; }

        public List<RelicAttribute> RelicAttributes { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            RelicExp = reader.ReadUInt32();
            GameMoney = reader.ReadUInt64();
            // The one-byte count limits the list to 255 attributes, and entries read here are
            // appended to whatever the list already holds.
            byte size = reader.ReadByte();
            for (int i = 0; i < size; ++i)
            {
                RelicAttributes.Add(PacketUnity.ReadRelicAttribute(reader));
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(RelicExp);
            writer.Write(GameMoney);
            // The count must stay below 256 for the prefix to match the entries that follow; for
            // example, three attributes are written as byte 3 and then three attribute records.
            writer.Write((byte)RelicAttributes.Count);
            foreach (RelicAttribute relicAttribute in RelicAttributes)
            {
                PacketUnity.Write(writer, relicAttribute);
            }
        }
    }
}
