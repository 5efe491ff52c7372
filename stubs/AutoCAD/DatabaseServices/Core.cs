// Stand-in for the CAD system's .NET API: Autodesk.AutoCAD.DatabaseServices, the drawing database.
// (The classes are in Database.cs, ObjectId.cs, Transactions.cs, SymbolTables.cs, Blocks.cs,
// Dictionaries.cs, ResultBuffer.cs, DrawingFile.cs and the other files of this folder.)
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead = 0, ForWrite = 1, ForNotify = 2 }
    public partial class Xrecord : DBObject { }
    public partial class LayoutManager { }
}
