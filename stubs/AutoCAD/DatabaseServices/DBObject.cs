// Stand-in for the CAD system's .NET API: the base of every object in a drawing.
// The drawing file of the stand-in (Database.ReadDwgFile / SaveAs) is written through SaveFields and read
// back through LoadFields: each class saves and loads its own values there and calls the base first.
// An aborted transaction also uses them: it rebuilds each object it changed from what SaveFields wrote
// when the object was first opened for write (a new instance of the class, then LoadFields).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class DBObject : IDisposable
    {
        // Set when the object is added to a drawing.
        internal Database m_database;
        internal long m_handle;
        internal ObjectId m_ownerId;
        internal bool m_erased;
        internal bool m_writeEnabled = true;   // a new object is open for write until added and closed
        internal ObjectId m_extensionDictionary;

        // XData: per application name, the values after the application name.
        internal List<KeyValuePair<string, List<TypedValue>>> m_xdata = new List<KeyValuePair<string, List<TypedValue>>>();

        /// <summary>Writes this object's own values to the drawing file (call base first).</summary>
        protected internal virtual void SaveFields(DrawingFields fields)
        {
            if (!m_extensionDictionary.IsNull) fields.SetId("extensionDictionary", m_extensionDictionary);
            var xdata = XDataValues();
            if (xdata.Count > 0) ResultBuffer.SaveValues(fields, "xdata", xdata);
        }

        /// <summary>Reads back what SaveFields wrote (call base first).</summary>
        protected internal virtual void LoadFields(DrawingFields fields)
        {
            m_extensionDictionary = fields.GetId("extensionDictionary");
            SetXDataValues(ResultBuffer.LoadValues(fields, "xdata"), true);
        }

        public ObjectId ObjectId => m_database == null ? ObjectId.Null : new ObjectId(m_database, m_handle);

        public Handle Handle => new Handle(m_handle);

        public ObjectId OwnerId => m_ownerId;

        public Database Database => m_database;

        public bool IsErased => m_erased;

        public bool IsWriteEnabled => m_writeEnabled;

        /// <summary>True while the object is open for read only (UpgradeOpen makes it write enabled instead).</summary>
        public bool IsReadEnabled => !m_writeEnabled;

        /// <summary>Erases the object (it stays in the drawing, flagged erased, until the drawing is saved).</summary>
        public void Erase() { Erase(true); }

        /// <summary>Erases (true) or un-erases (false) the object.</summary>
        public void Erase(bool erasing)
        {
            if (m_erased == erasing) return;
            NoteModified();
            m_erased = erasing;
            if (erasing)
            {
                // What the object owns goes with it (a block's entities, a dictionary's entries ...).
                foreach (ObjectId id in OwnedIds().ToList())
                {
                    DBObject owned = id.Target;
                    if (owned != null && !owned.m_erased && owned.OwnerId == ObjectId) owned.Erase(true);
                }
            }
        }

        public void UpgradeOpen()
        {
            NoteModified();
            m_writeEnabled = true;
        }

        public void DowngradeOpen() { m_writeEnabled = false; }

        /// <summary>
        /// Records the object's present values in the drawing's top transaction (once per transaction),
        /// so that aborting the transaction restores them. Call before changing an object.
        /// </summary>
        protected internal void NoteModified()
        {
            if (m_database == null) return;
            Transaction tr = m_database.TransactionManager.TopTransaction;
            if (tr != null) tr.RecordWrite(this);
        }

        // ---- XData ----

        /// <summary>
        /// All XData of the object (each application's name, 1001, followed by its values), or null.
        /// Setting it replaces the data of each application named in the buffer; a buffer holding only an
        /// application's name removes that application's data.
        /// </summary>
        public ResultBuffer XData
        {
            get
            {
                var values = XDataValues();
                return values.Count == 0 ? null : new ResultBuffer(values.ToArray());
            }
            set
            {
                NoteModified();
                if (value != null) SetXDataValues(value.AsArray(), false);
            }
        }

        /// <summary>The XData of one application (its name first), or null when it has none.</summary>
        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            foreach (var app in m_xdata)
            {
                if (string.Equals(app.Key, applicationName, StringComparison.OrdinalIgnoreCase))
                {
                    var values = new List<TypedValue> { new TypedValue((int)DxfCode.ExtendedDataRegAppName, app.Key) };
                    values.AddRange(app.Value);
                    return new ResultBuffer(values.ToArray());
                }
            }
            return null;
        }

        private List<TypedValue> XDataValues()
        {
            var values = new List<TypedValue>();
            foreach (var app in m_xdata)
            {
                values.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, app.Key));
                values.AddRange(app.Value);
            }
            return values;
        }

        private void SetXDataValues(IEnumerable<TypedValue> values, bool replaceAll)
        {
            if (replaceAll) m_xdata.Clear();
            string app = null;
            List<TypedValue> appValues = null;
            foreach (TypedValue tv in values)
            {
                if (tv.TypeCode == (short)DxfCode.ExtendedDataRegAppName)
                {
                    if (app != null) SetXDataOfApplication(app, appValues);
                    app = Convert.ToString(tv.Value);
                    appValues = new List<TypedValue>();
                }
                else if (app == null)
                {
                    throw Database.Error(ErrorStatus.BadDxfSequence, "XData must start with an application name (1001).");
                }
                else
                {
                    appValues.Add(tv);
                }
            }
            if (app != null) SetXDataOfApplication(app, appValues);
        }

        private void SetXDataOfApplication(string app, List<TypedValue> values)
        {
            int index = m_xdata.FindIndex(a => string.Equals(a.Key, app, StringComparison.OrdinalIgnoreCase));
            if (values.Count == 0)
            {
                if (index >= 0) m_xdata.RemoveAt(index);
            }
            else if (index >= 0)
            {
                m_xdata[index] = new KeyValuePair<string, List<TypedValue>>(m_xdata[index].Key, values);
            }
            else
            {
                m_xdata.Add(new KeyValuePair<string, List<TypedValue>>(app, values));
            }
        }

        // ---- extension dictionary ----

        /// <summary>The object's own dictionary, or ObjectId.Null when it has none.</summary>
        public ObjectId ExtensionDictionary => m_extensionDictionary;

        /// <summary>Gives the object its own dictionary (nothing happens when it already has one).</summary>
        public void CreateExtensionDictionary()
        {
            if (!m_extensionDictionary.IsNull && !m_extensionDictionary.IsErased) return;
            if (m_database == null) throw Database.Error(ErrorStatus.NotInDatabase, "The object is not in a drawing.");
            NoteModified();
            var dict = new DBDictionary();
            m_extensionDictionary = m_database.AddDBObject(dict, ObjectId);
        }

        /// <summary>Nothing to free in the stand-in; the transaction closes the object when it ends.</summary>
        public void Dispose() { }

        /// <summary>
        /// The ids this object owns (a table's records, a block's entities, a dictionary's entries, the
        /// extension dictionary); erasing the object erases them too. Override for sub-objects (call base).
        /// </summary>
        protected internal virtual IEnumerable<ObjectId> OwnedIds()
        {
            if (!m_extensionDictionary.IsNull) yield return m_extensionDictionary;
        }
    }
}
