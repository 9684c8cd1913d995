/*
 * Maps an upper and a lower tooth-thickness code to table allowances through
 * GearStandardTableService, looking each code up on its own. Results come back as nullable values,
 * as do the single-gear and pair tolerance holders.
 */
using CatiaAider.Modules.GearDesignModule.Models;

namespace CatiaAider.Modules.GearDesignModule.Services
{
    /// 齿轮公差计算服务
    public class GearToleranceService
    {
        public SingleGearTolerances GetSingleGear(GearPairInput input, GearPairResult geom, int gearIdx, int grade)
        {
            return null;
        }

        public PairTolerances GetPair(GearPairInput input, GearPairResult geom, int grade)
        {
            return null;
        }

        public (double? upper, double? lower) GetThicknessDeviation(GearPairResult geom, string upperCode, string lowerCode)
        {
            // A null or empty code returns null without touching the table, and a lookup that
            // yields no row also gives null through the null-conditional.
            double? lookup(string code)
            {
                if (string.IsNullOrEmpty(code)) return null;
                var m = GearStandardTableService.FindThicknessRowByCode(code);
                return m?.MinimumAllowanceUm;
            }
            // Both bounds read the same MinimumAllowanceUm column, so a null upper code with a
            // listed lower code gives (null, that row's allowance).
            return (lookup(upperCode), lookup(lowerCode));
        }
    }

    /// <summary>
    /// Every property is nullable, so a value never set stays null instead of reading as zero.
    /// </summary>
    public class SingleGearTolerances
    {
        public double? CumulativePitchDeviation { get; set; }
        public double? RadialRunout { get; set; }
        public double? SinglePitchDeviation { get; set; }
        public double? ProfileDeviation { get; set; }
        public double? ToothComposite { get; set; }
    }

    public class PairTolerances
    {
        public double? CenterDistance { get; set; }
        public double? AxialPlaneDeviation { get; set; }
        public double? FlankLineDeviation { get; set; }
        public double? HelixHeightDeviation { get; set; }
    }
}
