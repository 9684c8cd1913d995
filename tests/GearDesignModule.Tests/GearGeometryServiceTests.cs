/*
 * Checks GearGeometryService.Calculate on a gear pair with normal module 2, 20° pressure angle,
 * addendum 1 and clearance 0.25, and the same profile shift on both gears. In FreeA mode the
 * center distance follows from the shifts. In ExactA mode the service must hit the requested
 * distance, and feeding back half its total shift to each gear in FreeA mode must give that same
 * distance.
 */
using System;
using CatiaAider.Modules.GearDesignModule.Models;
using CatiaAider.Modules.GearDesignModule.Services;
using Xunit;

namespace GearDesignModule.Tests
{
    /// <summary>The pair geometry, through the stand-in for the native gear engine.</summary>
    public class GearGeometryServiceTests
    {
        private static GearPairInput Pair(int z1, int z2, double x, CenterDistanceMode mode, double? a = null) => new GearPairInput
        {
            AMode = mode,
            NormalModule = 2,
            AlphaN = 20,
            HaStar = 1,
            CStar = 0.25,
            Gear1 = new GearInput { Z = z1, X = x },
            Gear2 = new GearInput { Z = z2, X = x },
            ExactA = a,
        };

        [Fact]
        public void Calculate_FreeAFollowsTheShiftsAndExactAGivesThemBack()
        {
            var service = new GearGeometryService();

            var plain = service.Calculate(Pair(20, 40, 0, CenterDistanceMode.FreeA));
            // With no shift, a = m(z1+z2)/2 = 2·60/2 = 60, gear 1's pitch diameter is m·z = 40,
            // and gear 2's tip diameter is m(z+2·HaStar) = 2·42 = 84.
            Assert.Equal(60, plain.CenterDistance, 9);
            Assert.Equal(20, plain.Gear1.ToothCount);
            Assert.Equal(40, plain.Gear1.PitchDiameter, 9);
            Assert.Equal(84, plain.Gear2.TipDiameter, 9);

            var exact = service.Calculate(Pair(20, 40, 0, CenterDistanceMode.ExactA, 61));
            Assert.Equal(61, exact.CenterDistance, 9);
            var shifted = service.Calculate(Pair(20, 40, exact.TotalProfileShift / 2, CenterDistanceMode.FreeA));
            Assert.Equal(61, shifted.CenterDistance, 9);
        }

        [Fact]
        public void Calculate_TooFewTeethThrowsWithBothCounts()
        {
            // A first gear with 8 teeth is expected to be rejected, and the message must name both
            // tooth counts.
            var error = Assert.Throws<InvalidOperationException>(() =>
                new GearGeometryService().Calculate(Pair(8, 40, 0, CenterDistanceMode.FreeA)));
            Assert.Contains("(8, 40)", error.Message);
        }
    }
}
