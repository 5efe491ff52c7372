// Replacement for the ArcShapeFile shapefile reading library: the shape and field type enumerations.
namespace ArcShapeFile
{
    /// <summary>
    /// Shape type of a shapefile; each value is the type code stored in the .shp header. A file of
    /// a type not named here reports its code all the same (e.g. 8 for MultiPoint, 25 for PolygonM).
    /// </summary>
    public enum eShapeType
    {
        shpPoint = 1,
        shpPolyLine = 3,
        shpPolygon = 5,
        shpPointZ = 11,
        shpPolyLineZ = 13,
        shpPolygonZ = 15,
        shpMultiPointZ = 18,
        shpPointM = 21,
        shpMultiPointM = 28
    }

    /// <summary>
    /// Type of an attribute field. The plug-in only declares properties of this type (in its GIS
    /// schema classes) and names no value, so none is defined here.
    /// </summary>
    public enum eFieldType
    {
    }
}
