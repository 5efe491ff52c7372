// Stand-in for the CAD system's .NET API: the namespaces that the plug-in's files name with `using`,
// some of which hold no type that the files call. A namespace exists in a compiled assembly only through
// a type in it, so each of those holds an empty internal marker class.
namespace Autodesk.AutoCAD.ApplicationServices.Core { }
namespace Autodesk.AutoCAD.ApplicationServices.Events { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.Windows.Data { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.Internal { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.Internal.PropertyInspector { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.GraphicsSystem { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.GraphicsInterface { }
namespace Autodesk.AutoCAD.PlottingServices { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.Publishing { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.MacroRecorder { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.LayerFilters { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.BoundaryRepresentation { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.DatabaseServices.Filters { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.Geometry { }
namespace Autodesk.AutoCAD.DatabaseServices { }
namespace Autodesk.AutoCAD.EditorInput { }
namespace Autodesk.AutoCAD.Runtime { }
namespace Autodesk.AutoCAD.Colors { }
namespace Autodesk.AutoCAD.Windows { }
namespace Autodesk.AutoCAD.ApplicationServices { }
