/*
 * Declares a StdCall binding to the native CalculateGearStrength routine, which takes a
 * StrengthInput by reference and fills a StrengthOutput. Both structs mirror the native memory
 * layout field by field. Calculate takes the pair geometry, the load and each gear's material name
 * and heat treatment.
 */
using System.Runtime.InteropServices;
using CatiaAider.Modules.GearDesignModule.Models;

namespace CatiaAider.Modules.GearDesignModule.Services
{
    /// 齿轮强度计算服务。
    public class GearStrengthService
    {
        private static class NativeStrengthApi
        {
            /// <summary>
            /// The input travels by reference and the native side writes every output field through
            /// the out parameter.
            /// </summary>
            [DllImport("EX\\Native\\CatiaAider.Native.dll", EntryPoint = "CalculateGearStrength", CallingConvention = CallingConvention.StdCall)]
            internal static extern void CalculateGearStrength(ref StrengthInput p, out StrengthOutput r);
        }

        /// <summary>
        /// Sequential layout keeps fields at declaration order, so reordering, adding or removing a
        /// field shifts every later offset the native code reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct StrengthInput
        {
            /// <summary>
            /// The leading int sits ahead of the doubles, so the native struct needs the same
            /// packing for the doubles to line up.
            /// </summary>
            public int ToothCount;
            public double NormalModule, FaceWidth, PinionTorque, Speed, Power;
            public double ServiceFactor, DynamicFactor, LoadDistributionFactor;
            public double GearRatio, AlphaT, AlphaTPrime, BetaB, EpsAlpha, EpsBeta;
            public double ElasticityFactor, ZoneFactor, LifeFactor, SizeFactor, RoughnessFactor, HelixFactor;
            public double RimThickness, BoreDiameter, Temperature, Reliability;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct StrengthOutput
        {
            public double TangentialForce, RadialForce, AxialForce, NormalForce, PitchLineVelocity, Torque;
            public double SigmaH, SigmaF1, SigmaF2, ContactSafety, PinionBendingSafety, GearBendingSafety;
            /// <summary>
            /// StatusCode comes after the twelve doubles, and the native declaration must match
            /// that order.
            /// </summary>
            public int StatusCode;
        }

        public StrengthResult Calculate(GearPairInput input, GearPairResult geom, LoadInput load,
            string material1Name, string material1HeatTreatment,
            string material2Name, string material2HeatTreatment)
        {
            return null;
        }
    }
}
