/*
 * Gathers the CATIA-side state for gear pair generation: a list of issues exposed read-only, an
 * optional progress callback with stage counters, and a helper that attaches to a running CATIA
 * session and finds or creates a part document to build into. Gear2PhaseDelta is static and
 * returns 0 for every tooth count.
 */
using System;
using System.Collections.Generic;
using CatiaAider.Modules.GearDesignModule.Models;
using static CatiaAider.Modules.GearDesignModule.Services.GearToothMath;
using INFITF;
using MECMOD;

namespace CatiaAider.Modules.GearDesignModule.Services;

public class GearCatiaBuilder
{
    /// <summary>
    /// Kept private and mutable; callers only see it through LastIssues, which exposes this same
    /// list rather than a copy.
    /// </summary>
    private readonly List<string> m_LastIssues = new();

    public IReadOnlyList<string> LastIssues => m_LastIssues;

    private Action<int, int, string>? _progress;
    public Action<int, int, string>? Progress { get => _progress; set => _progress = value; }
    /// <summary>
    /// Stage counters; both start at 0.
    /// </summary>
    private int _curStage, _totalStage;

    public static double Gear2PhaseDelta(int z2)
    {
        return 0;
    }

    public void CreatePairSketch(GearPairInput input, GearPairResult geom)
    {
    }

    private void Build(Part part, GearPairInput input, GearPairResult geom, int idx)
    {
    }

    public void BuildGearPair(GearPairInput input, GearPairResult geom)
    {
    }

    private static (Application app, Part part) GetOrCreateActivePart()
    {
        // Interaction.GetObject with a null path and a class name binds to an already running
        // CATIA instance and throws if none is registered, so CATIA must be open before this runs.
        var app = (Application)Microsoft.VisualBasic.Interaction.GetObject(null, "CATIA.Application");
        var documents = (Documents)app.Documents;
        PartDocument? doc = null;
        // ActiveDocument throws when no document is open, and the cast throws when the active
        // document is not a part; both cases fall through to creating a new part.
        try { doc = (PartDocument)app.ActiveDocument; } catch { doc = null; }
        if (doc is null)
        {
            doc = (PartDocument)documents.Add("Part");
        }
        var part = doc.Part;
        // The application is returned alongside the part so callers can reach the session without
        // another GetObject call.
        return (app, part);
    }

    private static Sketch GetActiveEllipse(Part part, Body body, string name)
    {
        return null!;
    }

    private static void DrawSlot(Factory2D f2d, SlotProfile slot, double originX, double originY, double phi)
    {
    }

    private static void DrawFillet(Factory2D f2d, FilletArc fillet, double originX, double originY)
    {
    }

    private static void DrawPointsLine(Factory2D f2d, IReadOnlyList<(double X, double Y)> pts, string name, double originX, double originY)
    {
    }

    private static void DrawNamedCircle(Factory2D f2d, double radius, string name, double centerX, double centerY)
    {
    }

    private void PreLook(Factory2D f2d, GearPairInput input, GearPairResult geom)
    {
    }

    private bool ValidateToothFitsInRing(Factory2D f2d, GearPairInput input, GearInput gear, GearDimensionResult dims, double baseR, int teeth, double pcx, double pcy)
    {
        return true;
    }

    private SlotProfile BuildProfileSlot(GearPairInput input, GearInput gear, double phi)
    {
        return null!;
    }

    private void ResetStages(int totalStages)
    {
    }

    private void Reporter(string message, string messageEn)
    {
    }

    private void ReportStage(int stage, string message, string messageEn)
    {
    }

    private void ReportFinished(string message = "齿轮生成完成", string messageEn = "Gear generation finished")
    {
    }

    private void ResetProgress()
    {
    }
}
