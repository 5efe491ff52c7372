// Stand-in for the CAD system's .NET API: dictionaries (named objects, extension dictionaries) and xrecords.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>One entry of a dictionary: its name and the id of its object.</summary>
    public partial struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }

        public ObjectId Value { get; }

        /// <summary>The entry's name (as Key).</summary>
        public string m_key => Key;
    }

    /// <summary>Objects by name (case-insensitive), in the order they were set; the dictionary owns them.</summary>
    public partial class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>
    {
        internal List<KeyValuePair<string, ObjectId>> m_entries = new List<KeyValuePair<string, ObjectId>>();

        public DBDictionary() { }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            var live = LiveEntries.ToList();
            fields.SetStrings("key", live.Select(e => e.Key));
            fields.SetIds("value", live.Select(e => e.Value));
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            List<string> keys = fields.GetStrings("key");
            List<ObjectId> values = fields.GetIds("value");
            m_entries = new List<KeyValuePair<string, ObjectId>>();
            for (int i = 0; i < keys.Count && i < values.Count; i++)
            {
                if (!values[i].IsNull) m_entries.Add(new KeyValuePair<string, ObjectId>(keys[i], values[i]));
            }
        }

        protected internal override IEnumerable<ObjectId> OwnedIds() => base.OwnedIds().Concat(m_entries.Select(e => e.Value));

        private IEnumerable<KeyValuePair<string, ObjectId>> LiveEntries => m_entries.Where(e => !e.Value.IsErased && e.Value.IsValid);

        private int IndexOf(string key) =>
            m_entries.FindIndex(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase) && !e.Value.IsErased && e.Value.IsValid);

        public bool Contains(string searchKey) => searchKey != null && IndexOf(searchKey) >= 0;

        public bool Contains(ObjectId id) => LiveEntries.Any(e => e.Value == id);

        /// <summary>The object of a name; throws KeyNotFound when there is none.</summary>
        public ObjectId GetAt(string entryName)
        {
            int i = entryName == null ? -1 : IndexOf(entryName);
            if (i < 0) throw Database.Error(ErrorStatus.KeyNotFound, "No entry \"" + entryName + "\".");
            return m_entries[i].Value;
        }

        /// <summary>The name of an entry's object; throws KeyNotFound when it is not in the dictionary.</summary>
        internal string NameAt(ObjectId id)
        {
            foreach (var e in LiveEntries)
            {
                if (e.Value == id) return e.Key;
            }
            throw Database.Error(ErrorStatus.KeyNotFound, "The object is not in the dictionary.");
        }

        /// <summary>
        /// Sets the object of a name (adding a new object to the drawing, owned by the dictionary). An
        /// object already under that name is erased.
        /// </summary>
        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            if (string.IsNullOrEmpty(searchKey)) throw Database.Error(ErrorStatus.InvalidKey, "The entry needs a name.");
            if (newValue == null) throw Database.Error(ErrorStatus.NullObjectPointer, "No object.");
            if (Database == null) throw Database.Error(ErrorStatus.NotInDatabase, "The dictionary is not in a drawing.");
            NoteModified();
            ObjectId id;
            if (newValue.Database == null)
            {
                id = Database.AddDBObject(newValue, ObjectId);
            }
            else
            {
                if (newValue.Database != Database) throw Database.Error(ErrorStatus.WrongDatabase, "The object is in another drawing.");
                id = newValue.ObjectId;
                newValue.NoteModified();
                newValue.m_ownerId = ObjectId;
            }
            int i = IndexOf(searchKey);
            if (i >= 0)
            {
                ObjectId old = m_entries[i].Value;
                m_entries[i] = new KeyValuePair<string, ObjectId>(searchKey, id);
                DBObject oldObject = old.Target;
                if (old != id && oldObject != null && !oldObject.IsErased) oldObject.Erase();
            }
            else
            {
                m_entries.RemoveAll(e => string.Equals(e.Key, searchKey, StringComparison.OrdinalIgnoreCase));
                m_entries.Add(new KeyValuePair<string, ObjectId>(searchKey, id));
            }
            return id;
        }

        /// <summary>Takes an entry out of the dictionary (the object itself stays) and returns its id.</summary>
        public ObjectId Remove(string key)
        {
            int i = key == null ? -1 : IndexOf(key);
            if (i < 0) throw Database.Error(ErrorStatus.KeyNotFound, "No entry \"" + key + "\".");
            NoteModified();
            ObjectId id = m_entries[i].Value;
            m_entries.RemoveAt(i);
            return id;
        }

        public IEnumerator<DBDictionaryEntry> GetEnumerator() =>
            LiveEntries.Select(e => new DBDictionaryEntry(e.Key, e.Value)).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A record of typed values, kept in a dictionary.</summary>
    public partial class Xrecord : DBObject
    {
        private List<TypedValue> m_data = new List<TypedValue>();

        public Xrecord() { }

        /// <summary>The values (a copy; null when there are none). Setting it replaces them all.</summary>
        public ResultBuffer Data
        {
            get => m_data.Count == 0 ? null : new ResultBuffer(m_data.ToArray());
            set
            {
                NoteModified();
                m_data = value == null ? new List<TypedValue>() : value.AsArray().ToList();
            }
        }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            ResultBuffer.SaveValues(fields, "data", m_data);
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_data = ResultBuffer.LoadValues(fields, "data");
        }
    }
}
