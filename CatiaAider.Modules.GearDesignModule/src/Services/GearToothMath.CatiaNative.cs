/*
 * Connects GearToothMath to a native geometry library through P/Invoke. Managed structs mirror the
 * native layouts field for field, and the public Build methods call the native entry points. The
 * returned point buffers and fillet records are copied into managed SlotProfile, FilletArc or list
 * objects, and then the native memory goes back to the library's own free functions. Each call
 * returns a result or null; when a slot-profile call fails, it is repeated with a message buffer
 * so the native error text can be written to the Debug log. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace CatiaAider.Modules.GearDesignModule.Services
{
    public static partial class GearToothMath
    {
        // ---- 마샬링 구조체 (네이티브 구조체와 1:1 대응) ----
        [StructLayout(LayoutKind.Sequential)]
        private struct NativePoint
        {
            /// <summary>
            /// Two doubles in sequential layout, so each element of a native point buffer takes
            /// Marshal.SizeOf&lt;NativePoint&gt;() bytes, which is the stride ReadPointArray and
            /// ReadPointList use.
            /// </summary>
            public double X;
            public double Y;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct NativeVector
        {
            public double X;
            public double Y;
        }

        // 네이티브 필릿 대응. 무효 시 Valid == 0 (bool 4바이트 명시)
        [StructLayout(LayoutKind.Sequential)]
        private struct NativeFilletArc
        {
            /// <summary>
            /// Read only by FilletFromNative, which maps 0 to a null FilletArc and any other value
            /// to a filled one.
            /// </summary>
            public int Valid;
            public double CenterR;
            public double CenterTheta;
            public double Rho;
            /// <summary>
            /// Start and end of the arc's angular sweep, later used by
            /// FilletArc.SampleOutlinePoints as angles measured about the fillet centre.
            /// </summary>
            public double CreateStartAngle;
            public double CreateEndAngle;
            public NativeVector FirstTangent;
            public NativeVector LastTangent;
        }

        // 네이티브 슬롯 윤곽 대응. 점 배열은 네이티브가 할당하며 FreeSlotProfile 로 해제한다
        [StructLayout(LayoutKind.Sequential)]
        private struct NativeSlotProfile
        {
            /// <summary>
            /// Points to FlankCWCount NativePoint elements; ReadPointArray must copy them before
            /// FreeSlotProfile releases the block.
            /// </summary>
            public nint FlankCW;
            public int FlankCWCount;
            public nint FlankCCW;
            public int FlankCCWCount;
            public double TipRadius;
            public double TipStartTheta;
            public double TipEndTheta;
            public double RootRadius;
            public double RootStartTheta;
            public double RootEndTheta;
            /// <summary>
            /// Both fillet records are nested by value, so the native layout must embed them inline
            /// after the root fields rather than point to them.
            /// </summary>
            public NativeFilletArc FilletCW;
            public NativeFilletArc FilletCCW;
        }

        private static class NativeMethods
        {
            /// <summary>
            /// Shared by every import below, so all five entry points must come from the same
            /// library.
            /// </summary>
            private const string DllPath = "EX\\Native\\CatiaAider.Native.dll";

            /// <summary>
            /// Build entry points return 0 on success. Because CharSet is Unicode, the error
            /// StringBuilder is filled as UTF-16 up to errorCapacity characters, and callers pass
            /// null with capacity 0 when they want no text.
            /// </summary>
            [DllImport(DllPath, EntryPoint = "BuildExternalSlotProfile", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
            internal static extern int BuildExternalSlotProfile(double mn, int z, double x, double haStar, double cStar,
                double alphaNRad, double phi, int involuteSegments, int arcSegments, double rhoF,
                ref NativeSlotProfile profile, StringBuilder error, int errorCapacity);

            [DllImport(DllPath, EntryPoint = "BuildInternalSpaceProfile", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
            internal static extern int BuildInternalSpaceProfile(double mn, int z, double x, double haStar, double cStar,
                double alphaNRad, double phi, int involuteSegments, int arcSegments,
                ref NativeSlotProfile profile, StringBuilder error, int errorCapacity);

            /// <summary>
            /// The point buffer and its length come back through out parameters; after the call the
            /// caller owns the buffer and must release it with FreePointBuffer.
            /// </summary>
            [DllImport(DllPath, EntryPoint = "BuildGearOutlinePoints", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
            internal static extern int BuildGearOutlinePoints(double mn, int z, double x, double haStar, double cStar,
                double alphaNRad, double delta, int internalRing, int involuteSegments, int arcSegments, double rhoF,
                out nint points, out int count, StringBuilder error, int errorCapacity);

            /// <summary>
            /// Takes the struct by reference so the native side can release the flank arrays it
            /// allocated; it must run only after FromNative has copied them.
            /// </summary>
            [DllImport(DllPath, EntryPoint = "FreeSlotProfile", CallingConvention = CallingConvention.StdCall)]
            internal static extern void FreeSlotProfile(ref NativeSlotProfile profile);

            [DllImport(DllPath, EntryPoint = "FreePointBuffer", CallingConvention = CallingConvention.StdCall)]
            internal static extern void FreePointBuffer(nint points);
        }

        /// <summary>
        /// Copies everything out of native memory into managed arrays and objects, so the returned
        /// SlotProfile stays usable after FreeSlotProfile; the in parameter avoids copying the
        /// large struct.
        /// </summary>
        private static SlotProfile FromNative(in NativeSlotProfile native)
        {
            return new SlotProfile(
                ReadPointArray(native.FlankCW, native.FlankCWCount),
                ReadPointArray(native.FlankCCW, native.FlankCCWCount),
                native.TipRadius, native.TipStartTheta, native.TipEndTheta,
                native.RootRadius, native.RootStartTheta, native.RootEndTheta,
                FilletFromNative(native.FilletCW),
                FilletFromNative(native.FilletCCW));
        }

        private static FilletArc FilletFromNative(in NativeFilletArc native)
        {
            // An invalid fillet becomes null, the same value SlotProfile's constructor uses by
            // default for an absent fillet.
            if (native.Valid == 0) return null;
            // Tangent vectors are repacked from NativeVector structs into plain (x, y) tuples.
            return new FilletArc(
                native.CenterR, native.CenterTheta, native.Rho,
                native.CreateStartAngle, native.CreateEndAngle,
                (native.FirstTangent.X, native.FirstTangent.Y),
                (native.LastTangent.X, native.LastTangent.Y));
        }

        /// <summary>
        /// 라운드 필릿이 적용된 슬롯 윤곽을 .NET 측 SlotProfile 형태로 변환한다 (네이티브 엔진 사용).
        /// err != 0 이면 null.
        /// </summary>
        public static SlotProfile BuildSlotProfile(
            double mn, int z, double x, double haStar, double cStar,
            double alphaNRad, double phi,
            int involuteSegments = 20, int arcSegments = 8, double rhoF = 0)
        {
            // default gives null flank pointers, zero counts and Valid == 0 for both fillets
            // before the native call fills the struct.
            NativeSlotProfile native = default;

            // 네이티브 주 경로 시도
            int err = NativeMethods.BuildExternalSlotProfile(mn, z, x, haStar, cStar, alphaNRad, phi,
                involuteSegments, arcSegments, rhoF, ref native, null, 0);

            // Convert first, then free; freeing before FromNative would leave the flank pointers
            // pointing at released memory.
            if (err == 0)
            {
                SlotProfile result = FromNative(native);
                NativeMethods.FreeSlotProfile(ref native);
                return result;
            }

            // 네이티브가 실패한 경우 — 원인을 진단 문자열로 회수해 Debug 로그에 남긴다.
            var sb = new StringBuilder(256);
            // The first call had no message buffer, so the same arguments are sent again with a
            // 256-character buffer only to collect the error text; the logged code is still the
            // first call's err.
            NativeMethods.BuildExternalSlotProfile(mn, z, x, haStar, cStar, alphaNRad, phi,
                involuteSegments, arcSegments, rhoF, ref native, sb, sb.Capacity);
            LogNativeError(err, sb);
            return null;
        }

        /// <summary>
        /// 내치차(링기어) 한 치 간격 윤곽.
        /// err != 0 이면 null.
        /// </summary>
        public static SlotProfile BuildInternalSpaceProfile(
            double mn, int z, double x, double haStar, double cStar,
            double alphaNRad, double phi,
            int involuteSegments = 20, int arcSegments = 8)
        {
            NativeSlotProfile native = default;

            // Same convert-then-free pattern as BuildSlotProfile, but this entry point takes no
            // fillet radius argument.
            int err = NativeMethods.BuildInternalSpaceProfile(mn, z, x, haStar, cStar, alphaNRad, phi,
                involuteSegments, arcSegments, ref native, null, 0);
            if (err == 0)
            {
                SlotProfile result = FromNative(native);
                NativeMethods.FreeSlotProfile(ref native);
                return result;
            }

            // 원인 진단 회수
            var sb = new StringBuilder(256);
            NativeMethods.BuildInternalSpaceProfile(mn, z, x, haStar, cStar, alphaNRad, phi,
                involuteSegments, arcSegments, ref native, sb, sb.Capacity);
            LogNativeError(err, sb);
            return null;
        }

        /// <summary>
        /// 기어 외곽 폴리라인 (x, y).
        /// internalRing=true 이면 링기어 내측 치형. 무효 시 null.
        /// </summary>
        public static List<(double x, double y)> BuildGearOutlinePoints(
            double mn, int z, double x, double haStar, double cStar,
            double alphaNRad, double delta, bool internalRing,
            int involuteSegments = 10, int arcSegments = 6, double rhoF = 0)
        {
            // internalRing is passed as 1 or 0 because the native signature takes an int flag.
            int err = NativeMethods.BuildGearOutlinePoints(mn, z, x, haStar, cStar, alphaNRad, delta,
                internalRing ? 1 : 0, involuteSegments, arcSegments, rhoF,
                out nint ptr, out int count, null, 0);
            // A nonzero code, a null buffer or a non-positive count all give null, and in these
            // cases nothing is passed to FreePointBuffer.
            if (err != 0 || ptr == nint.Zero || count <= 0)
                return null;

            // The finally block releases the native buffer even if reading throws, and only after
            // ReadPointList has copied every point.
            try
            {
                return ReadPointList(ptr, count);
            }
            finally
            {
                NativeMethods.FreePointBuffer(ptr);
            }
        }

        /// <summary>
        /// A null pointer or a non-positive count gives an empty array, so a SlotProfile built by
        /// FromNative never holds a null flank list.
        /// </summary>
        private static (double x, double y)[] ReadPointArray(nint ptr, int count)
        {
            if (ptr == nint.Zero || count <= 0)
                return Array.Empty<(double, double)>();

            var points = new (double, double)[count];
            // With two doubles the stride is 16 bytes, so point i is read at ptr + 16·i; for
            // example, i = 3 reads offset 48.
            int size = Marshal.SizeOf<NativePoint>();
            for (int i = 0; i < count; i++)
            {
                var pt = Marshal.PtrToStructure<NativePoint>(ptr + i * size);
                points[i] = (pt.X, pt.Y);
            }
            return points;
        }

        /// <summary>
        /// Uses the same stride arithmetic as ReadPointArray but returns a List and does no null or
        /// count check, because BuildGearOutlinePoints rejects those cases before calling it.
        /// </summary>
        private static List<(double x, double y)> ReadPointList(nint ptr, int count)
        {
            var points = new List<(double, double)>(count);
            int size = Marshal.SizeOf<NativePoint>();
            for (int i = 0; i < count; i++)
            {
                var pt = Marshal.PtrToStructure<NativePoint>(ptr + i * size);
                points.Add((pt.X, pt.Y));
            }
            return points;
        }

        private static void LogNativeError(int err, StringBuilder message)
        {
            // Output goes only through Debug.WriteLine, so in builds without the DEBUG symbol a
            // failure leaves no trace and callers see only null.
            Debug.WriteLine($"[GearToothMath] native error {err}: {message}");
        }
    }
}
