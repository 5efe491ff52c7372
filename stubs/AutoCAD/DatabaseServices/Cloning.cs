// Stand-in for the CAD system's .NET API: copying objects within a drawing or into another (WblockCloneObjects).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>What to do when a copied record or dictionary entry has a name the target already has.</summary>
    public enum DuplicateRecordCloning
    {
        Ignore = 1,
        Replace = 2,
    }

    /// <summary>An original object's id and the id of its copy.</summary>
    public partial struct IdPair
    {
        public IdPair(ObjectId key, ObjectId value, bool isCloned, bool isPrimary, bool isOwnerXlated)
        {
            Key = key;
            Value = value;
            IsCloned = isCloned;
            IsPrimary = isPrimary;
            IsOwnerXlated = isOwnerXlated;
        }

        internal ObjectId Key { get; }
        public ObjectId Value { get; }

        /// <summary>False when the target already had the object and it was kept (Ignore).</summary>
        internal bool IsCloned { get; }

        /// <summary>True for the objects named in the call (not their contents or references).</summary>
        internal bool IsPrimary { get; }

        internal bool IsOwnerXlated { get; }
    }

    /// <summary>The originals and their copies of one copy operation.</summary>
    public partial class IdMapping : IEnumerable<IdPair>, IDisposable
    {
        private readonly Dictionary<ObjectId, IdPair> m_pairs = new Dictionary<ObjectId, IdPair>();

        public IdMapping() { }

        /// <summary>The pair of an original id; throws KeyNotFound when it was not copied.</summary>
        public IdPair this[ObjectId key]
        {
            get
            {
                if (!m_pairs.TryGetValue(key, out IdPair pair)) throw Database.Error(ErrorStatus.KeyNotFound, "The object was not copied.");
                return pair;
            }
        }

        internal bool TryGet(ObjectId key, out IdPair pair) => m_pairs.TryGetValue(key, out pair);

        internal void Set(IdPair pair) { m_pairs[pair.Key] = pair; }

        public IEnumerator<IdPair> GetEnumerator() => m_pairs.Values.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose() { }
    }

    public partial class Database
    {
        /// <summary>
        /// Copies objects of this drawing into the container ownerId (a symbol table, a dictionary or a
        /// block) of another drawing (or this one), with everything they own (a block's entities, a
        /// layout's paper space block) and the records they refer to that the target lacks (layers,
        /// linetypes, text styles, blocks, styles). A record or dictionary entry whose name the target
        /// already has is kept (Ignore) or overwritten in place, keeping its id (Replace).
        /// </summary>
        public void WblockCloneObjects(ObjectIdCollection identifiers, ObjectId id, IdMapping mapping, DuplicateRecordCloning cloning, bool deferTranslation)
        {
            if (identifiers == null || mapping == null) throw Error(ErrorStatus.NullObjectPointer, "No ids or no mapping.");
            DBObject container = id.Target;
            if (container == null) throw Error(ErrorStatus.NullObjectId, "No target container.");
            var context = new CloneContext(this, id.Database, mapping);
            foreach (ObjectId sourceId in identifiers)
            {
                if (sourceId.Database != this) throw Error(ErrorStatus.WrongDatabase, "The ids must be of the source drawing.");
                DBObject source = sourceId.Target;
                if (source == null || source.IsErased) continue;
                context.ClonePrimary(source, container, cloning);
            }
        }

        /// <summary>Registers an application name for XData (nothing happens when it is registered).</summary>
        internal void RegisterApplication(string name)
        {
            var apps = m_regAppTableId.Target as RegAppTable;
            if (apps == null || apps.Has(name)) return;
            apps.Add(new RegAppTableRecord { Name = name });
        }
    }

    /// <summary>One copy operation: originals to copies, resolving the references of the copies.</summary>
    internal sealed class CloneContext
    {
        private readonly Database m_source;
        private readonly Database m_target;
        private readonly IdMapping m_map;
        private Dictionary<ObjectId, List<DBObject>> m_ownedBy;

        public CloneContext(Database source, Database target, IdMapping map)
        {
            m_source = source;
            m_target = target;
            m_map = map;
        }

        private bool SameDrawing => m_source == m_target;

        /// <summary>Copies one object named by the caller into a container of the target drawing.</summary>
        public ObjectId ClonePrimary(DBObject source, DBObject container, DuplicateRecordCloning cloning)
        {
            if (m_map.TryGet(source.ObjectId, out IdPair done)) return done.Value;
            string name = NameInOwner(source);
            DBObject existing = null;
            if (name != null)
            {
                if (container is SymbolTable table) existing = table.Find(name);
                else if (container is DBDictionary dict && dict.Contains(name)) existing = dict.GetAt(name).Target;
            }
            if (existing != null && existing.GetType() == source.GetType() && !(SameDrawing && existing == source))
            {
                if (cloning == DuplicateRecordCloning.Replace)
                {
                    return CloneInto(source, existing, true);
                }
                m_map.Set(new IdPair(source.ObjectId, existing.ObjectId, false, true, true));
                return existing.ObjectId;
            }
            if (source is Layout layout)
            {
                return CloneLayout(layout, container as DBDictionary, name ?? layout.LayoutName, true);
            }
            return CloneNew(source, container, name, true);
        }

        /// <summary>Copies a layout and its paper space block (with its entities) under a name.</summary>
        public ObjectId CloneLayout(Layout source, DBDictionary layouts, string name, bool primary)
        {
            if (layouts == null) throw Database.Error(ErrorStatus.WrongObjectType, "Layouts go into the layout dictionary.");
            var sourceBlock = source.BlockTableRecordId.Target as BlockTableRecord;
            var blocks = m_target.BlockTableId.Target as BlockTable;
            if (sourceBlock != null && blocks != null && !m_map.TryGet(sourceBlock.ObjectId, out _))
            {
                CloneNew(sourceBlock, blocks, UniquePaperSpaceName(blocks), false);
            }
            ObjectId id = CloneNew(source, layouts, name, primary);
            var copy = (Layout)id.Target;
            copy.SetNameOnly(name);
            copy.TabOrder = layouts.Cast<DBDictionaryEntry>().Select(e => (e.Value.Target as Layout)?.TabOrder ?? 0).DefaultIfEmpty(0).Max() + 1;
            return id;
        }

        private static string UniquePaperSpaceName(BlockTable blocks)
        {
            for (int i = 0; ; i++)
            {
                string name = BlockTableRecord.PaperSpace + i;
                if (!blocks.Has(name)) return name;
            }
        }

        // The name of an object in its table or dictionary (null when it has none).
        private static string NameInOwner(DBObject obj)
        {
            if (obj is SymbolTableRecord rec) return rec.Name;
            if (obj.OwnerId.Target is DBDictionary dict && dict.Contains(obj.ObjectId)) return dict.NameAt(obj.ObjectId);
            return null;
        }

        /// <summary>Copies an object as a new object of the target, put into container (table, dictionary, block).</summary>
        private ObjectId CloneNew(DBObject source, DBObject container, string name, bool primary)
        {
            DBObject copy = (DBObject)Activator.CreateInstance(source.GetType(), true);
            ObjectId id = m_target.AddDBObject(copy, container.ObjectId);
            m_map.Set(new IdPair(source.ObjectId, id, true, primary, true));
            container.NoteModified();
            if (container is SymbolTable table) table.m_records.Add(id);
            else if (container is DBDictionary dict) dict.m_entries.Add(new KeyValuePair<string, ObjectId>(name ?? ("*" + id.Handle), id));
            else if (container is BlockTableRecord btr) btr.m_entities.Add(id);
            CopyValues(source, copy);
            if (copy is SymbolTableRecord rec && name != null) rec.SetNameOnly(name);
            return id;
        }

        /// <summary>Overwrites an object of the target with the values of the source (Replace), keeping its id.</summary>
        private ObjectId CloneInto(DBObject source, DBObject target, bool primary)
        {
            m_map.Set(new IdPair(source.ObjectId, target.ObjectId, true, primary, true));
            target.NoteModified();
            // What the target owned (a block's entities, its extension dictionary) goes.
            foreach (DBObject owned in OwnedBy(m_target, target.ObjectId)) owned.Erase();
            string keepName = (target as SymbolTableRecord)?.Name;
            CopyValues(source, target);
            if (keepName != null) ((SymbolTableRecord)target).SetNameOnly(keepName);
            return target.ObjectId;
        }

        // Copies what the source owns first, then gives the copy the source's values with references resolved.
        private void CopyValues(DBObject source, DBObject copy)
        {
            foreach (DBObject owned in OwnedBy(m_source, source.ObjectId))
            {
                if (owned.IsErased || m_map.TryGet(owned.ObjectId, out _)) continue;
                DBObject ownedCopy = (DBObject)Activator.CreateInstance(owned.GetType(), true);
                ObjectId ownedId = m_target.AddDBObject(ownedCopy, copy.ObjectId);
                m_map.Set(new IdPair(owned.ObjectId, ownedId, true, false, true));
                CopyValues(owned, ownedCopy);
            }
            var fields = new DrawingFields(m_source);
            source.SaveFields(fields);
            copy.LoadFields(fields.WithResolver(m_target, Resolve));
            if (!SameDrawing)
            {
                foreach (var app in copy.m_xdata) m_target.RegisterApplication(app.Key);
                CopyNamedReferences(copy);
            }
        }

        // The objects of a drawing owned by an object (built once per drawing).
        private IEnumerable<DBObject> OwnedBy(Database db, ObjectId owner)
        {
            if (db != m_source)
            {
                return db.AllObjects.Where(o => o.OwnerId == owner && !o.IsErased).ToList();
            }
            if (m_ownedBy == null)
            {
                m_ownedBy = new Dictionary<ObjectId, List<DBObject>>();
                foreach (DBObject o in m_source.AllObjects.OrderBy(o => o.m_handle))
                {
                    if (o.OwnerId.IsNull) continue;
                    if (!m_ownedBy.TryGetValue(o.OwnerId, out var list)) m_ownedBy[o.OwnerId] = list = new List<DBObject>();
                    list.Add(o);
                }
            }
            return m_ownedBy.TryGetValue(owner, out var owned) ? owned.ToList() : new List<DBObject>();
        }

        /// <summary>The id in the target of a handle of the source.</summary>
        private ObjectId Resolve(long handle)
        {
            DBObject source = m_source.GetObjectOfHandle(handle);
            if (source == null) return ObjectId.Null;
            if (m_map.TryGet(source.ObjectId, out IdPair pair)) return pair.Value;
            if (SameDrawing) return source.ObjectId;
            if (source.IsErased) return ObjectId.Null;

            // A record: the target's record of the same name, or a copy of it.
            if (source is SymbolTableRecord rec)
            {
                SymbolTable table = TargetTableOf(source.OwnerId.Target as SymbolTable);
                if (table == null) return ObjectId.Null;
                SymbolTableRecord existing = table.Find(rec.Name);
                if (existing != null)
                {
                    m_map.Set(new IdPair(source.ObjectId, existing.ObjectId, false, false, true));
                    return existing.ObjectId;
                }
                return CloneNew(source, table, rec.Name, false);
            }
            // An entry of a dictionary of the named objects dictionary (a style, a group ...).
            var sourceNod = m_source.NamedObjectsDictionaryId.Target as DBDictionary;
            var targetNod = m_target.NamedObjectsDictionaryId.Target as DBDictionary;
            if (sourceNod == null || targetNod == null) return ObjectId.Null;
            if (source.OwnerId == sourceNod.ObjectId)
            {
                string name = sourceNod.NameAt(source.ObjectId);
                return targetNod.Contains(name) ? targetNod.GetAt(name) : ObjectId.Null;
            }
            if (source.OwnerId.Target is DBDictionary dict && dict.OwnerId == sourceNod.ObjectId && sourceNod.Contains(dict.ObjectId))
            {
                string dictName = sourceNod.NameAt(dict.ObjectId);
                string name = dict.NameAt(source.ObjectId);
                if (!targetNod.Contains(dictName)) return ObjectId.Null;
                var targetDict = targetNod.GetAt(dictName).Target as DBDictionary;
                if (targetDict == null) return ObjectId.Null;
                if (targetDict.Contains(name))
                {
                    ObjectId existing = targetDict.GetAt(name);
                    m_map.Set(new IdPair(source.ObjectId, existing, false, false, true));
                    return existing;
                }
                if (source is Layout layout) return CloneLayout(layout, targetDict, name, false);
                return CloneNew(source, targetDict, name, false);
            }
            return ObjectId.Null;
        }

        private SymbolTable TargetTableOf(SymbolTable sourceTable)
        {
            if (sourceTable == null) return null;
            ObjectId id = sourceTable is BlockTable ? m_target.BlockTableId
                : sourceTable is LayerTable ? m_target.LayerTableId
                : sourceTable is LinetypeTable ? m_target.LinetypeTableId
                : sourceTable is TextStyleTable ? m_target.TextStyleTableId
                : sourceTable is RegAppTable ? m_target.RegAppTableId
                : ObjectId.Null;
            return id.Target as SymbolTable;
        }

        // Entities name their layer and linetype: the target gets the source's records it lacks.
        private void CopyNamedReferences(DBObject copy)
        {
            if (!(copy is Entity entity)) return;
            CopyRecordByName(m_source.LayerTableId, m_target.LayerTableId, SafeName(() => entity.Layer));
            CopyRecordByName(m_source.LinetypeTableId, m_target.LinetypeTableId, SafeName(() => entity.Linetype));
        }

        private static string SafeName(Func<string> get)
        {
            try
            {
                return get();
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        private void CopyRecordByName(ObjectId sourceTableId, ObjectId targetTableId, string name)
        {
            if (string.IsNullOrEmpty(name)) return;
            var sourceTable = sourceTableId.Target as SymbolTable;
            var targetTable = targetTableId.Target as SymbolTable;
            if (sourceTable == null || targetTable == null || targetTable.Has(name)) return;
            SymbolTableRecord rec = sourceTable.Find(name);
            if (rec != null) Resolve(rec.m_handle);
        }
    }
}
