using System.Globalization;
using CatiaAider.Modules.GearDesignModule.Services;

// Usage: dotnet run --project examples/GearToothMath -- <baseRadius> <tipRadius> <segments>
var inv = CultureInfo.InvariantCulture;
double rb = args.Length > 0 ? double.Parse(args[0], inv) : 10;
double ra = args.Length > 1 ? double.Parse(args[1], inv) : 12;
int segments = args.Length > 2 ? int.Parse(args[2], inv) : 4;

Console.WriteLine($"Involute of rb = {rb.ToString(inv)} up to ra = {ra.ToString(inv)}, {segments} segments");
foreach (var (r, theta) in GearToothMath.InvolutePoints(rb, ra, segments))
{
    var (x, y) = GearToothMath.ToCartesian(r, theta);
    Console.WriteLine(string.Format(inv, "r = {0,8:F4}  theta = {1,8:F6}  x = {2,8:F4}  y = {3,8:F4}", r, theta, x, y));
}

// One tooth space of an external gear (mn 2, z 25, x 0.34, alpha_n 20 deg), built by the native
// gear engine, walked as a closed outline.
var slot = GearToothMath.BuildSlotProfile(2, 25, 0.34, 1, 0.25, 20 * Math.PI / 180, 0);
Console.WriteLine();
Console.WriteLine("External slot mn = 2, z = 25, x = 0.34, alpha_n = 20 deg, phi = 0 (closed loop, polar):");
foreach (var (r, theta) in slot.ClosedLoop)
    Console.WriteLine(string.Format(inv, "r = {0,8:F4}  theta = {1,9:F6}", r, theta));
