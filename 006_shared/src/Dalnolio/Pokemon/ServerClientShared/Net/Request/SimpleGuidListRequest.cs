/*
 * Guid-list body shared by four commands, among them CGetTreeInformation and CExpelMembers.
 * PackBody writes a byte count and then each Guid; UnpackBody reads the count and appends that
 * many Guids.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Request
{
    [RequestBodyFor(
        CommandCodes.CGetTreeInformation,
        CommandCodes.CRemoveFromBlacklist,
        CommandCodes.CWonderTradePokemon,
        CommandCodes.CExpelMembers)]
    public class SimpleGuidListRequest : PacketBodyBase
    {
        private List<Guid> ids;

        public SimpleGuidListRequest()
        {
            // Created empty so PackBody can count it and UnpackBody can add to it without a null
            // check.
            this.Ids = new List<Guid>();
        }

        public List<Guid> Ids
        {
            get { return this.ids; }
            set { this.ids = value; }
        }

        protected override void UnpackBody(IByteStreamSerializer reader)
        {
            // One byte bounds the list at 255 Guids; a zero count leaves Ids as it was.
            var count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                this.Ids.Add(reader.ReadGuid());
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
