/*
 * Carries the login fields for CLogin: six strings, the SDK type as one byte, then two booleans.
 * UnpackBody reads exactly the order PackBody writes, so adding or moving a field means changing
 * both methods alike; otherwise every later field is read from the wrong bytes.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Request
{
    [RequestBodyFor(CommandCodes.CLogin)]
    public class LoginRequest : PacketBodyBase
    {
        public LoginRequest()
        {
        }

        public string DeviceId { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string Imei { get; set; }

        public string ClientProvidedIp { get; set; }

        public string PromotionUdid { get; set; }

        public LoginSdkTypes SdkType { get; set; }

        public bool IsCreateGuest { get; set; }

        public bool Create { get; set; }

        protected override void UnpackBody(IByteStreamSerializer reader)
        {
            this.DeviceId = reader.ReadString();
            this.UserName = reader.ReadString();
            this.Password = reader.ReadString();
            this.Imei = reader.ReadString();
            this.ClientProvidedIp = reader.ReadString();
            this.PromotionUdid = reader.ReadString();
            // The SDK type is cast from a single byte, so LoginSdkTypes values must fit 0 to 255.
            // An undefined byte still becomes an enum value, with no error.
            this.SdkType = (LoginSdkTypes)reader.ReadByte();
            this.IsCreateGuest = reader.ReadBoolean();
            this.Create = reader.ReadBoolean();
        }

        protected override void PackBody(IByteStreamSerializer writer)
        {
            writer.Write(this.DeviceId);
            writer.Write(this.UserName);
            writer.Write(this.Password);
            writer.Write(this.Imei);
            writer.Write(this.ClientProvidedIp);
            writer.Write(this.PromotionUdid);
            writer.Write((byte)this.SdkType);
            writer.Write(this.IsCreateGuest);
            writer.Write(this.Create);
        }
    }
}
