/*
 * Carries a user name and a password for the CBindUserName command, written and read as two
 * strings in that order.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Request
{
    [RequestBodyFor(CommandCodes.CBindUserName)]
    public class BindUserNameRequest : PacketBodyBase
    {
        public BindUserNameRequest()
        {
        }

        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Reads UserName and then Password, the same order PackBody writes them, so swapping
        /// either side would swap the two values.
        /// </summary>
        protected override void UnpackBody(IByteStreamSerializer reader)
        {
            this.UserName = reader.ReadString();
            this.Password = reader.ReadString();
        }

        protected override void PackBody(IByteStreamSerializer writer)
        {
            writer.Write(this.UserName);
            writer.Write(this.Password);
        }
    }
}
