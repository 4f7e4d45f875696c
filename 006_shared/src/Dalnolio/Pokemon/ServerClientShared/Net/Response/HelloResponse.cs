/*
 * Answers a client's hello with whether it may connect and register, the server's current and
 * opening times, an announcement string and the core settings entity, in that fixed wire order.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CHello)]
    public class HelloResponse : ResponseBodyBase
    {
        public HelloResponse()
        {
        }

        public bool AllowedToConnect { get; set; }

        public bool AllowedRegister { get; set; }

        public DateTime ServerTime { get; set; }

        public DateTime ServerOpenTime { get; set; }

        public string Announcement { get; set; }

        public CoreSettingEntity CoreSetting { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // Fields are read in the order Pack writes them. Both booleans come first, so swapping
            // lines here shifts every later field.
            this.AllowedToConnect = reader.ReadBoolean();
            this.AllowedRegister = reader.ReadBoolean();
            this.ServerTime = reader.ReadDateTime();
            this.ServerOpenTime = reader.ReadDateTime();
            this.Announcement = reader.ReadString();
            this.CoreSetting = PacketUnity.ReadCoreSettingEntity(reader);
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(this.AllowedToConnect);
            writer.Write(this.AllowedRegister);
            writer.Write(this.ServerTime);
            writer.Write(this.ServerOpenTime);
            writer.Write(this.Announcement);
            // A null core setting is sent as a new CoreSettingEntity, so the reader always finds
            // one.
            this.CoreSetting = this.CoreSetting ?? new CoreSettingEntity();
            PacketUnity.Write(writer, this.CoreSetting);
        }
    }
}
