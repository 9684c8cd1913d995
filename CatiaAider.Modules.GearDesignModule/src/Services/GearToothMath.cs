/*
 * Holds the managed side of the involute-gear geometry. Helpers compute the involute function and
 * involute points in polar form (r, θ) and convert them to Cartesian coordinates. SlotProfile and
 * FilletArc are immutable holders for one tooth space and its root fillet arcs, which the
 * native-backed methods of the same partial class create. SlotProfile.ClosedLoop walks its pieces
 * in a fixed order, and FilletArc can sample its circle into Cartesian points. All angles are in
 * radians, as Math.Tan and Math.Cos require.
 */
using System;
using System.Collections.Generic;

namespace CatiaAider.Modules.GearDesignModule.Services
{
    public static partial class GearToothMath
    {
        /// <summary>inv α = tan α − α</summary>
        public static double Inv(double alpha)
        {
            // Example: for α = 20° (0.349066 rad), tan α ≈ 0.363970, so inv α ≈ 0.014904.
            return Math.Tan(alpha) - alpha;
        }

        /// <summary>
        /// 기초원이 주어졌을 때 인볼류트 위의 한 점.
        /// r = Rb/cos α, θ = inv(α) = tan α − α.
        /// </summary>
        public static void InvolutePoint(double rb, double alpha, out double r, out double theta)
        {
            // α is the pressure angle at the point: r starts at rb when α = 0 and grows as 1/cos
            // α, while θ is the same involute function that Inv computes.
            r = rb / Math.Cos(alpha);
            theta = Math.Tan(alpha) - alpha;
        }

        /// <summary>원하는 r 에 대한 θ</summary>
        public static double InvoluteThetaAtRadius(double rb, double r)
        {
            // Radii at or inside the base circle clamp to θ = 0, the start of the involute, since
            // acos(rb/r) has no real value when rb/r > 1.
            if (r <= rb) return 0;
            // Example: rb = 10 and r = 12 give α = acos(0.8333) ≈ 0.5857 rad and θ ≈ 0.6633 −
            // 0.5857 ≈ 0.0776 rad.
            double alpha = Math.Acos(rb / r);
            return Math.Tan(alpha) - alpha;
        }

        /// <summary>
        /// Yields arcSegments + 1 evenly spaced polar points at a fixed radius, from startTheta to
        /// endTheta inclusive; with LoopArcSegments = 8 that is 9 points.
        /// </summary>
        private static IEnumerable<(double r, double theta)> ArcPoints(double startTheta, double endTheta, double radius, int arcSegments)
        {
            for (int k = 0; k <= arcSegments; k++)
            {
                double t = k / (double)arcSegments;
                yield return (radius, startTheta + (endTheta - startTheta) * t);
            }
        }

        /// <summary>Base→Tip 인볼류트 위의 이산 점 (r, θ)</summary>
        public static (double r, double theta)[] InvolutePoints(double rb, double ra, int segments = 20)
        {
            // The segment count is clamped to at least 1 so the division below is never by zero; n
            // segments give n + 1 points, including both the base and the tip radius.
            int n = Math.Max(1, segments);
            var points = new (double r, double theta)[n + 1];
            for (int i = 0; i <= n; i++)
            {
                // The radius is stepped linearly, not θ: with rb = 10, ra = 12 and n = 4, the
                // radii are 10, 10.5, 11, 11.5 and 12.
                double r = rb + (ra - rb) * i / n;
                points[i] = (r, InvoluteThetaAtRadius(rb, r));
            }
            return points;
        }

        /// <summary>극좌표 → 데카르트(x, y)</summary>
        public static (double x, double y) ToCartesian(double r, double theta)
        {
            return (r * Math.Cos(theta), r * Math.Sin(theta));
        }

        /// <summary>한 치 간격의 슬롯 윤곽 (양 잇면, 이끝원·이뿌리원 호, 필릿)</summary>
        public sealed class SlotProfile
        {
            /// <summary>
            /// Segment count for both the tip arc and the root arc in ClosedLoop, giving 9 points
            /// per arc.
            /// </summary>
            private const int LoopArcSegments = 8;

            private readonly IReadOnlyList<(double, double)> _flankCW;
            private readonly IReadOnlyList<(double, double)> _flankCCW;
            private readonly double _tipRadius;
            private readonly double _tipStartTheta;
            private readonly double _tipEndTheta;
            private readonly double _rootRadius;
            private readonly double _rootStartTheta;
            private readonly double _rootEndTheta;
            private readonly FilletArc _filletCW;
            private readonly FilletArc _filletCCW;

