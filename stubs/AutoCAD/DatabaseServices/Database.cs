// Stand-in for the CAD system's .NET API: the drawing database (objects by handle, tables, header values).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// An in-memory drawing: every object by its handle, the symbol tables, the named objects
    /// dictionary and the header values (system variables kept in the drawing).
    /// </summary>
    public partial class Database : IDisposable
    {
        private readonly Dictionary<long, DBObject> m_objects = new Dictionary<long, DBObject>();
        internal long m_nextHandle = 1;
        // Changed since read or saved (the DBMOD system variable).
        internal bool m_modified;
        private TransactionManager m_transactionManager;

        internal ObjectId m_blockTableId;
        internal ObjectId m_layerTableId;
        internal ObjectId m_linetypeTableId;
        internal ObjectId m_textStyleTableId;
        internal ObjectId m_regAppTableId;
        internal ObjectId m_namedObjectsDictionaryId;

        /// <summary>
        /// A drawing. buildDefaultDrawing: with the tables and the default records of a new drawing
        /// (layer 0, linetypes ByBlock/ByLayer/Continuous, text style Standard, model and paper space with
        /// their layouts, the dictionaries of groups, layouts, multiline and table styles); false gives an
        /// empty drawing to be filled by ReadDwgFile. noDocument: the drawing is not shown in an editor.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            if (buildDefaultDrawing) BuildDefaultDrawing();
        }

        public TransactionManager TransactionManager => m_transactionManager ?? (m_transactionManager = new TransactionManager(this));

        /// <summary>The file the drawing was read from or last saved to ("" for a new drawing).</summary>
        internal string Filename { get; set; } = "";

        public ObjectId BlockTableId => m_blockTableId;
        public ObjectId LayerTableId => m_layerTableId;
        public ObjectId LinetypeTableId => m_linetypeTableId;
        public ObjectId TextStyleTableId => m_textStyleTableId;
        public ObjectId RegAppTableId => m_regAppTableId;
        public ObjectId NamedObjectsDictionaryId => m_namedObjectsDictionaryId;

        /// <summary>The layouts (dictionary ACAD_LAYOUT of the named objects dictionary).</summary>
        public ObjectId LayoutDictionaryId => GetNamedDictionary("ACAD_LAYOUT");

        /// <summary>The table styles (dictionary ACAD_TABLESTYLE of the named objects dictionary).</summary>
        public ObjectId TableStyleDictionaryId => GetNamedDictionary("ACAD_TABLESTYLE");

        private ObjectId GetNamedDictionary(string name)
        {
            var nod = m_namedObjectsDictionaryId.Target as DBDictionary;
            return nod != null && nod.Contains(name) ? nod.GetAt(name) : ObjectId.Null;
        }

        // ---- objects by handle ----

        internal DBObject GetObjectOfHandle(long handle) =>
            m_objects.TryGetValue(handle, out DBObject obj) ? obj : null;

        /// <summary>The id of a handle of this drawing (ObjectId.Null when no object has it).</summary>
        internal ObjectId GetObjectIdOfHandle(long handle) =>
            handle != 0 && m_objects.ContainsKey(handle) ? new ObjectId(this, handle) : ObjectId.Null;

        /// <summary>All objects of the drawing (erased ones too), by handle.</summary>
        internal IEnumerable<DBObject> AllObjects => m_objects.Values;

        /// <summary>Adds an object to the drawing under a new handle; the top transaction notes it as new.</summary>
        internal ObjectId AddDBObject(DBObject obj, ObjectId ownerId)
        {
            if (obj == null) throw Error(ErrorStatus.NullObjectPointer, "No object to add.");
            if (obj.m_database != null) throw Error(ErrorStatus.AlreadyInDb, "The object is already in a drawing.");
            long handle = m_nextHandle++;
            AddDBObject(obj, ownerId, handle);
            Transaction tr = TransactionManager.TopTransaction;
            if (tr != null) tr.RecordNew(obj);
            m_modified = true;
            return obj.ObjectId;
        }

        /// <summary>True when the drawing changed since it was made, read or saved (DBMOD not 0).</summary>
        internal bool IsModified => m_modified;

        /// <summary>Adds an object under a given handle (reading a file).</summary>
        internal void AddDBObject(DBObject obj, ObjectId ownerId, long handle)
        {
            obj.m_database = this;
            obj.m_handle = handle;
            obj.m_ownerId = ownerId;
            m_objects[handle] = obj;
            if (handle >= m_nextHandle) m_nextHandle = handle + 1;
        }

        /// <summary>Removes every object (before reading a file into the drawing).</summary>
        internal void Clear()
        {
            m_objects.Clear();
            m_nextHandle = 1;
            m_blockTableId = m_layerTableId = m_linetypeTableId = m_textStyleTableId = m_regAppTableId = ObjectId.Null;
            m_namedObjectsDictionaryId = ObjectId.Null;
            m_currentLayoutId = ObjectId.Null;
            m_header.Clear();
        }

        /// <summary>The exception the CAD throws.</summary>
        internal static Runtime.Exception Error(ErrorStatus status, string message) => new Runtime.Exception(status, message);

        // ---- the default drawing ----

        private void BuildDefaultDrawing()
        {
            m_blockTableId = AddDBObject(new BlockTable(), ObjectId.Null);
            m_layerTableId = AddDBObject(new LayerTable(), ObjectId.Null);
            m_textStyleTableId = AddDBObject(new TextStyleTable(), ObjectId.Null);
            m_linetypeTableId = AddDBObject(new LinetypeTable(), ObjectId.Null);
            m_regAppTableId = AddDBObject(new RegAppTable(), ObjectId.Null);
            var nod = new DBDictionary();
            m_namedObjectsDictionaryId = AddDBObject(nod, ObjectId.Null);

            var layers = (LayerTable)m_layerTableId.Target;
            var linetypes = (LinetypeTable)m_linetypeTableId.Target;
            var styles = (TextStyleTable)m_textStyleTableId.Target;
            var apps = (RegAppTable)m_regAppTableId.Target;
            var blocks = (BlockTable)m_blockTableId.Target;

            linetypes.Add(new LinetypeTableRecord { Name = "ByBlock" });
            linetypes.Add(new LinetypeTableRecord { Name = "ByLayer" });
            ObjectId continuous = linetypes.Add(new LinetypeTableRecord { Name = "Continuous", AsciiDescription = "Solid line" });
            ObjectId layer0 = layers.Add(new LayerTableRecord { Name = "0", LinetypeObjectId = continuous });
            ObjectId standard = styles.Add(new TextStyleTableRecord { Name = "Standard", FileName = "arial.ttf" });
            apps.Add(new RegAppTableRecord { Name = "ACAD" });

            nod.SetAt("ACAD_GROUP", new DBDictionary());
            var layouts = new DBDictionary();
            nod.SetAt("ACAD_LAYOUT", layouts);
            var mlineStyles = new DBDictionary();
            nod.SetAt("ACAD_MLINESTYLE", mlineStyles);
            var tableStyles = new DBDictionary();
            nod.SetAt("ACAD_TABLESTYLE", tableStyles);
            mlineStyles.SetAt("Standard", MlineStyle.CreateStandard());
            tableStyles.SetAt("Standard", new TableStyle { Name = "Standard" });

            var modelSpace = new BlockTableRecord { Name = BlockTableRecord.ModelSpace };
            blocks.Add(modelSpace);
            var paperSpace = new BlockTableRecord { Name = BlockTableRecord.PaperSpace };
            blocks.Add(paperSpace);
            var model = new Layout { LayoutName = "Model", TabOrder = 0 };
            layouts.SetAt("Model", model);
            model.AttachTo(modelSpace);
            var layout1 = new Layout { LayoutName = "Layout1", TabOrder = 1 };
            layouts.SetAt("Layout1", layout1);
            layout1.AttachTo(paperSpace);

            m_currentLayoutId = model.ObjectId;
            Clayer = layer0;
            Textstyle = standard;
            Celtype = linetypes["ByLayer"];
            CmlstyleID = mlineStyles.GetAt("Standard");
            foreach (DBObject obj in m_objects.Values) obj.m_writeEnabled = false;
            m_modified = false;
        }

        public void Dispose() { }
    }
}
