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
        /// <summary>
        /// Writes the header and body into buffer at offset and returns the number of bytes used.
        /// </summary>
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
    /// <summary>
    /// The header carries this as a 16-bit value, so every member must fit in a short.
    /// </summary>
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

        // ---- Aliases: the names the client's callers (001_ClientCore, 002_Assets) use ----
        // HTTP meaning of the member each equals. No switch lists an alias with its target.
        OK = Ok,
        /// <summary>
        /// Aliases share values with their targets, so ToString on such a value may return either
        /// name. Compare values, not names.
        /// </summary>
        Success = Ok,
        NoError = Ok,
        Normal = Ok,
        Unauthorized = NotAuthorized,
        MethodNotAllowed = CommandNotAllowed,
        InternalServerError = ServerError,
        NotImplemented = UnknownCommand,
        ServiceUnavailable = ServiceDown,
        HttpVersionNotSupported = VersionError,

        // ---- New values (HTTP numbers) the callers name and the enum had no member for ----
        BadGateway = 502,
        GatewayTimeout = 504,
    }

}