            /// <summary>
            /// Stores the given lists by reference without copying them; the native path supplies
            /// freshly built arrays.
            /// </summary>
            internal SlotProfile(
                IReadOnlyList<(double, double)> flankCW, IReadOnlyList<(double, double)> flankCCW,
                double tipRadius, double tipStartTheta, double tipEndTheta,
                double rootRadius, double rootStartTheta, double rootEndTheta,
                FilletArc filletCW = null, FilletArc filletCCW = null)
            {
                _flankCW = flankCW;
                _flankCCW = flankCCW;
                _tipRadius = tipRadius;
                _tipStartTheta = tipStartTheta;
                _tipEndTheta = tipEndTheta;
                _rootRadius = rootRadius;
                _rootStartTheta = rootStartTheta;
                _rootEndTheta = rootEndTheta;
                _filletCW = filletCW;
                _filletCCW = filletCCW;
            }

            public IReadOnlyList<(double, double)> FlankCW
            {
                get => _flankCW;
            }

            public IReadOnlyList<(double, double)> FlankCCW
            {
                get => _flankCCW;
            }

            public double TipRadius
            {
                get => _tipRadius;
            }

            public double TipStartTheta
            {
                get => _tipStartTheta;
            }

            public double TipEndTheta
            {
                get => _tipEndTheta;
            }

            public double RootRadius
            {
                get => _rootRadius;
            }

            public double RootStartTheta
            {
                get => _rootStartTheta;
            }

            public double RootEndTheta
            {
                get => _rootEndTheta;
            }

            public FilletArc FilletCW
            {
                get => _filletCW;
            }

            public FilletArc FilletCCW
            {
                get => _filletCCW;
            }

            /// <summary>잇면 CW → 이끝원 호 → 잇면 CCW(역순) → 이뿌리원 호 순의 닫힌 윤곽</summary>
            public IEnumerable<(double, double)> ClosedLoop
            {
                get
                {
                    // Produced lazily on each enumeration, and the last root-arc point is not
                    // followed by a repeat of the first flank point. Arc points come from
                    // ArcPoints as (radius, θ) pairs, while flank points are yielded as stored.
                    foreach (var p in _flankCW)
                        yield return p;
                    foreach (var p in ArcPoints(_tipStartTheta, _tipEndTheta, _tipRadius, LoopArcSegments))
                        yield return p;
                    // Walked backwards by index so the CCW flank runs back down; this needs the
                    // Count and indexer of IReadOnlyList.
                    for (int i = _flankCCW.Count - 1; i >= 0; i--)
                        yield return _flankCCW[i];
                    foreach (var p in ArcPoints(_rootStartTheta, _rootEndTheta, _rootRadius, LoopArcSegments))
                        yield return p;
                }
            }
        }

        /// <summary>이뿌리 필릿 원호 (중심은 극좌표)</summary>
        public sealed class FilletArc
        {
            private readonly double _centerR;
            private readonly double _centerTheta;
            private readonly double _rho;
            private readonly double _createStartAngle;
            private readonly double _createEndAngle;
            private readonly (double, double) _firstTangent;
            private readonly (double, double) _lastTangent;

            internal FilletArc(double centerR, double centerTheta, double rho,
                double createStartAngle, double createEndAngle,
                (double, double) firstTangent, (double, double) lastTangent)
            {
                _centerR = centerR;
                _centerTheta = centerTheta;
                _rho = rho;
                _createStartAngle = createStartAngle;
                _createEndAngle = createEndAngle;
                _firstTangent = firstTangent;
                _lastTangent = lastTangent;
            }

            public double CenterR
            {
                get => _centerR;
            }

            public double CenterTheta
            {
                get => _centerTheta;
            }

            public double Rho
            {
                get => _rho;
            }

            public double CreateStartAngle
            {
                get => _createStartAngle;
            }

            public double CreateEndAngle
            {
                get => _createEndAngle;
            }

            public (double, double) FirstTangent
            {
                get => _firstTangent;
            }

            public (double, double) LastTangent
            {
                get => _lastTangent;
            }

            /// <summary>원호를 segments 등분한 데카르트 점 목록</summary>
            public List<(double, double)> SampleOutlinePoints(int segments)
            {
                // Clamped to at least one segment; n segments give n + 1 points, including both
                // ends.
                int n = Math.Max(1, segments);
                // The centre is stored in polar form, so it is converted once before sampling.
                var (cx, cy) = ToCartesian(_centerR, _centerTheta);
                var points = new List<(double, double)>(n + 1);
                for (int i = 0; i <= n; i++)
                {
                    // The angle is interpolated linearly: start 0, end π/2 and n = 2 give 0, π/4
                    // and π/2, each placed at distance ρ from the centre.
                    double a = _createStartAngle + (_createEndAngle - _createStartAngle) * i / n;
                    points.Add((cx + _rho * Math.Cos(a), cy + _rho * Math.Sin(a)));
                }
                return points;
            }
        }
    }
}
