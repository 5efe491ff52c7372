// Stand-in for the CAD system's .NET API: the draw order of a block's entities and block scaling.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>How references of a block may be scaled.</summary>
    public enum BlockScaling
    {
        Any = 0,
        Uniform = 1,
    }

    /// <summary>
    /// The order in which a block's entities are drawn (first = bottom). Entities it does not list are
    /// drawn after the listed ones, in the block's order. Kept in the block's extension dictionary
    /// under ACAD_SORTENTS.
    /// </summary>
    public partial class DrawOrderTable : DBObject
    {
        private List<ObjectId> m_order = new List<ObjectId>();

        public DrawOrderTable() { }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetIds("entity", m_order.Where(id => id.IsValid && !id.IsErased));
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_order = fields.GetIds("entity").Where(id => !id.IsNull).ToList();
        }

        /// <summary>The block whose entities this orders.</summary>
        internal BlockTableRecord Block
        {
            get
            {
                var dict = OwnerId.Target as DBDictionary;
                return dict?.OwnerId.Target as BlockTableRecord;
            }
        }

        /// <summary>All live entities of the block, bottom first.</summary>
        internal List<ObjectId> FullDrawOrder()
        {
            BlockTableRecord btr = Block;
            List<ObjectId> entities = btr == null ? new List<ObjectId>() : btr.EntityIds.ToList();
            var set = new HashSet<ObjectId>(entities);
            var result = m_order.Where(id => set.Contains(id)).Distinct().ToList();
            var listed = new HashSet<ObjectId>(result);
            result.AddRange(entities.Where(id => !listed.Contains(id)));
            return result;
        }

        /// <summary>Puts the entities at the bottom (drawn first), keeping their order among themselves.</summary>
        public void MoveToBottom(ObjectIdCollection objectIds)
        {
            if (objectIds == null) throw Database.Error(ErrorStatus.NullObjectPointer, "No ids.");
            NoteModified();
            List<ObjectId> order = FullDrawOrder();
            var moved = objectIds.Where(id => order.Contains(id)).Distinct().ToList();
            m_order = moved.Concat(order.Where(id => !moved.Contains(id))).ToList();
        }
    }

    public partial class BlockTableRecord
    {
        internal const string SortentsKey = "ACAD_SORTENTS";

        private BlockScaling m_blockScaling = BlockScaling.Any;

        /// <summary>How references of the block may be scaled.</summary>
        public BlockScaling BlockScaling
        {
            get => m_blockScaling;
        }

        /// <summary>The draw order of the block's entities (made when the block has none yet).</summary>
        public ObjectId DrawOrderTableId
        {
            get
            {
                if (Database == null) throw Database.Error(ErrorStatus.NotInDatabase, "The block is not in a drawing.");
                if (ExtensionDictionary.IsNull || ExtensionDictionary.IsErased) CreateExtensionDictionary();
                var dict = (DBDictionary)ExtensionDictionary.Target;
                if (dict.Contains(SortentsKey)) return dict.GetAt(SortentsKey);
                return dict.SetAt(SortentsKey, new DrawOrderTable());
            }
        }
    }
}
