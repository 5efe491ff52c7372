// Constants of the EDR (exchange data file) export, opened with "using static" in MyCommands.
namespace SkaiTopas
{
    /// <summary>
    /// MyCommands opens this class with "using static", but none of its code uses a member of it
    /// yet; the EDR export functions keep their names and codes in their own code and in
    /// TEDR_DataSet. Add shared EDR constants here.
    /// </summary>
    public static partial class EdrConstants
    {
    }
}
