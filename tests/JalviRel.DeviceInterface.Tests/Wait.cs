using System;
using System.Diagnostics;
using System.Threading;
using Xunit;

// The drivers' timers and status handlers run on pool threads and wait on their device locks, so
// devices tested side by side on a small machine can hold back each other's status for a second.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalviRel.DeviceInterface.Tests
{
    static class Wait
    {
        /// <summary>
        /// Polls the condition every 20 ms until it holds or the time runs out.
        /// </summary>
        public static bool For(Func<bool> condition, int milliseconds)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.ElapsedMilliseconds > milliseconds)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }
    }
}
