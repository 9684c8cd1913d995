/*
 * Checks the involute helpers of GearToothMath. InvolutePoints samples radii at even steps from
 * the base radius out to an outer radius, each with the angle tan α − α where cos α = rb/r.
 * InvoluteThetaAtRadius gives 0 at or inside the base circle, and ToCartesian turns a radius and
 * angle into x and y.
 */
using System;
using CatiaAider.Modules.GearDesignModule.Services;
using Xunit;

namespace GearDesignModule.Tests
{
    public class InvoluteTests
    {
        [Fact]
        public void InvolutePoints_LieOnTheInvoluteOfTheBaseCircle()
        {
            var points = GearToothMath.InvolutePoints(10, 12, 4);

            // Four segments give five points, both end radii included.
            Assert.Equal(5, points.Length);
            foreach (var (r, theta) in points)
            {
                double alpha = Math.Acos(10 / r);
                Assert.Equal(GearToothMath.InvoluteThetaAtRadius(10, r), theta, 12);
                Assert.Equal(Math.Tan(alpha) - alpha, theta, 12);
            }
        }

        [Theory]
        [InlineData(10)]
        [InlineData(9)]
        public void InvoluteThetaAtRadius_AtOrInsideTheBaseCircle_IsZero(double r)
        {
            Assert.Equal(0, GearToothMath.InvoluteThetaAtRadius(10, r));
        }

        [Fact]
        public void InvolutePoints_KeepsOneSegmentAndStepsEquallyInRadius()
        {
            var single = GearToothMath.InvolutePoints(10, 12, 0);
            // Zero segments still gives one segment: just the base radius and the outer radius.
            Assert.Equal(new[] { 10.0, 12.0 }, new[] { single[0].r, single[1].r });

            var points = GearToothMath.InvolutePoints(10, 12, 4);
            for (int i = 1; i < points.Length; i++)
                Assert.Equal(0.5, points[i].r - points[i - 1].r, 12);
        }

        [Fact]
        public void ToCartesian_SecondQuadrant()
        {
            // At r = 2 and θ = 135°, x = 2·cos θ = −√2 and y = 2·sin θ = √2.
            var (x, y) = GearToothMath.ToCartesian(2, 3 * Math.PI / 4);
            Assert.Equal(-Math.Sqrt(2), x, 12);
            Assert.Equal(Math.Sqrt(2), y, 12);
        }
    }
}
