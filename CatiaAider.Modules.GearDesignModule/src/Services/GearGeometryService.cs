/*
 * Computes gear pair geometry by handing the input to a native library through P/Invoke. Calculate
 * copies GearPairInput into a sequential NativeGearInput struct, calls CalculateGearPairGeometry,
 * and on a zero status maps the returned NativePairResult, with one GearDimensions block per gear,
 * onto GearPairResult and GearDimensionResult. A nonzero status becomes an
 * InvalidOperationException built from the tooth counts and the reported errorScales. The struct
 * layouts are the contract with the native side, so field order and types must match it exactly.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using CatiaAider.Modules.GearDesignModule.Models;
using static CatiaAider.Modules.GearDesignModule.Services.GearToothMath;

namespace CatiaAider.Modules.GearDesignModule.Services;

public class GearGeometryService
{
    private static class NativeGearMethods
    {
        /// <summary>
        /// The path is relative, so loading depends on where the process searches for native
        /// libraries; StdCall and Unicode must match the export, and CharSet.Unicode marshals the
        /// StringBuilder buffer as UTF-16.
        /// </summary>
        [DllImport("EX\\Native\\CatiaAider.Native.dll", EntryPoint = "CalculateGearPairGeometry", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern int CalculateGearPairGeometry(
            ref NativeGearInput input, 
            out NativePairResult output,
            out double errorScales, 
            StringBuilder? errorMsg, 
            int errorMsgLen);
    }

    /// <summary>
    /// Sequential layout sends fields in declaration order, so reordering or retyping any field
    /// shifts every later value the native code reads.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct NativeGearInput
    {
        public int Teeth1;
        public int Teeth2;
        public double Module;
        public double PressureAngle;
        public double Addendum;
        public double Dedendum;
        public double RootRoundingRadius;
        /// <summary>
        /// Flags travel as int, 1 for true and 0 for false, rather than bool, keeping a fixed
        /// four-byte size.
        /// </summary>
        public int RootFilletProfile;
        public int ExactCenterDistance;
        public double CenterDistance;
        public double ProfileShiftSum;
        public double NonCorrectedCenterDistance;
        public double HelixAngle;
        public int TwistDirection;
        /// <summary>
        /// Calculate never assigns Tolerance, so the native side always receives 0 here.
        /// </summary>
        public double Tolerance;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct GearDimensions
    {
        public int ToothCount;
        public double VirtualToothCount;
        public double PitchDiameter;
        public double TipDiameter;
        public double RootDiameter;
        public double AddendumHeight;
        public double DedendumHeight;
        public double ToothHeight;
        public double TipPressureAngle;
        public double ToothThickness;
        public double BaseHeight;
        public double ChordThickness;
        public double ChordHeight;
        public int SpanTeethCount;
        public double SpanMeasurement;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct NativePairResult
    {
        public double TransverseModule;
        public double AlphaT;
        public double AlphaTPrime;
        public double BetaB;
        public double StandardCenterDistance;
        public double CenterDistance;
        public double CenterDistanceShift;
        public double CenterDistanceDelta;
        public double ProfileShiftSum;
        public double EpsAlpha;
        public double EpsBeta;
        public double TotalContactRatio;
        /// <summary>
        /// Both gears' dimension blocks are embedded inline, Gear1 first, so the native result is
        /// one contiguous struct.
        /// </summary>
        public GearDimensions Gear1;
        public GearDimensions Gear2;
    }

    public GearPairResult Calculate(GearPairInput input)
    {
        // HaStar is sent as Addendum and CStar as Dedendum; CenterDistance falls back to 0 when
        // ExactA is null, and only ExactA mode sets the flag; ProfileShiftSum is the sum of both
        // shifts, e.g. X1 0.3 and X2 -0.1 give 0.2.
        var nativeInput = new NativeGearInput
        {
            Teeth1 = input.Gear1.Z,
            Teeth2 = input.Gear2.Z,
            Module = input.NormalModule,
            PressureAngle = input.AlphaN,
            Addendum = input.HaStar,
            Dedendum = input.CStar,
            RootRoundingRadius = input.RhoFp,
            RootFilletProfile = input.RootFilletProfile ? 1 : 0,
            ExactCenterDistance = input.AMode == CenterDistanceMode.ExactA ? 1 : 0,
            CenterDistance = input.ExactA ?? 0,
            ProfileShiftSum = input.Gear1.X + input.Gear2.X,
            NonCorrectedCenterDistance = input.NonCorrectedCenterDistance,
            HelixAngle = input.Beta,
            TwistDirection = input.TwistDirection
        };

        // A null buffer with length 0 asks for no error text, so a failure is described only
        // through the status and errorScales.
        int status = NativeGearMethods.CalculateGearPairGeometry(
            ref nativeInput, out var nativeOutput, out double errorScales, null, 0);

        if (status != 0)
        {
            // The message is in Chinese and puts errorScales in both positions of the suggested
            // pair.
            throw new InvalidOperationException($"齿数 ({input.Gear1.Z}, {input.Gear2.Z}) 缺齿干涉: 建议 ({errorScales}, {errorScales}) 或者更大。\n对应的相位修调: 请相应增大 A0。");
        }

        // Some fields are renamed on the way: StandardCenterDistance becomes
        // NominalCenterDistance, CenterDistanceShift becomes CenterDistanceFactor,
        // CenterDistanceDelta becomes CenterDistanceAdjustment and TotalContactRatio becomes
        // EpsilonTotal.
        return new GearPairResult
        {
            Gear1 = DimGeometry(nativeOutput.Gear1),
            Gear2 = DimGeometry(nativeOutput.Gear2),
            TransverseModule = nativeOutput.TransverseModule,
            AlphaT = nativeOutput.AlphaT,
            AlphaTPrime = nativeOutput.AlphaTPrime,
            BetaB = nativeOutput.BetaB,
            NominalCenterDistance = nativeOutput.StandardCenterDistance,
            CenterDistance = nativeOutput.CenterDistance,
            CenterDistanceFactor = nativeOutput.CenterDistanceShift,
            CenterDistanceAdjustment = nativeOutput.CenterDistanceDelta,
            TotalProfileShift = nativeOutput.ProfileShiftSum,
            EpsAlpha = nativeOutput.EpsAlpha,
            EpsBeta = nativeOutput.EpsBeta,
            EpsilonTotal = nativeOutput.TotalContactRatio
        };
    }

    /// <summary>
    /// Takes the struct by in reference to avoid copying it and copies fields one to one, except
    /// that ToothThickness lands in ProfileShift and BaseHeight in HeightOffset.
    /// </summary>
    private static GearDimensionResult DimGeometry(in GearDimensions native)
    {
        return new GearDimensionResult
        {
            ToothCount = native.ToothCount,
            VirtualToothCount = native.VirtualToothCount,
            PitchDiameter = native.PitchDiameter,
            TipDiameter = native.TipDiameter,
            RootDiameter = native.RootDiameter,
            Addendum = native.AddendumHeight,
            Dedendum = native.DedendumHeight,
            ToothHeight = native.ToothHeight,
            TipPressureAngle = native.TipPressureAngle,
            ProfileShift = native.ToothThickness,
            HeightOffset = native.BaseHeight,
            ChordThickness = native.ChordThickness,
            ChordHeight = native.ChordHeight,
            SpanTeethCount = native.SpanTeethCount,
            SpanMeasurement = native.SpanMeasurement
        };
    }

    private static void ValidateStatus(int status, StringBuilder message, GearPairInput input)
    {
    }
}
