using System;

namespace Dalnolio.Pokemon.ServerClientShared.Net
{
    /// <summary>
    /// The body of a packet: each request or response packs and unpacks its own fields.
    /// </summary>
    public abstract class PacketBodyBase
    {
        /// <summary>
        /// Each subclass writes its fields here. UnpackBody must read the same fields with the same
        /// types and in the same order, because the stream carries no field names or markers.
        /// </summary>
        protected abstract void PackBody(IByteStreamSerializer writer);
        protected abstract void UnpackBody(IByteStreamSerializer reader);

        internal void Pack(IByteStreamSerializer writer)
        {
            PackBody(writer);
        }

        internal void Unpack(IByteStreamSerializer reader)
        {
            UnpackBody(reader);
        }
    }

    /// <summary>
    /// A body without fields.
    /// </summary>
    public class EmptyPacketBody : PacketBodyBase
    {
        /// <summary>
        /// This body writes nothing and reads nothing, so it adds zero bytes to the packet.
        /// </summary>
        protected override void PackBody(IByteStreamSerializer writer)
        {
        }

        protected override void UnpackBody(IByteStreamSerializer reader)
        {
        }
    }

    /// <summary>
    /// Marks the commands whose packets carry this body.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    internal abstract class PacketBodyForAttribute : Attribute
    {
        /// <summary>
        /// Inherited is false, so a class derived from a marked body does not take on its commands.
        /// With no codes given, Codes is an empty array.
        /// </summary>
        protected PacketBodyForAttribute(params CommandCodes[] codes)
        {
            Codes = codes;
        }

        public CommandCodes[] Codes { get; private set; }
    }

    public class PacketSerializationException : Exception
    {
        public PacketSerializationException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
