/*
 * Plain property bags with no behaviour: LoadInput holds the load-case values (Power, Speed,
 * Efficiency, Ka, Lh) and StrengthResult holds computed results from Ft through SF2 plus a Pass
 * flag; nothing here derives Pass from the other values.
 */
namespace CatiaAider.Modules.GearDesignModule.Services;

public class LoadInput
{
    public double Power { get; set; }
    public double Speed { get; set; }
    public double Efficiency { get; set; }
    public double Ka { get; set; }
    public double Lh { get; set; }
}

public class StrengthResult
{
    public double Ft { get; set; }
    public double Fr { get; set; }
    public double Fa { get; set; }
    public double Fn { get; set; }
    public double V { get; set; }
    public double T1 { get; set; }
    public double SigmaH { get; set; }
    public double SigmaF1 { get; set; }
    public double SigmaF2 { get; set; }
    public double SH { get; set; }
    public double SF1 { get; set; }
    public double SF2 { get; set; }
    public bool Pass { get; set; }
}
