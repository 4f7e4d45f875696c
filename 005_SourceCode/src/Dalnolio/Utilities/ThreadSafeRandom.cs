using System;

namespace Dalnolio.Utilities
{
    /// <summary>
    /// Random numbers that any thread may ask for.
    /// </summary>
    public static class ThreadSafeRandom
    {
        [ThreadStatic]
        private static Random _random;

        public static double NextDouble()
        {
            // One Random per thread, seeded from a new Guid so instances created at the same
            // moment don't repeat each other's sequence.
            return (_random ?? (_random = new Random(Guid.NewGuid().GetHashCode()))).NextDouble();
        }
    }
}
