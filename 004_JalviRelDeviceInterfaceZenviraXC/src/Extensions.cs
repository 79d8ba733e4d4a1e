/*
 * Computes an Adler-32 checksum over any byte sequence as an extension method.
 */
using System.Collections.Generic;

namespace JalviRel.DeviceInterface.ZenviraXCD
{
    public static class Extensions
    {
        private const uint ADLER_MOD = 65521;

        public static uint Adler32(this IEnumerable<byte> buffer)
        {
            const ulong LIMIT = 0x80000000;
            uint s1 = 1;
            uint s2 = 0;
            foreach (var b in buffer)
            {
                s1 += b;
                s2 += s1;

                // Both sums are reduced modulo 65521 only once s2 passes LIMIT, and again after
                // the loop. An empty sequence returns 1, and a single byte 0x01 gives 0x00020002.
                if (s2 > LIMIT)
                {
                    s1 %= ADLER_MOD;
                    s2 %= ADLER_MOD;
                }
            }
            s1 %= ADLER_MOD;
            s2 %= ADLER_MOD;
            return (s2 << 16) + s1;
        }
    }
}
