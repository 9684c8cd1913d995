/*
 * Stand-in for the maker's native gear engine (EX\Native\CatiaAider.Native.dll), which no registry
 * serves. It computes plain involute geometry for the five exports that GearToothMath.CatiaNative.cs
 * declares and the pair geometry that GearGeometryService.cs calls, with the struct layouts
 * declared there (natural C alignment matches LayoutKind.Sequential). Angles are in radians,
 * except in the pair geometry, which takes and gives degrees; inv a = tan a - a.
 */
#include <math.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef struct { double X, Y; } NativePoint;
typedef struct { double X, Y; } NativeVector;

typedef struct {
    int32_t Valid;
    double CenterR, CenterTheta, Rho, CreateStartAngle, CreateEndAngle;
    NativeVector FirstTangent, LastTangent;
} NativeFilletArc;

typedef struct {
    NativePoint *FlankCW;
    int32_t FlankCWCount;
    NativePoint *FlankCCW;
    int32_t FlankCCWCount;
    double TipRadius, TipStartTheta, TipEndTheta;
    double RootRadius, RootStartTheta, RootEndTheta;
    NativeFilletArc FilletCW, FilletCCW;
} NativeSlotProfile;

enum { GEAR_OK = 0, GEAR_INVALID_INPUT = 1, GEAR_OUT_OF_MEMORY = 2 };

typedef struct {
    int z;
    double rb;      /* base radius */
    double inner;   /* radius where the flanks start */
    double outer;   /* radius where the flanks end */
    double halfP;   /* half-angle at the pitch circle of an external tooth */
    double invAn;
} Gear;

static double inv(double a) { return tan(a) - a; }

/* Half-angle of an external tooth at radius r; the flank is radial inside the base circle. */
static double tooth_half_angle(const Gear *g, double r)
{
    double rr = r > g->rb ? r : g->rb;
    return g->halfP - (inv(acos(g->rb / rr)) - g->invAn);
}

static int fail(uint16_t *error, int capacity, int code, const char *reason)
{
    if (error != NULL && capacity > 0) {
        int n = (int)strlen(reason);
        if (n > capacity - 1)
            n = capacity - 1;
        for (int i = 0; i < n; i++)
            error[i] = (uint16_t)(unsigned char)reason[i];
        error[n] = 0;
    }
    return code;
}

/* Sets up the gear; internal selects the ring's radii. Returns NULL when the input is valid. */
static const char *setup(Gear *g, double mn, int z, double x, double haStar, double cStar,
                         double alphaN, int internal, int involuteSegments, int arcSegments)
{
    if (z < 3)
        return "z must be at least 3";
    if (!(mn > 0))
        return "mn must be greater than 0";
    if (involuteSegments < 1 || arcSegments < 1)
        return "segment counts must be at least 1";
    double rp = mn * z / 2.0;
    g->z = z;
    g->rb = rp * cos(alphaN);
    g->invAn = inv(alphaN);
    g->halfP = (M_PI / 2.0 + 2.0 * x * tan(alphaN)) / z;
    if (internal) {
        g->inner = rp - mn * (haStar - x);
        g->outer = rp + mn * (haStar + cStar + x);
    } else {
        g->inner = rp - mn * (haStar + cStar - x);
        g->outer = rp + mn * (haStar + x);
        if (g->outer <= g->inner)
            return "tip radius must be greater than root radius";
    }
    return NULL;
}

/* A fillet of radius rho in the corner of the root circle rf and the radial line at theta0; side
 * is +1 when the space lies towards larger angles. It is walked root to flank for side +1 and
 * flank to root for side -1, as SlotProfile.ClosedLoop walks the slot. */
static NativeFilletArc fillet(double rf, double rho, double theta0, int side)
{
    NativeFilletArc f;
    memset(&f, 0, sizeof f);
    f.Valid = 1;
    f.Rho = rho;
    f.CenterR = rf + rho;
    double delta = asin(rho / f.CenterR);
    f.CenterTheta = theta0 + side * delta;
    double onFlank = theta0 - side * M_PI / 2.0;
    double onRoot = onFlank - side * (M_PI / 2.0 - delta);
    f.CreateStartAngle = side > 0 ? onRoot : onFlank;
    f.CreateEndAngle = side > 0 ? onFlank : onRoot;
    double dir = f.CreateEndAngle > f.CreateStartAngle ? 1.0 : -1.0;
    f.FirstTangent.X = -dir * sin(f.CreateStartAngle);
    f.FirstTangent.Y = dir * cos(f.CreateStartAngle);
    f.LastTangent.X = -dir * sin(f.CreateEndAngle);
    f.LastTangent.Y = dir * cos(f.CreateEndAngle);
    return f;
}

