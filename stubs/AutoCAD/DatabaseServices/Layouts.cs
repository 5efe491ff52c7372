// Stand-in for the CAD system's .NET API: layouts (model and paper space tabs) and the layout manager.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A layout tab: its name, tab order and its block (model space or a paper space).</summary>
    public partial class Layout : DBObject
    {
        private string m_layoutName = "";
        private int m_tabOrder;
        private ObjectId m_blockTableRecordId;

        public Layout() { }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetString("layoutName", m_layoutName);
            fields.SetInt("tabOrder", m_tabOrder);
            fields.SetId("block", m_blockTableRecordId);
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_layoutName = fields.GetString("layoutName", "");
            m_tabOrder = fields.GetInt("tabOrder");
            m_blockTableRecordId = fields.GetId("block");
        }

        public string LayoutName
        {
            get => m_layoutName;
            set
            {
                NoteModified();
                string old = m_layoutName;
                m_layoutName = value ?? "";
                RenameEntry(old, m_layoutName);
            }
        }

        /// <summary>Sets the name without touching the layout dictionary (copying layouts).</summary>
        internal void SetNameOnly(string name)
        {
            NoteModified();
            m_layoutName = name ?? "";
        }

        internal int TabOrder
        {
            get => m_tabOrder;
            set { NoteModified(); m_tabOrder = value; }
        }

        /// <summary>The block of the layout.</summary>
        public ObjectId BlockTableRecordId => m_blockTableRecordId;

        /// <summary>True for the model layout.</summary>
        internal bool ModelType
        {
            get
            {
                var btr = m_blockTableRecordId.Target as BlockTableRecord;
                return btr != null && string.Equals(btr.Name, BlockTableRecord.ModelSpace, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>The first viewport of a paper space layout (the sheet itself), or ObjectId.Null.</summary>
        internal ObjectId OverallViewportId
        {
            get
            {
                var btr = m_blockTableRecordId.Target as BlockTableRecord;
                if (btr == null) return ObjectId.Null;
                foreach (ObjectId id in btr.EntityIds)
                {
                    if (id.ObjectClass.DxfName == "VIEWPORT") return id;
                }
                return ObjectId.Null;
            }
        }

        /// <summary>Links the layout and its block both ways.</summary>
        internal void AttachTo(BlockTableRecord btr)
        {
            NoteModified();
            btr.LayoutId = ObjectId;
            m_blockTableRecordId = btr.ObjectId;
        }

        // The layout dictionary's entry follows the layout's name.
        private void RenameEntry(string oldName, string newName)
        {
            var dict = OwnerId.Target as DBDictionary;
            if (dict == null || oldName == newName || !dict.Contains(oldName) || dict.GetAt(oldName) != ObjectId) return;
            if (dict.Contains(newName) && dict.GetAt(newName) != ObjectId)
                throw Database.Error(ErrorStatus.DuplicateKey, "A layout named \"" + newName + "\" exists.");
            dict.Remove(oldName);
            dict.SetAt(newName, this);
        }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// The layouts of the working drawing (HostApplicationServices.WorkingDatabase): the current layout
    /// by name, layout ids by name, copies of layouts.
    /// </summary>
    public partial class LayoutManager
    {
        private static readonly LayoutManager s_current = new LayoutManager();

        private LayoutManager() { }

        /// <summary>The layout manager (of the working drawing).</summary>
        public static LayoutManager Current => s_current;

        private static Database WorkingDatabase =>
            HostApplicationServices.WorkingDatabase ?? throw Database.Error(ErrorStatus.NoDocument, "No working drawing.");

        private static DBDictionary Layouts(Database db) =>
            db.LayoutDictionaryId.Target as DBDictionary ?? throw Database.Error(ErrorStatus.NullObjectId, "The drawing has no layout dictionary.");

        /// <summary>The layout of a name (case-insensitive), or ObjectId.Null.</summary>
        public ObjectId GetLayoutId(string name)
        {
            DBDictionary layouts = Layouts(WorkingDatabase);
            foreach (DBDictionaryEntry entry in layouts)
            {
                var layout = entry.Value.Target as Layout;
                if (layout != null && string.Equals(layout.LayoutName, name, StringComparison.OrdinalIgnoreCase)) return entry.Value;
            }
            return layouts.Contains(name) ? layouts.GetAt(name) : ObjectId.Null;
        }

        /// <summary>The name of the current layout; setting it makes another layout current (Model: model space).</summary>
        public string CurrentLayout
        {
            get
            {
                var layout = WorkingDatabase.m_currentLayoutId.Target as Layout;
                return layout?.LayoutName ?? "Model";
            }
            set
            {
                Database db = WorkingDatabase;
                ObjectId id = GetLayoutId(value);
                if (id.IsNull) throw Database.Error(ErrorStatus.KeyNotFound, "No layout named \"" + value + "\".");
                db.m_currentLayoutId = id;
            }
        }

        /// <summary>Copies a layout (with its paper space entities) under a new name.</summary>
        public void CopyLayout(string copyname, string newname)
        {
            Database db = WorkingDatabase;
            ObjectId sourceId = GetLayoutId(copyname);
            if (sourceId.IsNull) throw Database.Error(ErrorStatus.KeyNotFound, "No layout named \"" + copyname + "\".");
            if (string.IsNullOrEmpty(newname)) throw Database.Error(ErrorStatus.InvalidInput, "The new layout needs a name.");
            if (!GetLayoutId(newname).IsNull) throw Database.Error(ErrorStatus.DuplicateRecordName, "A layout named \"" + newname + "\" exists.");
            var source = (Layout)sourceId.Target;
            if (source.ModelType) throw Database.Error(ErrorStatus.InvalidInput, "The model layout cannot be copied.");
            new CloneContext(db, db, new IdMapping()).CloneLayout(source, Layouts(db), newname, true);
        }
    }
}
