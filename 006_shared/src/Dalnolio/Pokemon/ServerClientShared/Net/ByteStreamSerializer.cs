/*
 * Reads and writes within one window of a caller's buffer, from offset to offset + length, with
 * Position moving forward on each value. Every read and write reserves its bytes through Take,
 * which throws PacketSerializationException rather than run past the window, so one class serves
 * both directions. Multibyte integers go through ReadLittleEndian and WriteLittleEndian, and the
 * other types are reduced to those.
 */
using System;
using System.Text;

namespace Dalnolio.Pokemon.ServerClientShared.Net
{
    /// <summary>
    /// Reads and writes the values of a packet, little-endian, over a byte buffer.
    /// Strings are a 32-bit length (-1 for null) and UTF-8 bytes; enums are written as their underlying type.
    /// </summary>
    public sealed class ByteStreamSerializer : IByteStreamSerializer
    {
        private readonly byte[] _buffer;
        private readonly int _end;

        /// <summary>
        /// The buffer reference is kept, so writes land directly in the caller's array.
        /// </summary>
        public ByteStreamSerializer(byte[] buffer, int offset, int length)
        {
            _buffer = buffer;
            Position = offset;
            _end = offset + length;
        }

        public int Position { get; private set; }

        private int Take(int count)
        {
            // Bounds are checked against the window end, not the array length. Example: offset 10
            // and length 6 give end 16, so at Position 14 a 4-byte read needs 18 and throws, and
            // Position stays unchanged.
            if (count < 0 || Position + count > _end)
                throw new PacketSerializationException("Packet stream ends before the value");
            var at = Position;
            Position += count;
            return at;
        }

        private ulong ReadLittleEndian(int size)
        {
            var at = Take(size);
            ulong value = 0;
            // Builds the value from the last byte down. Example: bytes 34 12 give 0x12, then
            // 0x1234.
            for (var i = size - 1; i >= 0; i--)
                value = (value << 8) | _buffer[at + i];
            return value;
        }

        private void WriteLittleEndian(ulong value, int size)
        {
            var at = Take(size);
            for (var i = 0; i < size; i++)
            {
                _buffer[at + i] = (byte)value;
                value >>= 8;
            }
        }

        /// <summary>
        /// Narrowing casts keep the low bits, so 0xFFFF read as Int16 gives -1.
        /// </summary>
        public short ReadInt16() { return (short)ReadLittleEndian(2); }
        public ushort ReadUInt16() { return (ushort)ReadLittleEndian(2); }
        public uint ReadUInt32() { return (uint)ReadLittleEndian(4); }
        public int ReadInt32() { return (int)ReadLittleEndian(4); }
        public long ReadInt64() { return (long)ReadLittleEndian(8); }
        public ulong ReadUInt64() { return ReadLittleEndian(8); }
        public byte ReadByte() { return _buffer[Take(1)]; }
        public bool ReadBoolean() { return ReadByte() != 0; }
        public double ReadDouble() { return BitConverter.Int64BitsToDouble(ReadInt64()); }
        /// <summary>
        /// A DateTime travels in its ToBinary form, which carries the Kind as well as the ticks.
        /// </summary>
        public DateTime ReadDateTime() { return DateTime.FromBinary(ReadInt64()); }

        public Guid ReadGuid()
        {
            // 16 bytes in Guid.ToByteArray order, matching Write(Guid).
            return new Guid(ReadBytes(16));
        }

        public byte[] ReadBytes(int count)
        {
            var at = Take(count);
            var bytes = new byte[count];
            Buffer.BlockCopy(_buffer, at, bytes, 0, count);
            return bytes;
        }

        public string ReadString()
        {
            // A negative length means null, so the -1 from Write(string) comes back as null, and 0
            // gives an empty string.
            var length = ReadInt32();
            if (length < 0)
                return null;
            // Take checks the length before decoding, so a length past the window throws instead
            // of reading bytes beyond it.
            return Encoding.UTF8.GetString(_buffer, Take(length), length);
        }

        public void Write(Enum value)
        {
            // The size follows the enum's underlying type: 1 byte for a byte-based enum, 4 for an
            // int-based one. Signed types go through Int64 so negatives keep their
            // two's-complement bits, which WriteLittleEndian then cuts to size; Convert.ToUInt64
            // alone would throw on them.
            var type = Enum.GetUnderlyingType(value.GetType());
            var signed = type == typeof(sbyte) || type == typeof(short) || type == typeof(int) || type == typeof(long);
            var bits = signed ? (ulong)Convert.ToInt64(value) : Convert.ToUInt64(value);
            WriteLittleEndian(bits, System.Runtime.InteropServices.Marshal.SizeOf(type));
        }

        public void Write(int value) { WriteLittleEndian((ulong)value, 4); }
        public void Write(uint value) { WriteLittleEndian(value, 4); }
        public void Write(long value) { WriteLittleEndian((ulong)value, 8); }
        public void Write(ulong value) { WriteLittleEndian(value, 8); }
        public void Write(byte value) { WriteLittleEndian(value, 1); }
        /// <summary>
        /// Sign extension followed by truncation keeps the original bits, so -1 becomes 0xFF.
        /// </summary>
        public void Write(sbyte value) { WriteLittleEndian((ulong)value, 1); }
        public void Write(short value) { WriteLittleEndian((ulong)value, 2); }
        public void Write(ushort value) { WriteLittleEndian(value, 2); }
        /// <summary>
        /// True is 1 and false is 0, and ReadBoolean takes any nonzero byte as true.
        /// </summary>
        public void Write(bool value) { Write(value ? (byte)1 : (byte)0); }
        public void Write(double value) { Write(BitConverter.DoubleToInt64Bits(value)); }
        public void Write(DateTime value) { Write(value.ToBinary()); }
        public void Write(Guid value) { Write(value.ToByteArray()); }

        public void Write(byte[] value)
        {
            // Take runs before the copy, so an array that doesn't fit throws with nothing written.
            // A null array throws on value.Length.
            Buffer.BlockCopy(value, 0, _buffer, Take(value.Length), value.Length);
        }

        public void Write(string value)
        {
            if (value == null)
            {
                Write(-1);
                return;
            }
            // The prefix is the UTF-8 byte count, not the character count: "é" writes length 2.
            var bytes = Encoding.UTF8.GetBytes(value);
            Write(bytes.Length);
            Write(bytes);
        }
    }
}
