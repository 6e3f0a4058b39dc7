/*
 * Waits for a given number of milliseconds. AccurateSleep works down from coarse Thread.Sleep
 * calls to Sleep(1), then Thread.Yield, then a busy loop. It learns two thresholds from the
 * measured overshoot: deviation[0] governs Sleep(1) and deviation[1] governs Yield. The array is
 * changed in place and returned so the caller can pass it back next time; without one, a
 * per-instance default array carries the learning across calls until Reset. DelayedMutex is a
 * non-blocking gate that refuses entry while it is held and for Delay seconds after End.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace TelviTia.min {
    public class TimeScheduler {
        /// <summary>
        /// Null until the first AccurateSleep call without an array, then shared by every such call
        /// on this instance.
        /// </summary>
        private double[] DefaultSleepDeviation = null;

        public void Sleep(int ms) {
            if (ms <= 0) return;
            System.Threading.Thread.Sleep(ms);
        }

        public double[] AccurateSleep(int ms, double[] deviation = null) {
            Stopwatch stopWatch = Stopwatch.StartNew();

            double sleepTime = ms;
            double amp_ = 0.9; // Amplification Factor

            if (deviation == null) {
                if (DefaultSleepDeviation == null) DefaultSleepDeviation = new double[] { 40, 20 };
                deviation = DefaultSleepDeviation;
            }

            // Zero returns the thresholds unchanged; a negative ms falls through to the loop,
            // whose first check sees no time left and stops.
            if (ms == 0) return deviation;

            if (sleepTime > deviation[0]) {
                System.Threading.Thread.Sleep(1);
                var tempms = sleepTime;
                sleepTime = (ms - stopWatch.Elapsed.TotalMilliseconds);
                // Moving average toward twice the overshoot beyond the requested 1 ms, floored at
                // 10. Example: threshold 40 with 100 ms left before and 98 after gives max(10, 36
                // + (100 − 98 − 1) × 2 × 0.1) = 36.2.
                deviation[0] = Math.Max(10, deviation[0] * amp_ + (tempms - sleepTime - 1) * 2.0 * (1.0 - amp_));
            }

            if (sleepTime > deviation[1]) {
                System.Threading.Thread.Yield();
                var tempms = sleepTime;
                sleepTime = (ms - stopWatch.Elapsed.TotalMilliseconds);
                deviation[1] = Math.Max(5, deviation[1] * amp_ + (tempms - sleepTime - 1) * 2.0 * (1.0 - amp_));
            }

            while (true) {
                sleepTime = (ms - stopWatch.Elapsed.TotalMilliseconds);
                // Halving the remainder keeps coarse sleeps from overshooting. Example: 500 ms
                // left sleeps 250, then about 125, then about 62, until less than 80 remains.
                if (sleepTime > 80) {
                    System.Threading.Thread.Sleep((int)sleepTime / 2);
                } else if (sleepTime > deviation[0]) {
                    System.Threading.Thread.Sleep(1);
                    var tempms = sleepTime;
                    sleepTime = (ms - stopWatch.Elapsed.TotalMilliseconds);
                    deviation[0] = Math.Max(10, deviation[0] * amp_ + (tempms - sleepTime - 1) * 2.0 * (1.0 - amp_));
                } else if (sleepTime > deviation[1]) {
                    System.Threading.Thread.Yield();
                    var tempms = sleepTime;
                    sleepTime = (ms - stopWatch.Elapsed.TotalMilliseconds);
                    deviation[1] = Math.Max(5, deviation[1] * amp_ + (tempms - sleepTime - 1) * 2.0 * (1.0 - amp_));
                } else if (!(sleepTime > 0)) {
                    break;
                }
            }
            stopWatch.Stop();

            return deviation;
        }

        internal void Reset() {
            DefaultSleepDeviation = null;
        }

        public class DelayedMutex {
            private bool IsLocked = false;
            private double Delay;
            private DateTime Finished = DateTime.Now;

            public DelayedMutex(double delay = 0.3) {
                this.Delay = delay;
            }

            /// <summary>
            /// Returns true only to the one caller that may proceed, and that caller must call End
            /// to release. Checks and set happen under the lock on this instance.
            /// </summary>
            public bool Begin() {
                lock (this) {
                    if (IsLocked) return false;
                    // Finished starts at construction time, so Begin also refuses during the first
                    // Delay seconds. Example with 0.3: End at t, then Begin at t+0.2 is refused
                    // and Begin at t+0.35 succeeds.
                    if ((DateTime.Now - Finished).TotalSeconds < Delay) return false;
                    IsLocked = true;
                }
                return true;
            }

            public void End() {
                lock (this) {
                    IsLocked = false;
                    Finished = DateTime.Now;
                }
            }
        }
    }
}
