// Stand-in for the CAD system's .NET API: block definitions (BlockTableRecord), model and paper space.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A block: model space, a paper space or a block definition; enumerates its entities' ids.</summary>
    public partial class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";

        internal List<ObjectId> m_entities = new List<ObjectId>();
        private Point3d m_origin;
        internal ObjectId m_layoutId;

        public BlockTableRecord() { }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetPoint3d("origin", m_origin);
            fields.SetId("layout", m_layoutId);
            fields.SetIds("entity", m_entities.Where(id => !id.IsErased));
            fields.SetEnum("blockScaling", m_blockScaling);
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_origin = fields.GetPoint3d("origin");
            m_layoutId = fields.GetId("layout");
            m_entities = fields.GetIds("entity").Where(id => !id.IsNull).ToList();
            m_blockScaling = fields.GetEnum("blockScaling", BlockScaling.Any);
        }

        protected internal override IEnumerable<ObjectId> OwnedIds() => base.OwnedIds().Concat(m_entities);

        /// <summary>Adds a new entity to the block and to the drawing.</summary>
        public ObjectId AppendEntity(Entity entity)
        {
            if (entity == null) throw Database.Error(ErrorStatus.NullObjectPointer, "No entity.");
            if (Database == null) throw Database.Error(ErrorStatus.NotInDatabase, "The block is not in a drawing.");
            NoteModified();
            ObjectId id = Database.AddDBObject(entity, ObjectId);
            m_entities.Add(id);
            return id;
        }

        /// <summary>Base point of the block definition.</summary>
        internal Point3d Origin
        {
            get => m_origin;
        }

        /// <summary>True for model space and the paper spaces (blocks of a layout).</summary>
        public bool IsLayout => !m_layoutId.IsNull || string.Equals(Name, ModelSpace, StringComparison.OrdinalIgnoreCase)
            || Name.StartsWith(PaperSpace, StringComparison.OrdinalIgnoreCase);

        /// <summary>The layout of a model or paper space block (ObjectId.Null for other blocks).</summary>
        internal ObjectId LayoutId
        {
            get => m_layoutId;
            set { NoteModified(); m_layoutId = value; }
        }

        /// <summary>True when the block has attribute definitions among its entities.</summary>
        public bool HasAttributeDefinitions => EntityIds.Any(id => id.ObjectClass?.DxfName == "ATTDEF");

        /// <summary>The ids of the live entities (in the order they were added).</summary>
        internal IEnumerable<ObjectId> EntityIds => m_entities.Where(id => !id.IsErased);

        public IEnumerator<ObjectId> GetEnumerator() => EntityIds.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
