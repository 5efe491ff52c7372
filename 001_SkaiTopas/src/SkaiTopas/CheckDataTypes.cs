// The kinds of drawing data check that MyDwgFunctions offers (STK2 data check command).
namespace SkaiTopas
{
    /// <summary>
    /// VisiObjektai checks every object; the Topo kinds also report object codes that do not
    /// belong to the chosen topographic plan content (full or basic; the last one with
    /// elevation points).
    /// </summary>
    public enum CheckDataTypes
    {
        VisiObjektai,
        TopoPilnasTurinys,
        TopoBazinisTurinys,
        TopoBazinisTurinysAuksciai
    }
}
