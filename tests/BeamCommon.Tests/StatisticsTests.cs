/*
 * Seeded Gaussian noise and random walks built from it give series whose answers are known. The
 * tests expect every OCSB variant to call for seasonal differencing only on the seasonal walk.
 * KPSS must stay under the 5% level bound for noise and exceed it for a walk, with all input
 * overloads agreeing.
 */
using System;
using System.Linq;
using Extreme.Statistics;
using Xunit;

namespace BeamCommon.UnitTests
{
    public class StatisticsTests
    {
        /// <summary>
        /// This is the Box–Muller transform, giving standard normal values. 1 − NextDouble() lies
        /// in (0, 1], so the logarithm never sees 0.
        /// </summary>
        static double[] Noise(int seed, int n)
        {
            var random = new Random(seed);
            return Enumerable.Range(0, n)
                .Select(_ => Math.Sqrt(-2 * Math.Log(1 - random.NextDouble())) * Math.Cos(2 * Math.PI * random.NextDouble()))
                .ToArray();
        }

        static double[] Walk(double[] noise, int lag)
        {
            var y = (double[])noise.Clone();
            // Each point adds the already summed point one lag back. Lag 1 gives a random walk;
            // lag 12 gives a separate walk for each month of the year.
            for (int t = lag; t < y.Length; t++) y[t] += y[t - lag];
            return y;
        }

        [Fact]
        public void OCSBAnswersWhetherSeasonalDifferencingIsNeeded()
        {
            var noise = Noise(1, 120);
            var seasonalWalk = Walk(Noise(2, 120), 12);
            foreach (Func<double[], int, bool> test in new Func<double[], int, bool>[] { Tests.OCSB, Tests.OCSB2, Tests.OCSB3, Tests.OCSB4 })
            {
                Assert.False(test(noise, 12));
                Assert.True(test(seasonalWalk, 12));
            }
            Assert.False(Tests.OCSB(new NumericalVariable(noise), 12));
            Assert.True(Tests.OCSB(new NumericalVariable(seasonalWalk), 12));

            // y(t) = 0.8 y(t - 12) + e(t) is stationary: OCSB4 drops the least significant lags, not the most
            var seasonalAR = Noise(28, 120);
            // The coefficient 0.8 is below 1, so the series is stationary and no seasonal
            // differencing is expected.
            for (int t = 12; t < seasonalAR.Length; t++) seasonalAR[t] += 0.8 * seasonalAR[t - 12];
            Assert.False(Tests.OCSB4(seasonalAR, 12));
        }

        [Fact]
        public void KPSSIsSmallForStationaryAndLargeForARandomWalk()
        {
            var noise = Noise(3, 200);
            var walk = Walk(Noise(1, 200), 1);
            // 0.463 is the usual 5% critical value of the KPSS test for level stationarity.
            Assert.True(Tests.KPSS(noise) < 0.463);
            Assert.True(Tests.KPSS(walk) > 0.463);
            Assert.Equal(Tests.KPSS(walk), Tests.KPSS(new NumericalVariable(walk)), 12);
            Assert.Equal(Tests.KPSS(walk), Tests.KPSS(walk.Select(v => v)), 12);

            // +1, -1, ... over 80 values: bandwidth 2, lag-1 products sum to -79 and lag-2 products to 78
            var alternating = Enumerable.Range(0, 80).Select(t => t % 2 == 0 ? 1.0 : -1.0).ToArray();
            // With a mean of 0, the partial sums alternate 1, 0, so their squares sum to 40, and
            // 40 / 80² = 0.00625. Bartlett weights 2/3 and 1/3 give a long-run variance of (80 +
            // 2(−158/3 + 26)) / 80 = 1/3. The ratio is 0.01875.
            Assert.All(new[] { Tests.KPSS(alternating), Tests.KPSS(new NumericalVariable(alternating)), Tests.KPSS(alternating.Select(v => v)) },
                kpss => Assert.Equal(0.01875, kpss, 12));
        }
    }
}
