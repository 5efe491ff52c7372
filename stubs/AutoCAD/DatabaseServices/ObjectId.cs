// Stand-in for the CAD system's .NET API: object ids, handles, id collections and runtime classes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>The number that names an object within its drawing (shown in hex).</summary>
    public partial struct Handle : IEquatable<Handle>
    {
        private readonly long m_value;

        internal Handle(long value) { m_value = value; }

        public long Value => m_value;

        public bool Equals(Handle other) => m_value == other.m_value;
        public override bool Equals(object obj) => obj is Handle h && Equals(h);
        public override int GetHashCode() => m_value.GetHashCode();
        public override string ToString() => m_value.ToString("X", CultureInfo.InvariantCulture);
    }

    /// <summary>Names an object of a drawing: the drawing plus the object's handle.</summary>
    public partial struct ObjectId : IEquatable<ObjectId>
    {
        private readonly Database m_database;
        private readonly long m_handle;

        internal ObjectId(Database database, long handle)
        {
            m_database = database;
            m_handle = handle;
        }

        public static ObjectId Null => default(ObjectId);

        public bool IsNull => m_database == null || m_handle == 0;

        public Database Database => m_database;

        public Handle Handle => new Handle(m_handle);

        internal long HandleValue => m_handle;

        /// <summary>The object, or null when the id names nothing (any more).</summary>
        internal DBObject Target => IsNull ? null : m_database.GetObjectOfHandle(m_handle);

        /// <summary>True when the id names an object of its drawing (erased or not).</summary>
        public bool IsValid => Target != null;

        public bool IsErased
        {
            get
            {
                DBObject obj = Target;
                return obj != null && obj.IsErased;
            }
        }

        /// <summary>The runtime class of the object (its name and DXF name).</summary>
        public RXClass ObjectClass
        {
            get
            {
                DBObject obj = Target;
                return obj == null ? null : RXClass.GetClass(obj.GetType());
            }
        }

        /// <summary>Opens the object in its drawing's top transaction.</summary>
        public DBObject GetObject(OpenMode mode)
        {
            if (IsNull) throw Database.Error(ErrorStatus.NullObjectId, "GetObject of ObjectId.Null.");
            Transaction tr = m_database.TransactionManager.TopTransaction;
            if (tr == null) throw Database.Error(ErrorStatus.NoActiveTransactions, "Start a transaction first.");
            return tr.GetObject(this, mode);
        }

        public bool Equals(ObjectId other) =>
            (IsNull && other.IsNull) || (ReferenceEquals(m_database, other.m_database) && m_handle == other.m_handle);

        public override bool Equals(object obj) => obj is ObjectId id && Equals(id);

        public override int GetHashCode() => IsNull ? 0 : m_handle.GetHashCode() ^ m_database.GetHashCode();

        public override string ToString() => "(" + (IsNull ? "0" : m_handle.ToString(CultureInfo.InvariantCulture)) + ")";

        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);
        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);
    }

    /// <summary>A list of ObjectIds.</summary>
    public partial class ObjectIdCollection : IEnumerable<ObjectId>, IDisposable
    {
        private readonly List<ObjectId> m_ids = new List<ObjectId>();

        public ObjectIdCollection() { }

        internal ObjectIdCollection(IEnumerable<ObjectId> ids) { m_ids.AddRange(ids); }

        public int Count => m_ids.Count;

        public ObjectId this[int index]
        {
            get => m_ids[index];
            set => m_ids[index] = value;
        }

        public int Add(ObjectId id)
        {
            m_ids.Add(id);
            return m_ids.Count - 1;
        }

        public bool Contains(ObjectId id) => m_ids.Contains(id);

        internal void RemoveAt(int index) { m_ids.RemoveAt(index); }

        public IEnumerator<ObjectId> GetEnumerator() => m_ids.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => m_ids.GetEnumerator();

        public void Dispose() { }
    }
}
