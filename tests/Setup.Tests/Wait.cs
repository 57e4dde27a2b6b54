/*
 * Polls a condition every 50 milliseconds until it holds, failing the running xUnit test once 15
 * seconds pass without it.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Xunit;

namespace Setup.Tests
{
    public static class Wait
    {
        public const int Timeout = 15000;

        public static void For(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                // Time is checked only after a false result, so a condition that becomes true late
                // still passes.
                Assert.True(watch.ElapsedMilliseconds < Timeout, "timed out");
                Thread.Sleep(50);
            }
        }
    }
}
