using System.Collections.Generic;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Networking
{
    /// <summary>
    /// One buffer cut into equal slices that requests borrow to pack their packets in.
    /// </summary>
    internal sealed class SendBufferPool
    {
        private readonly int _sliceSize;
        private readonly Stack<int> _freeOffsets = new Stack<int>();

        public SendBufferPool(int sliceSize, int totalSize)
        {
            _sliceSize = sliceSize;
            Buffer = new byte[totalSize];
            // Pushed from the top down so slice 0 is popped first. For example, slice 256 and
            // total 1024 push 768, 512, 256, 0.
            for (var offset = totalSize - sliceSize; offset >= 0; offset -= sliceSize)
                _freeOffsets.Push(offset);
        }

        public byte[] Buffer { get; private set; }

        /// <summary>
        /// The offset of a free slice; the buffer grows by a slice when none is free.
        /// </summary>
        public int RequestBufferOffset()
        {
            if (_freeOffsets.Count > 0)
                return _freeOffsets.Pop();

            // Growing replaces the array, so holders must re-read Buffer after requesting an
            // offset.
            var offset = Buffer.Length;
            var grown = new byte[offset + _sliceSize];
            System.Buffer.BlockCopy(Buffer, 0, grown, 0, offset);
            Buffer = grown;
            return offset;
        }

        public void Release(int offset)
        {
            // Release each offset once. A second push would hand the same slice out twice.
            _freeOffsets.Push(offset);
        }
    }
}
