/*
 * Builds and parses packets. A packet is a 24-byte header (identifier, size, version, client type,
 * status, compression flag, raw body length, timestamp and command) followed by the body.
 * Initialize scans the assembly once and maps each command code to a request or a response body
 * type. CreatePacketForSending fills the header, and Pack writes the body first, deflating it past
 * the threshold, then writes the header in front. CreatePacketForReceiving reads the header, picks
 * the body type by whether the client type is the server's, inflates if flagged and unpacks the
 * body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Dalnolio.Pokemon.ServerClientShared.Net
{
    /// <summary>
    /// A packet on the wire: a fixed header, then the body that the command names
    /// (a request body from a client, a response body from the server, found through
    /// the RequestBodyFor and ResponseBodyFor attributes). Bodies larger than the
    /// sender's threshold are deflated.
    /// </summary>
    public sealed class Packet : IPacket, IPacketHeader
    {
        /// <summary>
        /// 4 + 4 + 1 + 2 + 2 + 1 + 4 + 4 + 2 = 24 bytes, matching the fields that Pack writes and
        /// CreatePacketForReceiving reads, in the same order. Changing the header means changing
        /// this constant and both methods.
        /// </summary>
        public const int HeaderSize = 24;
        /// <summary>
        /// Written first in every packet, and a received packet with any other value is rejected.
        /// </summary>
        public const int PacketIdentifier = 0x4E4B4D50;
        public const byte CurrentProtocolVersion = 1;
        /// <summary>The client type of packets sent by the server.</summary>
        public const short ServerClientType = 0;

        /// <summary>
        /// Filled once by Initialize and only read after that.
        /// </summary>
        private static Dictionary<CommandCodes, Type> _requestBodyTypes;
        private static Dictionary<CommandCodes, Type> _responseBodyTypes;
        /// <summary>
        /// A raw body length in bytes, and 0 or less turns compression off.
        /// </summary>
        private int _compressThreshold;

        private Packet()
        {
        }

        public bool IsLittleEndian { get { return true; } }
        public IPacketHeader Header { get { return this; } }
        public PacketBodyBase Body { get; private set; }
        public bool NeverCompress { get { return _compressThreshold <= 0; } }

        public int Identifier { get; private set; }
        public int PacketSize { get; private set; }
        public byte ProtocolVersion { get; private set; }
        public short ClientType { get; private set; }
        public ProtocolStatusCodes StatusCode { get; set; }
        public bool IsBodyCompressed { get; private set; }
        public int PacketContentRawLength { get; private set; }
        public int TimeStamp { get; private set; }
        public CommandCodes Command { get; private set; }

        /// <summary>
        /// Finds the body type of every command from the body classes' attributes.
        /// </summary>
        public static void Initialize()
        {
            if (_requestBodyTypes != null)
                return;
            var requests = new Dictionary<CommandCodes, Type>();
            var responses = new Dictionary<CommandCodes, Type>();
            foreach (var type in typeof(Packet).Assembly.GetTypes())
            {
                // Only attributes declared on the type itself count. One attribute may list
                // several codes. A ResponseBodyForAttribute goes to the response map, and any
                // other PacketBodyForAttribute goes to the request map.
                foreach (PacketBodyForAttribute attribute in type.GetCustomAttributes(typeof(PacketBodyForAttribute), false))
                {
                    var map = attribute is ResponseBodyForAttribute ? responses : requests;
                    foreach (var code in attribute.Codes)
                        map[code] = type;
                }
            }
            // The request map is assigned last because Initialize tests it, so once it is non-null
            // both maps are in place.
            _responseBodyTypes = responses;
            _requestBodyTypes = requests;
        }

        public static Type GetRequestBodyType(CommandCodes command)
        {
            Initialize();
            Type type;
            // Returns null for a command with no body class, and CreatePacketForReceiving treats
            // that as a packet without a body.
            return _requestBodyTypes.TryGetValue(command, out type) ? type : null;
        }

        public static Type GetResponseBodyType(CommandCodes command)
        {
            Initialize();
            Type type;
            return _responseBodyTypes.TryGetValue(command, out type) ? type : null;
        }

        /// <summary>
        /// PacketSize, the compression flag and the raw length stay unset until Pack computes them.
        /// TimeStamp is the creation time in Unix seconds.
        /// </summary>
        public static IPacket CreatePacketForSending(CommandCodes command, short clientType, int compressThreshold)
        {
            Initialize();
            return new Packet
            {
                Identifier = PacketIdentifier,
                ProtocolVersion = CurrentProtocolVersion,
                ClientType = clientType,
                StatusCode = ProtocolStatusCodes.Ok,
                TimeStamp = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                Command = command,
                _compressThreshold = compressThreshold
            };
        }

        public static IPacket CreatePacketForReceiving(byte[] buffer, int offset, int length)
        {
            Initialize();
            try
            {
                var reader = new ByteStreamSerializer(buffer, offset, length);
                // Fields are read in header order, and any read past the given length throws from
                // the serializer.
                var packet = new Packet
                {
                    Identifier = reader.ReadInt32(),
                    PacketSize = reader.ReadInt32(),
                    ProtocolVersion = reader.ReadByte(),
                    ClientType = reader.ReadInt16(),
                    StatusCode = (ProtocolStatusCodes)reader.ReadInt16(),
                    IsBodyCompressed = reader.ReadBoolean(),
                    PacketContentRawLength = reader.ReadInt32(),
                    TimeStamp = reader.ReadInt32(),
                    Command = (CommandCodes)reader.ReadInt16()
                };
                // A PacketSize larger than the bytes given means a partial packet and is rejected.
                // One smaller than the header makes the body read below throw, because Take
                // refuses a negative count.
                if (packet.Identifier != PacketIdentifier || packet.PacketSize > length)
                    throw new PacketSerializationException("Not a packet");
                // A non-Ok status returns just the header, without reading any body that follows.
                if (packet.StatusCode != ProtocolStatusCodes.Ok)
                    return packet;

                // Packets from the server carry client type 0 and hold response bodies, and any
                // other client type holds a request body.
                var bodyType = packet.ClientType == ServerClientType
                    ? GetResponseBodyType(packet.Command)
                    : GetRequestBodyType(packet.Command);
                if (bodyType == null)
                    return packet;

                // Reads exactly the size from the header minus the header, leaving any bytes after
                // PacketSize unread. Example: PacketSize 100 gives a 76-byte body.
                var content = reader.ReadBytes(packet.PacketSize - HeaderSize);
                if (packet.IsBodyCompressed)
                    content = Inflate(content, packet.PacketContentRawLength);
                // Body types need a public parameterless constructor for Activator.CreateInstance.
                var body = (PacketBodyBase)Activator.CreateInstance(bodyType);
                body.Unpack(new ByteStreamSerializer(content, 0, content.Length));
                packet.Body = body;
                return packet;
            }
            catch (PacketSerializationException)
            {
                // Already the expected type, so it is rethrown with its stack trace kept.
                throw;
            }
            catch (Exception e)
            {
                // Any other failure, such as a missing constructor or corrupt deflate data, is
                // wrapped so callers catch a single type.
                throw new PacketSerializationException("Packet can't be read", e);
            }
        }

        public void SetBody(PacketBodyBase body)
        {
            Body = body;
        }

        public int Pack(byte[] buffer, int offset, int length)
        {
            try
            {
                // The body is written into a scratch array as large as the space left after the
                // header. A body that doesn't fit uncompressed therefore throws even if its
                // compressed form would fit. Math.Max keeps a length below 24 from giving a
                // negative size.
                var content = new byte[Math.Max(0, length - HeaderSize)];
                var contentLength = 0;
                if (Body != null)
                {
                    var bodyWriter = new ByteStreamSerializer(content, 0, content.Length);
                    Body.Pack(bodyWriter);
                    // The writer started at 0, so its Position is the body length.
                    contentLength = bodyWriter.Position;
                }
                PacketContentRawLength = contentLength;
                // The test is strictly greater: with threshold 512, a 512-byte body goes raw and a
                // 513-byte body is deflated. The deflated form is used even when it comes out
                // larger.
                IsBodyCompressed = !NeverCompress && contentLength > _compressThreshold;
                if (IsBodyCompressed)
                {
                    content = Deflate(content, contentLength);
                    contentLength = content.Length;
                }
                PacketSize = HeaderSize + contentLength;

                // The header is written in the same order CreatePacketForReceiving reads it, with
                // enums cast to short so each takes 2 bytes.
                var writer = new ByteStreamSerializer(buffer, offset, length);
                writer.Write(Identifier);
                writer.Write(PacketSize);
                writer.Write(ProtocolVersion);
                writer.Write(ClientType);
                writer.Write((short)StatusCode);
                writer.Write(IsBodyCompressed);
                writer.Write(PacketContentRawLength);
                writer.Write(TimeStamp);
                writer.Write((short)Command);
                // Only the used bytes go out: a deflated array is already exact, while the raw
                // scratch array is trimmed to contentLength.
                writer.Write(contentLength == content.Length ? content : Slice(content, contentLength));
                // The count of bytes written from offset, header included.
                return PacketSize;
            }
            catch (PacketSerializationException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new PacketSerializationException("Packet can't be written", e);
            }
        }

        private static byte[] Slice(byte[] bytes, int count)
        {
            var slice = new byte[count];
            Buffer.BlockCopy(bytes, 0, slice, 0, count);
            return slice;
        }

        private static byte[] Deflate(byte[] content, int length)
        {
            using (var output = new MemoryStream())
            {
                // The deflate stream is disposed before ToArray so its final block is flushed into
                // output.
                using (var deflate = new DeflateStream(output, CompressionMode.Compress))
                    deflate.Write(content, 0, length);
                return output.ToArray();
            }
        }

        private static byte[] Inflate(byte[] content, int rawLength)
        {
            var raw = new MemoryStream();
            var chunk = new byte[4096];
            using (var inflate = new DeflateStream(new MemoryStream(content), CompressionMode.Decompress))
            {
                var read = 0;
                // Reads until the expected raw length, asking each time for no more than is still
                // missing, so no data past that length is taken. A stream that ends early throws.
                while (read < rawLength)
                {
                    var count = inflate.Read(chunk, 0, Math.Min(chunk.Length, rawLength - read));
                    if (count == 0)
                        throw new PacketSerializationException("Compressed body ends early");
                    raw.Write(chunk, 0, count);
                    read += count;
                }
            }
            return raw.ToArray();
        }
    }
}
