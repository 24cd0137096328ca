/*
 * Tests drive SimulationObject the way MainWindow's handlers would: set NormalBpm, generate the
 * sinus rhythm, optionally generate an arrhythmia, then pick a pacing mode and call
 * TreatArrhytmia. Each test checks the point lists that come back. Beats are located by the times
 * of points at a given MV value, so spacing and dropped beats show up directly in time arrays.
 */
using EkgGraph;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace PacemakerSimulator.Tests
{
    /// <summary>
    /// Calls SimulationObject as MainWindow's handlers do and checks the points that come back.
    /// </summary>
    public class SimulationObjectTests
    {
        /// <summary>
        /// Keeps only points whose MV equals mv exactly, so mv must match the generated value bit
        /// for bit. Times are rounded to 4 places so that sums like 0.21 + 1.5 compare equal to
        /// literals.
        /// </summary>
        private static double[] Times(List<Position> trace, double mv)
        {
            return trace.Where(p => p.MV == mv).Select(p => Math.Round(p.Sec, 4)).ToArray();
        }

        private static SimulationObject WithNormalBpm(int bpm)
        {
            var simulation = new SimulationObject();
            simulation.NormalBpm = bpm;
            // NormalBpm is passed back in explicitly, because the test helper mirrors the
            // handler's call, which gives the rate as an argument.
            simulation.GenerateSinRhytm(simulation.NormalBpm);
            return simulation;
        }

        [Fact]
        public void NormalRhythmGivesFullBeatsOneRRApartUpTo4Point8Seconds()
        {
            var simulation = WithNormalBpm(60);

            // At 60 bpm the RR interval is 60/60 = 1 s, so the 1.1 points sit 1 s apart, and 75
            // points in total are expected.
            Assert.Equal(75, simulation.NormalRhytm.Count);
            Assert.Equal(new[] { 0.21, 1.21, 2.21, 3.21, 4.21 }, Times(simulation.NormalRhytm, 1.1));
            Assert.Equal(4.57, simulation.NormalRhytm.Max(p => p.Sec), 4);
        }

        [Fact]
        public void SinusBradycardiaGivesBeatsEveryOneAndAHalfSecondsWithTheLastCut()
        {
            var simulation = WithNormalBpm(60);
            simulation.GenerateSinBradycardia(40);

            // At 40 bpm the spacing is 60/40 = 1.5 s. That gives 0.21, 1.71, 3.21 and 4.71, and no
            // point may pass 4.8.
            Assert.Equal(new[] { 0.21, 1.71, 3.21, 4.71 }, Times(simulation.Arrhythmia, 1.1));
            Assert.Equal(55, simulation.Arrhythmia.Count);
            Assert.True(simulation.Arrhythmia.All(p => p.Sec <= 4.8));
        }

        [Fact]
        public void SinusArrestDelaysTheThirdBeatAndDropsItsPWave()
        {
            var simulation = WithNormalBpm(60);
            simulation.GenerateSinArrest();

            Assert.Equal(new[] { 0.21, 1.21, 2.71, 3.71, 4.71 }, Times(simulation.Arrhythmia, 1.1));
            Assert.Equal(new[] { 0.0475, 1.0475, 3.5475, 4.5475 }, Times(simulation.Arrhythmia, 0.18));
        }

        [Fact]
        public void SABlockDropsOnlyTheBeatAtTwoSeconds()
        {
            var simulation = WithNormalBpm(60);
            simulation.GenerateSABlock();

            Assert.Equal(new[] { 0.21, 1.21, 3.21, 4.21 }, Times(simulation.Arrhythmia, 1.1));
        }

        [Fact]
        public void TreatInEachPacingMode()
        {
            var simulation = WithNormalBpm(80);
            simulation.GenerateSABlock();
            Assert.Equal(new[] { "OOO", "AOO", "AAI" }, simulation.PacingMode);

            simulation.SelectedPacingMode = "OOO";
            simulation.TreatArrhytmia();
            // OOO must yield a separate list whose contents still equal Arrhythmia.
            Assert.NotSame(simulation.Arrhythmia, simulation.ArrhythmiaWithTreatment);
            Assert.Equal(simulation.Arrhythmia, simulation.ArrhythmiaWithTreatment);

            simulation.SelectedPacingMode = "AOO";
            simulation.TreatArrhytmia();
            var paced = simulation.ArrhythmiaWithTreatment;
            // At 80 bpm the pacing period is 60/80 = 0.75 s, giving seven -0.5 points from 0 to
            // 4.5. Each of them must add three points to the count.
            Assert.Equal(new[] { 0.0, 0.75, 1.5, 2.25, 3.0, 3.75, 4.5 }, Times(paced, -0.5));
            Assert.Equal(new[] { 0.21, 0.96, 1.71, 2.46, 3.21, 3.96, 4.71 }, Times(paced, 1.1));
            Assert.Equal(simulation.NormalRhytm.Count + 3 * 7, paced.Count);

            simulation.SelectedPacingMode = "AAI";
            simulation.TreatArrhytmia();
            var demand = simulation.ArrhythmiaWithTreatment;
            Assert.Equal(simulation.Arrhythmia.Take(15), demand.Take(15));
            Assert.Equal(new[] { 0.75, 1.5, 2.25 }, Times(demand, -0.5));
            Assert.Equal(new[] { 0.21, 0.96, 1.71, 2.46 }, Times(demand, 1.1));
            // The expected count is 15 + 3 * (3 + 15) = 69.
            Assert.Equal(15 + 3 * (3 + 15), demand.Count);
        }

        [Fact]
        public void TreatBeforeAnyArrhythmiaLeavesTheTreatedTraceAsItWas()
        {
            var simulation = WithNormalBpm(60);
            simulation.SelectedPacingMode = "AOO";
            var before = simulation.ArrhythmiaWithTreatment;

            simulation.TreatArrhytmia();

            // Without a generated arrhythmia, TreatArrhytmia must keep the very same list
            // instance, and that list stays empty.
            Assert.Same(before, simulation.ArrhythmiaWithTreatment);
            Assert.Empty(simulation.ArrhythmiaWithTreatment);
        }

        [Fact]
        public void DemandPacingTakesTheCutLastBeatOfSinusBradycardia()
        {
            var simulation = WithNormalBpm(35);
            simulation.GenerateSinBradycardia(40);

            simulation.SelectedPacingMode = "AAI";
            simulation.TreatArrhytmia();

            // At 35 bpm with bradycardia at 40, AAI must return the arrhythmia unchanged, with no
            // -0.5 points.
            Assert.Equal(simulation.Arrhythmia, simulation.ArrhythmiaWithTreatment);
            Assert.Equal(55, simulation.ArrhythmiaWithTreatment.Count);
            Assert.Empty(Times(simulation.ArrhythmiaWithTreatment, -0.5));
        }
    }
}
