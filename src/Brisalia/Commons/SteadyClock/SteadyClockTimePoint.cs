/*
 * Captures monotonic time points as offsets from one shared Stopwatch, so subtracting two points
 * gives elapsed time unaffected by system clock changes.
 */
using System;
using System.Diagnostics;

namespace Brisalia.Commons.SteadyClock
{
    // https://en.cppreference.com/w/cpp/chrono/steady_clock
    public struct SteadyClockTimePoint
    {
        private static readonly Stopwatch _stopwatch;
        private readonly TimeSpan _elapsed;

        static SteadyClockTimePoint()
        {
            // Runs once before the type is first used, so every point measures from this same
            // zero.
            _stopwatch = Stopwatch.StartNew();
        }

        private SteadyClockTimePoint(TimeSpan elapsed)
        {
            _elapsed = elapsed;
        }

        public static SteadyClockTimePoint Now()
        {
            return new SteadyClockTimePoint(_stopwatch.Elapsed);
        }

        public static TimeSpan operator -(SteadyClockTimePoint to, SteadyClockTimePoint from)
        {
            // The result is negative when to was captured before from.
            return to._elapsed - from._elapsed;
        }
    }
}
