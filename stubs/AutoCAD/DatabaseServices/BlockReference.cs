// Stand-in for the CAD system's .NET API: block references (BlockReference), their attributes
// (AttributeCollection) and dynamic block properties.
// Attribute references are objects of the drawing owned by their block reference (attribute.N ids in the
// file). Dynamic properties: the stand-in keeps no block actions; a reference's properties are name/value
// pairs saved with it (dynamicProperty.N = "<kind>|<name>|<value>", kind d double, i int, h short,
// s string). A new reference takes them from its block definition's XData of the application
// STANDIN_DYNAMICBLOCK: pairs of 1000 (name) and the default value (1040 double, 1070 short,
// 1071 int, 1000 string). Setting a value stores it (the block's geometry doesn't stretch).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class BlockReference : Entity
    {
        /// <summary>XData application of a block definition that lists its dynamic properties.</summary>
        internal const string DynamicBlockApplication = "STANDIN_DYNAMICBLOCK";

        private Point3d m_position;
        private double m_rotation;
        private Scale3d m_scale = new Scale3d(1.0);
        private Vector3d m_normal = Vector3d.ZAxis;
        private ObjectId m_blockId;
        internal List<ObjectId> m_attributes = new List<ObjectId>();
        internal List<DynamicBlockReferenceProperty> m_dynamicProperties;

        public BlockReference() { }

        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            m_position = position;
            m_blockId = blockTableRecord;
        }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetPoint3d("position", m_position);
            fields.SetDouble("rotation", m_rotation);
            fields.SetDoubles("scale", new[] { m_scale.X, m_scale.Y, m_scale.Z });
            fields.SetVector3d("normal", m_normal);
            fields.SetId("block", m_blockId);
            fields.SetIds("attribute", m_attributes.Where(id => !id.IsErased));
            if (m_dynamicProperties != null)
                fields.SetList("dynamicProperty", m_dynamicProperties, p => p.Format());
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_position = fields.GetPoint3d("position");
            m_rotation = fields.GetDouble("rotation");
            double[] s = fields.GetDoubles("scale");
            m_scale = s.Length >= 3 ? new Scale3d(s[0], s[1], s[2]) : s.Length == 1 ? new Scale3d(s[0]) : new Scale3d(1.0);
            m_normal = fields.GetVector3d("normal", Vector3d.ZAxis);
            m_blockId = fields.GetId("block");
            m_attributes = fields.GetIds("attribute").Where(id => !id.IsNull).ToList();
            m_dynamicProperties = fields.GetListCount("dynamicProperty") > 0
                ? fields.GetList("dynamicProperty", t => DynamicBlockReferenceProperty.Parse(this, t))
                : null;
        }

        internal override void DeepCopyFields()
        {
            // A copy has no attribute objects of its own.
            m_attributes = new List<ObjectId>();
            if (m_dynamicProperties != null)
                m_dynamicProperties = m_dynamicProperties.Select(p => new DynamicBlockReferenceProperty(this, p.PropertyName, p.m_value)).ToList();
        }

        protected internal override IEnumerable<ObjectId> OwnedIds() => base.OwnedIds().Concat(m_attributes);

        // ---- placement ----

        /// <summary>The insertion point (where the block's base point goes).</summary>
        public Point3d Position
        {
            get => m_position;
            set
            {
                // The attribute references stay where they are (only TransformBy moves them).
                NoteModified();
                m_position = value;
            }
        }

        public double Rotation
        {
            get => m_rotation;
            set
            {
                NoteModified();
                m_rotation = NormalizeAngle(value);
            }
        }

        public Scale3d ScaleFactors
        {
            get => m_scale;
            set
            {
                if (value.X == 0 || value.Y == 0 || value.Z == 0) throw Database.Error(ErrorStatus.InvalidInput, "A zero scale factor.");
                NoteModified();
                m_scale = value;
            }
        }

        public Vector3d Normal
        {
            get => m_normal;
        }

        /// <summary>The block definition.</summary>
        public ObjectId BlockTableRecord
        {
            get => m_blockId;
        }

        /// <summary>The block definition a dynamic block reference was made from (the same block in the stand-in).</summary>
        public ObjectId DynamicBlockTableRecord => m_blockId;

        /// <summary>The name of the block.</summary>
        public string Name => (m_blockId.Target as BlockTableRecord)?.Name ?? "";

        /// <summary>Block coordinates to world: base point to the origin, scale, turn, move to the position.</summary>
        public Matrix3d BlockTransform
        {
            get
            {
                Point3d origin = (m_blockId.Target as BlockTableRecord)?.Origin ?? Point3d.Origin;
                double c = Math.Cos(m_rotation), s = Math.Sin(m_rotation);
                double sx = m_scale.X, sy = m_scale.Y, sz = m_scale.Z;
                // Turn(scale(p - origin)) in the plane of the normal, then move to the position.
                var local = new Matrix3d(new[]
                {
                    c * sx, -s * sy, 0, 0,
                    s * sx, c * sy, 0, 0,
                    0, 0, sz, 0,
                    0, 0, 0, 1
                });
                Matrix3d toPlane = Ocs.IsWorldZ(m_normal) ? Matrix3d.Identity : OcsMatrix(m_normal);
                return Matrix3d.Displacement(m_position - Point3d.Origin) * toPlane * local * Matrix3d.Displacement(Point3d.Origin - origin);
            }
        }

        // The object coordinate system's axes as a matrix (columns X, Y, Z).
        internal static Matrix3d OcsMatrix(Vector3d normal)
        {
            Ocs.Axes(normal, out Vector3d ax, out Vector3d ay);
            Vector3d az = normal.GetNormal();
            return new Matrix3d(new[]
            {
                ax.X, ay.X, az.X, 0,
                ax.Y, ay.Y, az.Y, 0,
                ax.Z, ay.Z, az.Z, 0,
                0, 0, 0, 1
            });
        }

        internal override void TransformCore(Matrix3d transform)
        {
            // The block's axes (turned, in the plane of the normal) through the transformation: their new
            // lengths scale the factors, a mirror flips the Y factor, the new X axis gives the rotation.
            Point3d newPosition = m_position.TransformBy(transform);
            Vector3d x = new Vector3d(Math.Cos(m_rotation), Math.Sin(m_rotation), 0);
            Vector3d y = new Vector3d(-Math.Sin(m_rotation), Math.Cos(m_rotation), 0);
            if (!Ocs.IsWorldZ(m_normal))
            {
                x = x.TransformBy(OcsMatrix(m_normal));
                y = y.TransformBy(OcsMatrix(m_normal));
            }
            Vector3d newX = x.TransformBy(transform), newY = y.TransformBy(transform);
            Vector3d newZ = m_normal.TransformBy(transform);
            Vector3d newNormal = newX.CrossProduct(newY).GetNormal();
            bool mirror = Mirrors(transform);
            if (mirror) newNormal = -newNormal;
            if (!Ocs.IsWorldZ(newNormal))
            {
                Ocs.Axes(newNormal, out Vector3d ax, out Vector3d ay);
                newX = new Vector3d(newX.DotProduct(ax), newX.DotProduct(ay), 0);
            }
            m_position = newPosition;
            m_normal = newNormal;
            m_rotation = NormalizeAngle(Math.Atan2(newX.Y, newX.X));
            m_scale = new Scale3d(m_scale.X * newX.Length, m_scale.Y * newY.Length * (mirror ? -1 : 1), m_scale.Z * newZ.Length);
            foreach (ObjectId id in m_attributes)
            {
                if (id.Target is AttributeReference att && !att.IsErased)
                {
                    att.NoteModified();
                    att.TransformCore(transform);
                }
            }
        }

        // ---- the block's entities ----

        /// <summary>Copies of the block's entities placed by this reference (not in any drawing).</summary>
        internal List<Entity> TransformedEntities()
        {
            var result = new List<Entity>();
            var btr = m_blockId.Target as BlockTableRecord;
            if (btr == null) return result;
            Matrix3d transform = BlockTransform;
            foreach (ObjectId id in btr.EntityIds)
            {
                if (!(id.Target is Entity e) || e.IsErased) continue;
                Entity copy = e.CopyEntity();
                copy.TransformCore(transform);
                result.Add(copy);
            }
            return result;
        }

        internal override Extents3d? ComputeExtents()
        {
            Extents3d? result = null;
            var boxes = new List<Extents3d?>();
            foreach (Entity e in TransformedEntities())
            {
                // Attribute definitions of the block are not drawn in a reference (its attributes are).
                if (e is AttributeDefinition) continue;
                boxes.Add(e.Bounds);
            }
            foreach (ObjectId id in m_attributes)
            {
                if (id.Target is AttributeReference att && !att.IsErased && !att.Invisible) boxes.Add(att.Bounds);
            }
            foreach (Extents3d? b in boxes)
            {
                if (!b.HasValue) continue;
                if (!result.HasValue) result = b;
                else
                {
                    Extents3d e = result.Value;
                    e.AddExtents(b.Value);
                    result = e;
                }
            }
            return result ?? new Extents3d(m_position, m_position);
        }

        /// <summary>The block's entities placed by this reference (constant attributes and definitions included).</summary>
        internal override List<Entity> ExplodeCore() => TransformedEntities();

        // ---- attributes ----

        public AttributeCollection AttributeCollection => new AttributeCollection(this);

        // ---- dynamic block ----

        /// <summary>True when the block definition has dynamic properties.</summary>
        public bool IsDynamicBlock => DynamicProperties.Count > 0;

        public DynamicBlockReferencePropertyCollection DynamicBlockReferencePropertyCollection =>
            new DynamicBlockReferencePropertyCollection(DynamicProperties);

        internal List<DynamicBlockReferenceProperty> DynamicProperties
        {
            get
            {
                if (m_dynamicProperties == null)
                {
                    m_dynamicProperties = DefinitionProperties();
                }
                return m_dynamicProperties;
            }
        }

        // The properties declared by the block definition's XData (see the note at the top of the file).
        private List<DynamicBlockReferenceProperty> DefinitionProperties()
        {
            var list = new List<DynamicBlockReferenceProperty>();
            var btr = m_blockId.Target as BlockTableRecord;
            ResultBuffer rb = btr?.GetXDataForApplication(DynamicBlockApplication);
            if (rb == null) return list;
            TypedValue[] values = rb.AsArray();
            for (int i = 1; i + 1 < values.Length; i += 2)
            {
                string name = Convert.ToString(values[i].Value, CultureInfo.InvariantCulture);
                list.Add(new DynamicBlockReferenceProperty(this, name, values[i + 1].Value));
            }
            return list;
        }

    }

    /// <summary>The attribute references of a block reference (their ids), in order.</summary>
    public partial class AttributeCollection : IEnumerable<ObjectId>
    {
        private readonly BlockReference m_owner;

        internal AttributeCollection(BlockReference owner) { m_owner = owner; }

        private List<ObjectId> Live => m_owner.m_attributes.Where(id => !id.IsErased).ToList();

        public int Count => Live.Count;

        public ObjectId this[int index] => Live[index];

        /// <summary>Adds a new attribute reference to the block reference (which must be in a drawing).</summary>
        public ObjectId AppendAttribute(AttributeReference attributeToAdd)
        {
            if (attributeToAdd == null) throw Database.Error(ErrorStatus.NullObjectPointer, "No attribute.");
            if (m_owner.Database == null) throw Database.Error(ErrorStatus.NotInDatabase, "The block reference is not in a drawing.");
            m_owner.NoteModified();
            ObjectId id = attributeToAdd.Database == null ? m_owner.Database.AddDBObject(attributeToAdd, m_owner.ObjectId) : attributeToAdd.ObjectId;
            attributeToAdd.m_ownerId = m_owner.ObjectId;
            m_owner.m_attributes.Add(id);
            return id;
        }

        public IEnumerator<ObjectId> GetEnumerator() => Live.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>The attribute ids as an id list (a copy).</summary>
        public static implicit operator ObjectIdCollection(AttributeCollection attributes) => new ObjectIdCollection(attributes.Live);
    }

    /// <summary>A dynamic property of a block reference.</summary>
    public partial class DynamicBlockReferenceProperty
    {
        private readonly BlockReference m_owner;
        internal object m_value;

        internal DynamicBlockReferenceProperty(BlockReference owner, string name, object value)
        {
            m_owner = owner;
            PropertyName = name ?? "";
            m_value = value;
        }

        public string PropertyName { get; }

        internal bool ReadOnly => string.Equals(PropertyName, "Origin", StringComparison.OrdinalIgnoreCase);

        /// <summary>The value (kept as the kind of its default: double, short, int or string).</summary>
        public object Value
        {
            get => m_value;
            set
            {
                if (ReadOnly) throw Database.Error(ErrorStatus.NotApplicable, "Property " + PropertyName + " is read-only.");
                m_owner?.NoteModified();
                m_value = ConvertLike(m_value, value);
            }
        }

        private static object ConvertLike(object current, object value)
        {
            if (value == null) return current;
            try
            {
                if (current is double) return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                if (current is int) return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                if (current is short) return Convert.ToInt16(value, CultureInfo.InvariantCulture);
                if (current is string) return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                throw Database.Error(ErrorStatus.InvalidInput, "Value " + value + " does not suit the property.");
            }
            return value;
        }

        internal string Format()
        {
            string kind = m_value is double ? "d" : m_value is int ? "i" : m_value is short ? "h" : "s";
            string text = m_value is double d ? DrawingFields.FormatDouble(d) : Convert.ToString(m_value, CultureInfo.InvariantCulture);
            return kind + "|" + PropertyName + "|" + text;
        }

        internal static DynamicBlockReferenceProperty Parse(BlockReference owner, string text)
        {
            string[] parts = text.Split(new[] { '|' }, 3);
            string kind = parts[0], name = parts.Length > 1 ? parts[1] : "", value = parts.Length > 2 ? parts[2] : "";
            object v;
            switch (kind)
            {
                case "d": v = DrawingFields.ParseDouble(value); break;
                case "i": v = int.Parse(value, CultureInfo.InvariantCulture); break;
                case "h": v = short.Parse(value, CultureInfo.InvariantCulture); break;
                default: v = value; break;
            }
            return new DynamicBlockReferenceProperty(owner, name, v);
        }
    }

    /// <summary>The dynamic properties of a block reference.</summary>
    public partial class DynamicBlockReferencePropertyCollection : IEnumerable<DynamicBlockReferenceProperty>
    {
        private readonly List<DynamicBlockReferenceProperty> m_items;

        internal DynamicBlockReferencePropertyCollection(List<DynamicBlockReferenceProperty> items) { m_items = items; }

        public IEnumerator<DynamicBlockReferenceProperty> GetEnumerator() => m_items.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
