// Stand-in for the CAD system's .NET API: the Intersect enum (modes of IntersectWith; the plug-in names it in a using alias).

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>How far the operands of IntersectWith go.</summary>
    public enum Intersect
    {
        OnBothOperands = 0,
        ExtendThis = 1,
        ExtendArgument = 2,
        ExtendBoth = 3
    }
}
