using System;
using System.Threading;
using System.Diagnostics;

namespace TelviTia.Scheduling
{
    /// <summary>
    /// Helper class to do a more accurate sleeps.
    /// </summary>
    public class TimeScheduler
    {
        /// <summary>
        /// Delta used for brake-out time of Sleep() and Yield()
        /// </summary>
        double[] DefaultSleepDeviation;

        /// <summary>
        /// Sleeps for the amunt of specified milliseconds.
        /// </summary>
        /// <param name="ms">The amount of milliseconds to sleep.</param>
        public void Sleep(int ms)
        {
            if (ms > 0)
                Thread.Sleep(ms);
        }

        /// <summary>
        /// Sleeps for the amount of specified milliseconds and return a new deviation based on the diffrence between the real and the send one.
        /// </summary>
        /// <param name="ms">The amount of milliseconds to sleep.</param>
        /// <param name="deviation">the deviation table (if not provided, a default one will be used)</param>
        /// <returns>the new deviation table</returns>
        public double[] AccurateSleep(int ms, double[] deviation = null)
        {
            // Time is measured from entry, so the setup below and the first timed calls count
            // against the requested wait.
            Stopwatch sw = Stopwatch.StartNew();
            double sendms = ms;

            // Weight kept from the old estimate. At a steady cost of x ms per call, d = 0.9d +
            // 0.2(x - 1) settles at d = 2(x - 1). A Sleep(1) that always takes 15 ms drives
            // deviation[0] toward 28.
            double alpha = 0.9;

            // Without a caller table, the instance's own table is used and updated in place, so
            // its tuning carries over between calls.
            if (deviation == null)
            {
                if(DefaultSleepDeviation == null)
                    DefaultSleepDeviation = new double[] { 40, 20 };

                deviation = DefaultSleepDeviation;
            }

            // A zero wait returns before any table entry changes. A negative wait passes the
            // checks below and leaves after one loop pass.
            if (ms == 0)
                return deviation;

            // One Sleep(1) and one Yield are timed up front, so each estimate gets a fresh sample
            // whenever the wait is long enough. The floors of 10 and 5 keep the estimates from
            // shrinking to nothing.
            if (sendms > deviation[0])
            {
                Thread.Sleep(1);
                double rsendms = sendms;
                sendms = ms - sw.Elapsed.TotalMilliseconds;

                deviation[0] = Math.Max(10, deviation[0] * alpha + (rsendms - sendms - 1) * 2 * (1- alpha));
            }

            if (sendms > deviation[1])
            {
                Thread.Yield();
                var rsendms = sendms;
                sendms = ms - sw.Elapsed.TotalMilliseconds;

                deviation[1] = Math.Max(5, deviation[1] * alpha + (rsendms - sendms - 1) * 2 * (1 - alpha));
            }

            do
            {
                sendms = ms - sw.Elapsed.TotalMilliseconds;

                // Far from the deadline, this sleeps half the remaining time so each pass closes
                // in without overshooting. Below both thresholds the loop spins until the time is
                // used up.
                if (sendms > 80)
                    Thread.Sleep((int)sendms / 2);
                else if (sendms > deviation[0])
                {
                    Thread.Sleep(1);
                    var rsendms = sendms;
                    sendms = ms - sw.Elapsed.TotalMilliseconds;

                    deviation[0] = Math.Max(10, deviation[0] * alpha + (rsendms - sendms - 1) * 2 * (1 - alpha));
                }
                else if (sendms > deviation[1])
                {
                    Thread.Yield();
                    var rsendms = sendms;
                    sendms = ms - sw.Elapsed.TotalMilliseconds;

                    deviation[1] = Math.Max(5, deviation[1] * alpha + (rsendms - sendms - 1) * 2 * (1 - alpha));
                }
            }
            while (sendms > 0);
            sw.Stop();
            return deviation;            
        }

        /// <summary>
        /// resets the internal deviation table (used by AccurateSleep)
        /// </summary>
        public void Reset()
        {
            // Only the instance's own table is dropped, and the next call without a table starts
            // again from 40 and 20. Tables held by callers are untouched.
            DefaultSleepDeviation = null;
        }

        /// <summary>
        /// helper class that allows only one thread to run a block of code at a time (during a given delay)
        /// </summary>
        public class DelayedMutex
        {
            bool IsLocked;
            double Delay;
            /// <summary>
            /// Set at construction, so Begin also fails during the first Delay seconds.
            /// </summary>
            DateTime Finished = DateTime.Now;

            /// <summary>
            /// constructs a new DelayedMutex
            /// </summary>
            /// <param name="delay">a delay that a thread has to wait after another thread releases the mutex</param>
            public DelayedMutex(double delay = 0.3)
            {
                Delay = delay;
            }

            /// <summary>
            /// tries to aquire the mutex
            /// </summary>
            /// <returns>true if aquired, false if already locked</returns>
            public bool Begin()
            {
                // Never waits beyond this lock. False means the block should not run now. Delay is
                // in seconds.
                lock(this)
                {
                    // one is already active, do not go any further
                    if (IsLocked)
                        return false;

                    // we already were active within the delay, so do not allow again now
                    if ((DateTime.Now - Finished).TotalSeconds < Delay)
                        return false;

                    IsLocked = true;
                }
                return true;
            }

            /// <summary>
            /// releases the mutex (enables to aquire it by other threads)
            /// </summary>
            public void End()
            {
                lock(this)
                {
                    // remember the time when finished
                    IsLocked = false;
                    // The delay window is measured from this release, not from Begin.
                    Finished = DateTime.Now;
                }
            }
        }
    }
}
