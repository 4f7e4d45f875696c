/*
 * Keeps a growable set of flags in an int array, 32 per word, with flag n at bit n % 32 of word n
 * / 32. The raw words can be exported and used to rebuild the set. Reads past the end count as
 * unset, and setting a flag past the end grows the array.
 */
using System;

namespace Dalnolio.Utilities
{
    /// <summary>
    /// A set of numbered flags that grows as flags are set, kept as 32-bit words.
    /// </summary>
    public class BigFlags
    {
        private int[] _words;

        public BigFlags(int flagCount)
        {
            // Rounds up: 33 flags need (33 + 31) / 32 = 2 words.
            _words = new int[(flagCount + 31) / 32];
        }

        public static BigFlags CreatBigFlagsByInt32RawData(int[] rawData)
        {
            return new BigFlags(0) { _words = (int[])(rawData ?? new int[0]).Clone() };
        }

        public int[] GetInt32RawData()
        {
            return (int[])_words.Clone();
        }

        public bool HasFlag(int bit)
        {
            var word = bit / 32;
            return bit >= 0 && word < _words.Length && (_words[word] & (1 << (bit % 32))) != 0;
        }

        public void SetFlag(int bit, bool flag = true)
        {
            var word = bit / 32;
            if (word >= _words.Length)
                Array.Resize(ref _words, word + 1);
            if (flag)
                _words[word] |= 1 << (bit % 32);
            else
                _words[word] &= ~(1 << (bit % 32));
        }
    }
}
