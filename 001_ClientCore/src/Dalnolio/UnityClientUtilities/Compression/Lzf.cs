namespace Dalnolio.UnityClientUtilities.Compression
{
    /// <summary>
    /// LZF decompression: a control byte below 32 starts a run of that many plus one literal bytes;
    /// otherwise its top three bits (7: plus the next byte) give a length less two, and the rest with
    /// the next byte how far back, less one, the bytes to repeat are.
    /// </summary>
    public static class Lzf
    {
        public static int Decompress(byte[] input, int inputOffset, int inputLength, byte[] output, int outputLength)
        {
            var ip = inputOffset;
            var inputEnd = inputOffset + inputLength;
            var op = 0;
            while (ip < inputEnd)
            {
                int control = input[ip++];
                if (control < 32)
                {
                    for (var count = control + 1; count > 0 && op < outputLength; count--)
                        output[op++] = input[ip++];
                    continue;
                }

                var length = control >> 5;
                // Length 7 takes one extra byte, so the copy runs from 9 to 264 bytes.
                if (length == 7)
                    length += input[ip++];
                // Control 0x20 followed by byte 0 points one byte back and copies it 3 times.
                // Copying forward byte by byte lets a copy overlap its own output.
                var reference = op - ((control & 0x1f) << 8) - input[ip++] - 1;
                for (var count = length + 2; count > 0 && op < outputLength; count--)
                    output[op++] = output[reference++];
            }
            // The count of bytes written, never more than outputLength.
            return op;
        }
    }
}
