// Drawing type of a GKTR_Objects.txt entry (second field of a line), see GeoMapGKTRobject.
namespace SkaiTopas
{
    /// <summary>
    /// Braižymo tipas: Tekstas, Blokas, Linija, Linija_plotas, Strichas. GeoMapGKTRobject maps the
    /// field text (any case) to a value; GeoMapGKTRobjects.Find matches on layer and this type.
    /// </summary>
    public enum GeoMapGKTRobjectType
    {
        Tekstas,
        Blokas,
        Linija,
        Linija_plotas,
        Strichas
    }
}
