/*
 * Returns the logged-in user as one UserEntity serialized through PacketUnity.
 */
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CLogin)]
    public class LoginResponse : ResponseBodyBase
    {
        public LoginResponse()
        {
        }

        public UserEntity User { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            this.User = PacketUnity.ReadUserEntity(reader);
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // A null user is replaced with UserEntity.CreateUserEntityForNet(), so a body is
            // always written for ReadUserEntity to consume.
            this.User = this.User ?? UserEntity.CreateUserEntityForNet();
            PacketUnity.Write(writer, this.User);
        }
    }
}