/* Half-angle of the slot at r: the space between two external teeth, or for a ring gear a space
 * shaped like an external tooth. */
static double slot_half_angle(const Gear *g, int ringSpace, double r)
{
    double tooth = tooth_half_angle(g, r);
    return ringSpace ? tooth : M_PI / g->z - tooth;
}

/* Fills the slot centred on phi: polar flank points from the inner to the outer radius, the arc
 * at the outer end from the CW to the CCW flank, and the arc at the inner end back from the CCW
 * to the CW flank, so that SlotProfile.ClosedLoop closes. */
static int build_slot(const Gear *g, int ringSpace, double phi, int segments, NativeSlotProfile *p)
{
    memset(p, 0, sizeof *p);
    p->FlankCW = malloc(sizeof(NativePoint) * (size_t)(segments + 1));
    p->FlankCCW = malloc(sizeof(NativePoint) * (size_t)(segments + 1));
    if (p->FlankCW == NULL || p->FlankCCW == NULL) {
        free(p->FlankCW);
        free(p->FlankCCW);
        memset(p, 0, sizeof *p);
        return GEAR_OUT_OF_MEMORY;
    }
    p->FlankCWCount = p->FlankCCWCount = segments + 1;
    for (int i = 0; i <= segments; i++) {
        double r = g->inner + (g->outer - g->inner) * i / segments;
        double half = slot_half_angle(g, ringSpace, r);
        p->FlankCW[i].X = p->FlankCCW[i].X = r;
        p->FlankCW[i].Y = phi - half;
        p->FlankCCW[i].Y = phi + half;
    }
    p->TipRadius = g->outer;
    p->TipStartTheta = p->FlankCW[segments].Y;
    p->TipEndTheta = p->FlankCCW[segments].Y;
    p->RootRadius = g->inner;
    p->RootStartTheta = p->FlankCCW[0].Y;
    p->RootEndTheta = p->FlankCW[0].Y;
    return GEAR_OK;
}

int BuildExternalSlotProfile(double mn, int z, double x, double haStar, double cStar,
                             double alphaNRad, double phi, int involuteSegments, int arcSegments,
                             double rhoF, NativeSlotProfile *profile, uint16_t *error, int errorCapacity)
{
    Gear g;
    const char *reason = setup(&g, mn, z, x, haStar, cStar, alphaNRad, 0, involuteSegments, arcSegments);
    if (reason != NULL)
        return fail(error, errorCapacity, GEAR_INVALID_INPUT, reason);
    if (build_slot(&g, 0, phi, involuteSegments, profile) != GEAR_OK)
        return fail(error, errorCapacity, GEAR_OUT_OF_MEMORY, "out of memory");
    if (rhoF > 0) {
        profile->FilletCW = fillet(g.inner, rhoF, profile->FlankCW[0].Y, 1);
        profile->FilletCCW = fillet(g.inner, rhoF, profile->FlankCCW[0].Y, -1);
    }
    return GEAR_OK;
}

/* The ring's space runs from its tip radius (inside) out to its root radius, so TipRadius holds
 * the outer end and RootRadius the inner end, where the flanks end and start. */
int BuildInternalSpaceProfile(double mn, int z, double x, double haStar, double cStar,
                              double alphaNRad, double phi, int involuteSegments, int arcSegments,
                              NativeSlotProfile *profile, uint16_t *error, int errorCapacity)
{
    Gear g;
    const char *reason = setup(&g, mn, z, x, haStar, cStar, alphaNRad, 1, involuteSegments, arcSegments);
    if (reason != NULL)
        return fail(error, errorCapacity, GEAR_INVALID_INPUT, reason);
    if (build_slot(&g, 1, phi, involuteSegments, profile) != GEAR_OK)
        return fail(error, errorCapacity, GEAR_OUT_OF_MEMORY, "out of memory");
    return GEAR_OK;
}

