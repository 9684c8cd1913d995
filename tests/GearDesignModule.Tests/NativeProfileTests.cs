/*
 * Checks the GearToothMath profile builders on one tooth set: module 2, 25 teeth, shift 0.34,
 * addendum 1, clearance 0.25 and 20° pressure angle. The constants give the radii the profiles
 * must reach: Rp = 25, Ra = 25 + 2·1.34 = 27.68 and Rf = 25 − 2·0.91 = 23.18, with Rb = Rp·cos
 * 20°. The tests cover slot flanks and their closed loop, the spaces of an internal gear, the
 * Z-fold symmetry of the full outline, null results on bad input, and fillets that touch both the
 * root circle and the flank line.
 */
using System;
using System.Linq;
using CatiaAider.Modules.GearDesignModule.Services;
using Xunit;

namespace GearDesignModule.Tests
{
    /// <summary>The profile builders, through the stand-in for the native gear engine.</summary>
    public class NativeProfileTests
    {
        private const double Mn = 2, X = 0.34, HaStar = 1, CStar = 0.25;
        private const int Z = 25;
        private static readonly double AlphaN = 20 * Math.PI / 180;
        private static readonly double Rp = Mn * Z / 2, Rb = Rp * Math.Cos(AlphaN);
        private static readonly double Ra = Rp + Mn * (HaStar + X), Rf = Rp - Mn * (HaStar + CStar - X);

        [Fact]
        public void BuildSlotProfile_FlanksFollowTheInvoluteAndTheLoopCloses()
        {
            // Each flank runs from root to tip, so with ten involute segments the point at index
            // 10 is on the tip radius.
            var slot = GearToothMath.BuildSlotProfile(Mn, Z, X, HaStar, CStar, AlphaN, 0.1, involuteSegments: 10);

            Assert.Equal(Rf, slot.FlankCW[0].Item1, 9);
            Assert.Equal(Ra, slot.FlankCW[10].Item1, 9);
            // Measured from its first point, each flank's angle must grow by the change of the
            // involute function, mirrored: the CW flank takes sign −1 and the CCW flank +1.
            foreach (var (flank, sign) in new[] { (slot.FlankCW, -1), (slot.FlankCCW, 1) })
            {
                double theta0 = flank[0].Item2, inv0 = GearToothMath.InvoluteThetaAtRadius(Rb, flank[0].Item1);
                foreach (var (r, theta) in flank)
                    Assert.Equal(sign * (GearToothMath.InvoluteThetaAtRadius(Rb, r) - inv0), theta - theta0, 9);
            }
            // The loop's last point repeats its first, so the outline closes.
            var loop = slot.ClosedLoop.ToList();
            Assert.Equal(loop[0].Item1, loop[loop.Count - 1].Item1, 9);
            Assert.Equal(loop[0].Item2, loop[loop.Count - 1].Item2, 9);
            // No fillet radius is passed, so no fillet is built.
            Assert.Null(slot.FilletCW);
        }

        [Fact]
        public void BuildInternalSpaceProfile_FlanksRunOutwardFromTipToRoot()
        {
            var space = GearToothMath.BuildInternalSpaceProfile(Mn, Z, X, HaStar, CStar, AlphaN, 0, involuteSegments: 8);

            foreach (var flank in new[] { space.FlankCW, space.FlankCCW })
            {
                // For the internal gear the tip is inside, at Rp − m(HaStar − X) = 25 − 1.32 =
                // 23.68, and the root outside, at Rp + m(HaStar + CStar + X) = 25 + 3.18 = 28.18;
                // the radius must grow strictly along each flank.
                Assert.Equal(Rp - Mn * (HaStar - X), flank[0].Item1, 9);
                Assert.Equal(Rp + Mn * (HaStar + CStar + X), flank[flank.Count - 1].Item1, 9);
                for (int i = 1; i < flank.Count; i++)
                    Assert.True(flank[i].Item1 > flank[i - 1].Item1);
            }
        }

        [Fact]
        public void BuildGearOutlinePoints_IsZFoldSymmetricBetweenRootAndTip()
        {
            var outline = GearToothMath.BuildGearOutlinePoints(Mn, Z, X, HaStar, CStar, AlphaN, 0.05, false);

            double step = 2 * Math.PI / Z;
            foreach (var (x, y) in outline)
            {
                double r = Math.Sqrt(x * x + y * y);
                Assert.InRange(r, Rf - 1e-9, Ra + 1e-9);
                // Turning each point by one tooth pitch, 2π/25, must land on another outline point
                // within 1e-9.
                var (tx, ty) = (x * Math.Cos(step) - y * Math.Sin(step), x * Math.Sin(step) + y * Math.Cos(step));
                Assert.Contains(outline, p => Math.Abs(p.x - tx) < 1e-9 && Math.Abs(p.y - ty) < 1e-9);
            }
        }

        [Fact]
        public void InvalidInput_GivesNullWithoutThrowing()
        {
            // Each call breaks one input: two teeth, zero module, zero involute segments, or a
            // fillet radius with no addendum or clearance. Each must return null instead of
            // throwing.
            Assert.Null(GearToothMath.BuildSlotProfile(Mn, 2, X, HaStar, CStar, AlphaN, 0));
            Assert.Null(GearToothMath.BuildInternalSpaceProfile(0, Z, X, HaStar, CStar, AlphaN, 0));
            Assert.Null(GearToothMath.BuildGearOutlinePoints(Mn, Z, X, HaStar, CStar, AlphaN, 0, false, involuteSegments: 0));
            Assert.Null(GearToothMath.BuildSlotProfile(Mn, Z, X, 0, 0, AlphaN, 0, rhoF: 0.5));
        }

        [Fact]
        public void Fillet_TouchesTheRootCircleAndTheFlankLine()
        {
            const double rho = 0.4;
            var slot = GearToothMath.BuildSlotProfile(Mn, Z, X, HaStar, CStar, AlphaN, 0, rhoF: rho);

            foreach (var (fillet, flank) in new[] { (slot.FilletCW, slot.FlankCW), (slot.FilletCCW, slot.FlankCCW) })
            {
                // The fillet's center sits at root radius plus ρ, so its circle touches the root
                // circle, and the center's angle must lie between the two flanks' start angles.
                Assert.Equal(Rf + rho, fillet.CenterR, 9);
                Assert.InRange(fillet.CenterTheta, slot.FlankCW[0].Item2, slot.FlankCCW[0].Item2);
                Assert.True(Math.Abs(fillet.CreateEndAngle - fillet.CreateStartAngle) < Math.PI / 2);
                var points = fillet.SampleOutlinePoints(6);
                var ends = new[] { points[0], points[points.Count - 1] };
                double flankTheta = flank[0].Item2;
                Assert.Contains(ends, p => Math.Abs(Math.Sqrt(p.Item1 * p.Item1 + p.Item2 * p.Item2) - Rf) < 1e-9);
                // y·cos θ − x·sin θ is zero only for points on the radial line at angle θ, so one
                // end of the arc must lie on the line through the flank's first point.
                Assert.Contains(ends, p => Math.Abs(p.Item2 * Math.Cos(flankTheta) - p.Item1 * Math.Sin(flankTheta)) < 1e-9);
            }
        }
    }
}
