using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Dalnolio.Pokemon.ServerClientShared.Net
{
    public interface IPacket
    {
        bool IsLittleEndian { get; }
        IPacketHeader Header { get; }
        PacketBodyBase Body { get; }
        bool NeverCompress { get; }

        void SetBody(PacketBodyBase body);
        int Pack(byte[] buffer, int offset, int length);
    }
    public interface IPacketHeader
    {
        int Identifier { get; }
        int PacketSize { get; }
        byte ProtocolVersion { get; }
        short ClientType { get; }
        ProtocolStatusCodes StatusCode { get; set; }
        bool IsBodyCompressed { get; }
        int PacketContentRawLength { get; }
        int TimeStamp { get; }
        CommandCodes Command { get; }
    }
    public enum ProtocolStatusCodes
    {
        Ok = 0,
        Accepted = 202,
        NoContent = 204,
        NotModified = 304,
        BadRequest = 400,
        NotAuthorized = 401,
        PaymentRequired = 402,
        Forbidden = 403,
        NotFound = 404,
        CommandNotAllowed = 405,
        RequestTimemout = 408,
        RangeError = 416,
        TooManyRequests = 429,
        ServerError = 500,
        UnknownCommand = 501,
        ServiceDown = 503,
        VersionError = 505,
    }

}