static void put_point(NativePoint *pts, int *n, double r, double theta)
{
    pts[*n].X = r * cos(theta);
    pts[*n].Y = r * sin(theta);
    (*n)++;
}

/* All z teeth, turned by delta: per tooth the arc at the inner radius (interior points), the
 * flank out, the arc at the outer radius (interior points) and the flank in. For a ring the
 * "teeth" are its spaces, which have an external tooth's shape, so the same walk gives its inner
 * outline. rhoF is accepted; the outline carries no fillets. */
int BuildGearOutlinePoints(double mn, int z, double x, double haStar, double cStar,
                           double alphaNRad, double delta, int internalRing, int involuteSegments,
                           int arcSegments, double rhoF, NativePoint **points, int *count,
                           uint16_t *error, int errorCapacity)
{
    (void)rhoF;
    *points = NULL;
    *count = 0;
    Gear g;
    const char *reason = setup(&g, mn, z, x, haStar, cStar, alphaNRad, internalRing != 0, involuteSegments, arcSegments);
    if (reason != NULL)
        return fail(error, errorCapacity, GEAR_INVALID_INPUT, reason);

    int perTooth = 2 * (arcSegments - 1) + 2 * (involuteSegments + 1);
    NativePoint *pts = malloc(sizeof(NativePoint) * (size_t)perTooth * (size_t)z);
    if (pts == NULL)
        return fail(error, errorCapacity, GEAR_OUT_OF_MEMORY, "out of memory");

    double pitch = 2.0 * M_PI / z;
    double innerHalf = tooth_half_angle(&g, g.inner);
    double outerHalf = tooth_half_angle(&g, g.outer);
    int n = 0;
    for (int k = 0; k < z; k++) {
        double centre = delta + k * pitch;
        double from = centre - pitch + innerHalf;
        double to = centre - innerHalf;
        for (int i = 1; i < arcSegments; i++)
            put_point(pts, &n, g.inner, from + (to - from) * i / arcSegments);
        for (int i = 0; i <= involuteSegments; i++) {
            double r = g.inner + (g.outer - g.inner) * i / involuteSegments;
            put_point(pts, &n, r, centre - tooth_half_angle(&g, r));
        }
        for (int i = 1; i < arcSegments; i++)
            put_point(pts, &n, g.outer, centre - outerHalf + 2.0 * outerHalf * i / arcSegments);
        for (int i = involuteSegments; i >= 0; i--) {
            double r = g.inner + (g.outer - g.inner) * i / involuteSegments;
            put_point(pts, &n, r, centre + tooth_half_angle(&g, r));
        }
    }
    *points = pts;
    *count = n;
    return GEAR_OK;
}

void FreeSlotProfile(NativeSlotProfile *profile)
{
    free(profile->FlankCW);
    free(profile->FlankCCW);
    profile->FlankCW = NULL;
    profile->FlankCCW = NULL;
    profile->FlankCWCount = profile->FlankCCWCount = 0;
}

void FreePointBuffer(NativePoint *points)
{
    free(points);
}

/* Field names as GearGeometryService declares them. */
typedef struct {
    int32_t Teeth1, Teeth2;
    double Module;          /* mn */
    double PressureAngle;   /* alpha_n */
    double Addendum;        /* ha* */
    double Dedendum;        /* c* */
    double RootRoundingRadius;
    int32_t RootFilletProfile;
    int32_t ExactCenterDistance; /* 1: the centre distance is given and the shift sum follows from it */
    double CenterDistance;
    double ProfileShiftSum; /* when the centre distance is not given */
    double NonCorrectedCenterDistance;
    double HelixAngle;      /* beta */
    int32_t TwistDirection;
    double Tolerance;
} NativeGearInput;

typedef struct {
    int32_t ToothCount;
    double VirtualToothCount, PitchDiameter, TipDiameter, RootDiameter, AddendumHeight,
        DedendumHeight, ToothHeight, TipPressureAngle, ToothThickness, BaseHeight, ChordThickness,
        ChordHeight;
    int32_t SpanTeethCount;
    double SpanMeasurement;
} GearDimensions;

