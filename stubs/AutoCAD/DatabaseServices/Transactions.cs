// Stand-in for the CAD system's .NET API: transactions (open objects, then commit, or abort to undo).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Starts the transactions of a drawing; they nest (the last started is the top one).</summary>
    public partial class TransactionManager
    {
        private readonly Database m_database;
        private readonly List<Transaction> m_transactions = new List<Transaction>();

        internal TransactionManager(Database database) { m_database = database; }

        internal Database Database => m_database;

        public Transaction StartTransaction()
        {
            var tr = new Transaction(this, TopTransaction);
            m_transactions.Add(tr);
            return tr;
        }

        /// <summary>The innermost active transaction, or null.</summary>
        public Transaction TopTransaction => m_transactions.Count == 0 ? null : m_transactions[m_transactions.Count - 1];

        internal int NumberOfActiveTransactions => m_transactions.Count;

        internal void Remove(Transaction tr) { m_transactions.Remove(tr); }

        /// <summary>True when an active transaction other than the given one first changed or created the object.</summary>
        internal bool IsOpenForWriteElsewhere(DBObject obj, Transaction except) =>
            m_transactions.Any(t => t != except && t.Touches(obj));
    }

    /// <summary>
    /// A transaction. GetObject opens objects; Commit keeps the changes; Abort (also Dispose without
    /// Commit) puts every object the transaction opened for write back as it was, and erases the objects it
    /// created. A nested transaction hands its changes to the enclosing one on Commit.
    /// </summary>
    public partial class Transaction : IDisposable
    {
        private readonly TransactionManager m_manager;
        private readonly Transaction m_parent;
        // Objects opened for write: their values when first opened (to restore on abort).
        private readonly Dictionary<DBObject, Snapshot> m_snapshots = new Dictionary<DBObject, Snapshot>();
        // Objects created (added to the drawing) in this transaction.
        private readonly List<DBObject> m_created = new List<DBObject>();
        private readonly HashSet<DBObject> m_createdSet = new HashSet<DBObject>();
        private bool m_ended;
        private readonly bool m_modifiedBefore;

        private sealed class Snapshot
        {
            public DrawingFields Fields;
            public ObjectId OwnerId;
            public bool Erased;
        }

        internal Transaction(TransactionManager manager, Transaction parent)
        {
            m_manager = manager;
            m_parent = parent;
            m_modifiedBefore = manager.Database.m_modified;
        }

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false, false);

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => GetObject(id, mode, openErased, false);

        /// <summary>Opens an object of the drawing; ForWrite records it so that Abort can restore it.</summary>
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            CheckActive();
            if (id.IsNull) throw Database.Error(ErrorStatus.NullObjectId, "GetObject of ObjectId.Null.");
            DBObject obj = id.Target;
            if (obj == null) throw Database.Error(ErrorStatus.UnknownHandle, "No object has handle " + id.Handle + ".");
            if (obj.IsErased && !openErased) throw Database.Error(ErrorStatus.WasErased, "The object was erased.");
            if (mode == OpenMode.ForWrite)
            {
                RecordWrite(obj);
                obj.m_writeEnabled = true;
            }
            else if (!Touches(obj) && !obj.Database.TransactionManager.IsOpenForWriteElsewhere(obj, this))
            {
                obj.m_writeEnabled = false;
            }
            return obj;
        }

        /// <summary>Notes an object the code created and added to the drawing (add = true).</summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            CheckActive();
            if (obj == null) throw Database.Error(ErrorStatus.NullObjectPointer, "No object.");
            if (obj.Database == null) throw Database.Error(ErrorStatus.NotInDatabase, "Add the object to the drawing first (AppendEntity, Add, SetAt).");
            if (add && !obj.Database.TransactionManager.IsOpenForWriteElsewhere(obj, this)) RecordNew(obj);
        }

        public void Commit()
        {
            CheckActive();
            CheckTop();
            if (m_parent != null)
            {
                // The enclosing transaction takes over: it can still undo all of it.
                foreach (var pair in m_snapshots)
                {
                    if (!m_parent.m_snapshots.ContainsKey(pair.Key) && !m_parent.m_createdSet.Contains(pair.Key))
                        m_parent.m_snapshots.Add(pair.Key, pair.Value);
                }
                foreach (DBObject obj in m_created) m_parent.RecordNew(obj);
            }
            else
            {
                CloseAll();
            }
            End();
        }

        /// <summary>Puts the drawing back as it was when the transaction started.</summary>
        public void Abort()
        {
            if (m_ended) return;
            // Inner transactions still open go first.
            Transaction top;
            while ((top = m_manager.TopTransaction) != null && top != this) top.Abort();

            foreach (var pair in m_snapshots)
            {
                DBObject obj = pair.Key;
                Snapshot snap = pair.Value;
                obj.m_ownerId = snap.OwnerId;
                obj.m_erased = snap.Erased;
                obj.LoadFields(snap.Fields);
            }
            foreach (DBObject obj in m_created)
            {
                obj.m_erased = true;
            }
            m_manager.Database.m_modified = m_modifiedBefore;
            if (m_parent == null) CloseAll();
            End();
        }

        /// <summary>Aborts unless committed.</summary>
        public void Dispose()
        {
            if (!m_ended) Abort();
        }

        // ---- bookkeeping ----

        internal bool Touches(DBObject obj) => m_snapshots.ContainsKey(obj) || m_createdSet.Contains(obj);

        /// <summary>Keeps the object's present values, once, unless the object is new in this transaction.</summary>
        internal void RecordWrite(DBObject obj)
        {
            if (m_ended || obj.Database == null || Touches(obj)) return;
            var fields = new DrawingFields(obj.Database);
            obj.SaveFields(fields);
            m_snapshots.Add(obj, new Snapshot { Fields = fields, OwnerId = obj.m_ownerId, Erased = obj.m_erased });
            obj.Database.m_modified = true;
        }

        internal void RecordNew(DBObject obj)
        {
            if (m_ended || m_createdSet.Contains(obj) || m_snapshots.ContainsKey(obj)) return;
            m_created.Add(obj);
            m_createdSet.Add(obj);
        }

        private void CloseAll()
        {
            foreach (DBObject obj in m_snapshots.Keys) obj.m_writeEnabled = false;
            foreach (DBObject obj in m_created) obj.m_writeEnabled = false;
        }

        private void End()
        {
            m_ended = true;
            m_snapshots.Clear();
            m_created.Clear();
            m_createdSet.Clear();
            m_manager.Remove(this);
        }

        private void CheckActive()
        {
            if (m_ended) throw Database.Error(ErrorStatus.NoActiveTransactions, "The transaction has ended.");
        }

        private void CheckTop()
        {
            if (m_manager.TopTransaction != this) throw Database.Error(ErrorStatus.NotTopTransaction, "Commit the inner transactions first.");
        }
    }
}
