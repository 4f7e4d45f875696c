/*
 * Body for CDeleteMail listing ulong ids: PackBody writes a one-byte count then each UInt64, and
 * UnpackBody reads the count and adds that many ids to Ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Request
{
    [RequestBodyFor(CommandCodes.CDeleteMail)]
    public class SimpleUlongIdListRequest : PacketBodyBase
    {
        private List<ulong> ids;

        public SimpleUlongIdListRequest()
        {
            // Created empty so PackBody can write a count of zero and UnpackBody has a list to add
            // to.
            this.Ids = new List<ulong>();
        }

        public List<ulong> Ids
        {
            get { return this.ids; }
            set { this.ids = value; }
        }

        protected override void UnpackBody(IByteStreamSerializer reader)
        {
            var count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                this.Ids.Add(reader.ReadUInt64());
            }
        }

        protected override void PackBody(IByteStreamSerializer writer)
        {
            writer.Write((byte)this.Ids.Count);
            foreach (var id in this.Ids)
            {
                writer.Write(id);
            }
        }
    }
}
