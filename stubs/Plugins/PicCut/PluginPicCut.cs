// Stand-in for the picture-cut plugin's Java class com.u3dplugin.piccut.PluginPicCut (the device's album and cropper, reached by UpLoadFileManager through AndroidJavaClass).
using System;
using System.IO;
using System.IO.Compression;
using UnityEngine;

/// <summary>
/// The album and cropper without a device. getInstance keeps the object that gets the answer and the crop size;
/// startPicCut picks the album's one picture (a plain grey PNG of the crop size) and answers, as the plugin does,
/// by UnitySendMessage(object, "AfterPictureCut", the PNG in Base64) at the start of the next frame.
/// </summary>
[AndroidJavaStandIn("com.u3dplugin.piccut.PluginPicCut")]
public static class PluginPicCut
{
    private const string JavaClass = "com.u3dplugin.piccut.PluginPicCut";
    private const string CallbackMethod = "AfterPictureCut";

    private static string _gameObjectName = string.Empty;
    private static int _width = 128;
    private static int _height = 128;

    public static AndroidJavaObject getInstance(string gameObjectName, int cropX, int cropY, int aspectX, int aspectY, int quality)
    {
        _gameObjectName = gameObjectName ?? string.Empty;
        _width = Math.Max(1, cropX);
        _height = Math.Max(1, cropY);
        return new AndroidJavaObject(JavaClass);
    }

    public static void startPicCut()
    {
        Engine.UnitySendMessage(_gameObjectName, CallbackMethod, Convert.ToBase64String(GreyPng(_width, _height)));
    }

    /// <summary>A PNG of the size, every pixel grey (8-bit greyscale).</summary>
    private static byte[] GreyPng(int width, int height)
    {
        var raw = new byte[(width + 1) * height];
        for (var y = 0; y < height; y++)
            for (var x = 0; x < width; x++)
                raw[y * (width + 1) + 1 + x] = 0x80;
        byte[] idat;
        using (var memory = new MemoryStream())
        {
            using (var zlib = new ZLibStream(memory, CompressionLevel.Optimal, true))
                zlib.Write(raw, 0, raw.Length);
            idat = memory.ToArray();
        }
        using (var png = new MemoryStream())
        {
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8; // bit depth
            header[9] = 0; // greyscale
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", idat);
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
    }

    private static void Chunk(Stream stream, string type, byte[] data)
    {
        var typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
        var length = new byte[4];
        WriteInt(length, 0, data.Length);
        stream.Write(length, 0, 4);
        stream.Write(typeBytes, 0, 4);
        stream.Write(data, 0, data.Length);
        var crc = Crc(Crc(0xFFFFFFFFu, typeBytes), data) ^ 0xFFFFFFFFu;
        var crcBytes = new byte[4];
        WriteInt(crcBytes, 0, (int)crc);
        stream.Write(crcBytes, 0, 4);
    }

    private static uint Crc(uint crc, byte[] data)
    {
        foreach (var b in data)
        {
            crc ^= b;
            for (var k = 0; k < 8; k++)
                crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
        }
        return crc;
    }

    private static void WriteInt(byte[] buffer, int offset, int value)
    {
        buffer[offset] = (byte)(value >> 24);
        buffer[offset + 1] = (byte)(value >> 16);
        buffer[offset + 2] = (byte)(value >> 8);
        buffer[offset + 3] = (byte)value;
    }
}
