// Stand-in for the CAD system's .NET API: symbol tables (blocks, layers, linetypes, text styles, applications).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A table of named records; enumerates the ids of its records (erased ones left out).</summary>
    public abstract partial class SymbolTable : DBObject, IEnumerable<ObjectId>
    {
        internal List<ObjectId> m_records = new List<ObjectId>();

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetIds("record", m_records.Where(id => !id.IsErased));
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_records = fields.GetIds("record").Where(id => !id.IsNull).ToList();
        }

        protected internal override IEnumerable<ObjectId> OwnedIds() => base.OwnedIds().Concat(m_records);

        /// <summary>The record class of the table.</summary>
        internal abstract Type RecordType { get; }

        /// <summary>The live record of a name (case-insensitive), or null.</summary>
        internal SymbolTableRecord Find(string name)
        {
            if (name == null) return null;
            foreach (ObjectId id in m_records)
            {
                var rec = id.Target as SymbolTableRecord;
                if (rec != null && !rec.IsErased && string.Equals(rec.Name, name, StringComparison.OrdinalIgnoreCase)) return rec;
            }
            return null;
        }

        /// <summary>True when a record of this name (case-insensitive) is in the table.</summary>
        public bool Has(string key) => Find(key) != null;

        /// <summary>The record of a name; throws KeyNotFound when there is none.</summary>
        public ObjectId this[string key]
        {
            get
            {
                SymbolTableRecord rec = Find(key);
                if (rec == null) throw Database.Error(ErrorStatus.KeyNotFound, "No record named \"" + key + "\".");
                return rec.ObjectId;
            }
        }

        /// <summary>Adds a new record to the table and to the drawing.</summary>
        public ObjectId Add(SymbolTableRecord value)
        {
            if (value == null) throw Database.Error(ErrorStatus.NullObjectPointer, "No record.");
            if (Database == null) throw Database.Error(ErrorStatus.NotInDatabase, "The table is not in a drawing.");
            if (!RecordType.IsInstanceOfType(value)) throw Database.Error(ErrorStatus.WrongObjectType, value.GetType().Name + " does not belong in " + GetType().Name + ".");
            if (string.IsNullOrEmpty(value.Name)) throw Database.Error(ErrorStatus.InvalidSymbolTableName, "The record has no name.");
            if (Has(value.Name)) throw Database.Error(ErrorStatus.DuplicateRecordName, "\"" + value.Name + "\" is already in the table.");
            NoteModified();
            ObjectId id = Database.AddDBObject(value, ObjectId);
            m_records.Add(id);
            return id;
        }

        public IEnumerator<ObjectId> GetEnumerator() => m_records.Where(id => !id.IsErased).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A named record of a symbol table.</summary>
    public abstract partial class SymbolTableRecord : DBObject
    {
        private string m_name = "";

        public string Name
        {
            get => m_name;
            set
            {
                NoteModified();
                m_name = value ?? "";
            }
        }

        /// <summary>Sets the name (copying objects).</summary>
        internal void SetNameOnly(string name)
        {
            NoteModified();
            m_name = name ?? "";
        }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetString("name", m_name);
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_name = fields.GetString("name", "");
        }
    }

    public partial class BlockTable : SymbolTable
    {
        public BlockTable() { }

        internal override Type RecordType => typeof(BlockTableRecord);
    }

    public partial class LayerTable : SymbolTable
    {
        public LayerTable() { }

        internal override Type RecordType => typeof(LayerTableRecord);
    }

    public partial class LinetypeTable : SymbolTable
    {
        public LinetypeTable() { }

        internal override Type RecordType => typeof(LinetypeTableRecord);
    }

    public partial class TextStyleTable : SymbolTable
    {
        public TextStyleTable() { }

        internal override Type RecordType => typeof(TextStyleTableRecord);
    }

    public partial class RegAppTable : SymbolTable
    {
        public RegAppTable() { }

        internal override Type RecordType => typeof(RegAppTableRecord);
    }

    /// <summary>A registered application name (for XData).</summary>
    public partial class RegAppTableRecord : SymbolTableRecord
    {
        public RegAppTableRecord() { }
    }
}
