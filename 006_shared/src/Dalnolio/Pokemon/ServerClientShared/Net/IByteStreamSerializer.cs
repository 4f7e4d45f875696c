/*
 * Declares the typed reads and writes that the response bodies use to move their fields to and
 * from a byte stream. Each Read method matches a Write overload for the same type, so a body that
 * writes a field must read it back with the matching method, in the same order.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net
{
    public interface IByteStreamSerializer
    {
        short ReadInt16();
        ushort ReadUInt16();
        uint ReadUInt32();
        int ReadInt32();
        long ReadInt64();
        ulong ReadUInt64();
        byte ReadByte();
        Guid ReadGuid();
        byte[] ReadBytes(int count);
        string ReadString();
        double ReadDouble();
        bool ReadBoolean();
        DateTime ReadDateTime();

        /// <summary>
        /// ViewPlayerResponse writes enum keys through this overload and reads them back with
        /// ReadByte, so these two must agree on the width.
        /// </summary>
        void Write(Enum value);
        void Write(int value);
        void Write(uint value);
        void Write(long value);
        void Write(ulong value);
        void Write(byte value);
        void Write(sbyte value);
        void Write(byte[] value);
        void Write(Guid value);
        void Write(string value);
        void Write(short value);
        void Write(ushort value);
        void Write(bool value);
        void Write(double value);
        void Write(DateTime value);
    }
}
