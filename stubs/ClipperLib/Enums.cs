// Replacement for the ClipperLib polygon clipping library: the option enumerations, mapped onto Clipper2's.
namespace ClipperLib
{
    /// <summary>Boolean operation of Clipper.Execute.</summary>
    public enum ClipType
    {
        ctIntersection,
        ctUnion,
        ctDifference
    }

    /// <summary>Whether a path added to Clipper is a subject or a clip.</summary>
    public enum PolyType
    {
        ptSubject,
        ptClip
    }

    /// <summary>Filling rule deciding which regions are inside.</summary>
    public enum PolyFillType
    {
        pftNonZero
    }

    /// <summary>How ClipperOffset joins the offset edges at a vertex.</summary>
    public enum JoinType
    {
        jtSquare,
        jtRound,
        jtMiter
    }

    /// <summary>How ClipperOffset treats a path: closed polygon, closed line, or open line with an end cap.</summary>
    public enum EndType
    {
        etClosedPolygon,
        etClosedLine,
        etOpenButt,
        etOpenSquare,
        etOpenRound
    }
}
