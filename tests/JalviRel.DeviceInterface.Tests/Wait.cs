using System;
using System.Diagnostics;
using System.Threading;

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