typedef struct {
    double TransverseModule, AlphaT, AlphaTPrime, BetaB, StandardCenterDistance, CenterDistance,
        CenterDistanceShift, CenterDistanceDelta, ProfileShiftSum, EpsAlpha, EpsBeta,
        TotalContactRatio;
    GearDimensions Gear1, Gear2;
} NativePairResult;

static void gear_dimensions(GearDimensions *g, int z, double x, double mt, double betaB, double beta,
                            const NativeGearInput *in)
{
    memset(g, 0, sizeof *g);
    g->ToothCount = z;
    g->VirtualToothCount = z / (cos(betaB) * cos(betaB) * cos(beta));
    g->PitchDiameter = z * mt;
    g->AddendumHeight = in->Module * (in->Addendum + x);
    g->DedendumHeight = in->Module * (in->Addendum + in->Dedendum - x);
    g->ToothHeight = g->AddendumHeight + g->DedendumHeight;
    g->TipDiameter = g->PitchDiameter + 2 * g->AddendumHeight;
    g->RootDiameter = g->PitchDiameter - 2 * g->DedendumHeight;
}

/* An external pair. The shift sum is split evenly between the two gears. A gear with fewer teeth
 * than undercut allows fails with status 1, errorScales holding the smallest count that does. */
int CalculateGearPairGeometry(const NativeGearInput *in, NativePairResult *out, double *errorScales,
                              uint16_t *error, int errorCapacity)
{
    const double deg = M_PI / 180.0;
    double an = in->PressureAngle * deg, beta = in->HelixAngle * deg;
    double mt = in->Module / cos(beta);
    double at = atan(tan(an) / cos(beta));
    double zSum = in->Teeth1 + in->Teeth2;
    double a0 = mt * zSum / 2.0, awt, xSum;
    memset(out, 0, sizeof *out);
    *errorScales = 0;
    if (!(in->Module > 0) || in->Teeth1 < 1 || in->Teeth2 < 1)
        return fail(error, errorCapacity, GEAR_INVALID_INPUT, "mn and both tooth counts must be positive");
    if (in->ExactCenterDistance) {
        if (!(in->CenterDistance > a0 * cos(at)))
            return fail(error, errorCapacity, GEAR_INVALID_INPUT, "centre distance is too small");
        awt = acos(a0 * cos(at) / in->CenterDistance);
        xSum = (inv(awt) - inv(at)) * zSum / (2.0 * tan(an));
    } else {
        xSum = in->ProfileShiftSum;
        double target = inv(at) + 2.0 * xSum * tan(an) / zSum;
        awt = at;
        for (int i = 0; i < 50; i++)
            awt -= (inv(awt) - target) / (tan(awt) * tan(awt));
    }
    double zMin = 2.0 * (in->Addendum - xSum / 2.0) * cos(beta) / (sin(at) * sin(at));
    if (in->Teeth1 < zMin || in->Teeth2 < zMin) {
        *errorScales = ceil(zMin);
        return fail(error, errorCapacity, GEAR_INVALID_INPUT, "undercut");
    }
    out->TransverseModule = mt;
    out->AlphaT = at / deg;
    out->AlphaTPrime = awt / deg;
    out->BetaB = asin(sin(beta) * cos(an)) / deg;
    out->StandardCenterDistance = a0;
    out->CenterDistance = a0 * cos(at) / cos(awt);
    out->CenterDistanceDelta = out->CenterDistance - a0;
    out->CenterDistanceShift = out->CenterDistanceDelta / in->Module;
    out->ProfileShiftSum = xSum;
    gear_dimensions(&out->Gear1, in->Teeth1, xSum / 2.0, mt, out->BetaB * deg, beta, in);
    gear_dimensions(&out->Gear2, in->Teeth2, xSum / 2.0, mt, out->BetaB * deg, beta, in);
    double ra1 = out->Gear1.TipDiameter / 2, rb1 = out->Gear1.PitchDiameter * cos(at) / 2;
    double ra2 = out->Gear2.TipDiameter / 2, rb2 = out->Gear2.PitchDiameter * cos(at) / 2;
    out->EpsAlpha = (sqrt(ra1 * ra1 - rb1 * rb1) + sqrt(ra2 * ra2 - rb2 * rb2)
                     - out->CenterDistance * sin(awt)) / (M_PI * mt * cos(at));
    out->TotalContactRatio = out->EpsAlpha + out->EpsBeta;
    return GEAR_OK;
}
