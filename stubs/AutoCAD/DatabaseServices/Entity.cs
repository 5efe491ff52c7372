// Stand-in for the CAD system's .NET API: Autodesk.AutoCAD.DatabaseServices.Entity, the base of every drawn object.
// An entity keeps its layer and linetype by name (written so to the drawing file: layer=NAME, linetype=NAME);
// LayerId / LinetypeId look the name up in the entity's drawing (or the working drawing when not in one).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract partial class Entity : DBObject
    {
        private string m_layer = "0";
        private string m_linetype = "ByLayer";
        private double m_linetypeScale = 1.0;
        private Color m_color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        private LineWeight m_lineWeight = LineWeight.ByLayer;
        private Transparency m_transparency = new Transparency(TransparencyMethod.ByLayer);
        private bool m_visible = true;

        protected Entity() { }

        // ---- drawing file ----

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetString("layer", m_layer);
            fields.SetString("linetype", m_linetype);
            fields.SetDouble("linetypeScale", m_linetypeScale);
            fields.SetColor("color", m_color);
            fields.SetEnum("lineWeight", m_lineWeight);
            fields.SetTransparency("transparency", m_transparency);
            fields.SetBool("visible", m_visible);
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_layer = fields.GetString("layer", "0");
            m_linetype = fields.GetString("linetype", "ByLayer");
            m_linetypeScale = fields.GetDouble("linetypeScale", 1.0);
            m_color = fields.GetColor("color", Color.FromColorIndex(ColorMethod.ByLayer, 256));
            m_lineWeight = fields.GetEnum("lineWeight", LineWeight.ByLayer);
            m_transparency = fields.GetTransparency("transparency");
            m_visible = fields.GetBool("visible", true);
        }

        // ---- common properties ----

        /// <summary>The drawing whose tables name layers etc.: the entity's, else the working drawing.</summary>
        internal Database TablesDatabase => Database ?? HostApplicationServices.WorkingDatabase;

        internal static SymbolTableRecord FindRecord(Database db, ObjectId tableId, string name)
        {
            if (db == null) return null;
            var table = tableId.Target as SymbolTable;
            return table?.Find(name);
        }

        /// <summary>The layer's name. In a drawing, the layer must exist.</summary>
        public string Layer
        {
            get => m_layer;
            set
            {
                if (string.IsNullOrEmpty(value)) throw Database.Error(ErrorStatus.InvalidLayer, "No layer name.");
                string name = value;
                if (Database != null)
                {
                    SymbolTableRecord rec = FindRecord(Database, Database.LayerTableId, value);
                    if (rec == null) throw Database.Error(ErrorStatus.KeyNotFound, "No layer \"" + value + "\".");
                    name = rec.Name;
                }
                NoteModified();
                m_layer = name;
            }
        }

        public ObjectId LayerId
        {
            get
            {
                Database db = TablesDatabase;
                SymbolTableRecord rec = db == null ? null : FindRecord(db, db.LayerTableId, m_layer);
                return rec == null ? ObjectId.Null : rec.ObjectId;
            }
            set
            {
                var rec = value.Target as LayerTableRecord;
                if (rec == null) throw Database.Error(ErrorStatus.InvalidLayer, "The id names no layer.");
                NoteModified();
                m_layer = rec.Name;
            }
        }

        /// <summary>The linetype's name (ByLayer, ByBlock, Continuous or a loaded linetype).</summary>
        public string Linetype
        {
            get => m_linetype;
            set
            {
                if (string.IsNullOrEmpty(value)) throw Database.Error(ErrorStatus.InvalidInput, "No linetype name.");
                string name = value;
                if (Database != null)
                {
                    SymbolTableRecord rec = FindRecord(Database, Database.LinetypeTableId, value);
                    if (rec == null) throw Database.Error(ErrorStatus.KeyNotFound, "No linetype \"" + value + "\".");
                    name = rec.Name;
                }
                NoteModified();
                m_linetype = name;
            }
        }

        public ObjectId LinetypeId
        {
            get
            {
                Database db = TablesDatabase;
                SymbolTableRecord rec = db == null ? null : FindRecord(db, db.LinetypeTableId, m_linetype);
                return rec == null ? ObjectId.Null : rec.ObjectId;
            }
            set
            {
                var rec = value.Target as LinetypeTableRecord;
                if (rec == null) throw Database.Error(ErrorStatus.InvalidInput, "The id names no linetype.");
                NoteModified();
                m_linetype = rec.Name;
            }
        }

        public double LinetypeScale
        {
            get => m_linetypeScale;
            set
            {
                if (value <= 0) throw Database.Error(ErrorStatus.OutOfRange, "The linetype scale must be positive.");
                NoteModified();
                m_linetypeScale = value;
            }
        }

        public Color Color
        {
            get => m_color;
            set
            {
                NoteModified();
                m_color = value ?? Color.FromColorIndex(ColorMethod.ByLayer, 256);
            }
        }

        /// <summary>The palette index of the colour (256 ByLayer, 0 ByBlock).</summary>
        public int ColorIndex
        {
            get => m_color.ColorIndex;
            set
            {
                if (value < 0 || value > 256) throw Database.Error(ErrorStatus.OutOfRange, "Colour index " + value + ".");
                Color = Color.FromColorIndex(ColorMethod.ByAci, (short)value);
            }
        }

        public LineWeight LineWeight
        {
            get => m_lineWeight;
            set
            {
                NoteModified();
                m_lineWeight = value;
            }
        }

        public Transparency Transparency
        {
            get => m_transparency;
            set
            {
                NoteModified();
                m_transparency = value;
            }
        }

        public bool Visible
        {
            get => m_visible;
            set
            {
                NoteModified();
                m_visible = value;
            }
        }

        /// <summary>Shows the entity highlighted (the stand-in has no screen: nothing to show).</summary>
        public void Highlight() { }

        public void Unhighlight() { }

        /// <summary>Gives the entity the current layer, linetype, colour ... of the working drawing.</summary>
        public void SetDatabaseDefaults() { SetDatabaseDefaults(TablesDatabase); }

        /// <summary>Gives the entity the current layer, linetype, colour ... of a drawing.</summary>
        public void SetDatabaseDefaults(Database db)
        {
            if (db == null) return;
            NoteModified();
            string layer = (db.Clayer.Target as SymbolTableRecord)?.Name;
            if (layer != null) m_layer = layer;
            string linetype = (db.Celtype.Target as SymbolTableRecord)?.Name;
            if (linetype != null) m_linetype = linetype;
            m_color = db.Cecolor ?? Color.FromColorIndex(ColorMethod.ByLayer, 256);
            m_lineWeight = db.Celweight;
            m_linetypeScale = db.Celtscale > 0 ? db.Celtscale : 1.0;
            m_transparency = db.Cetransparency;
            OnSetDatabaseDefaults(db);
        }

        /// <summary>The kind's own defaults (text style, multiline style ...).</summary>
        internal virtual void OnSetDatabaseDefaults(Database db) { }

        /// <summary>Gives the entity the layer, linetype, colour ... of another entity.</summary>
        public void SetPropertiesFrom(Entity entity)
        {
            if (entity == null) throw Database.Error(ErrorStatus.NullObjectPointer, "No entity.");
            NoteModified();
            m_layer = entity.m_layer;
            m_linetype = entity.m_linetype;
            m_linetypeScale = entity.m_linetypeScale;
            m_color = entity.m_color;
            m_lineWeight = entity.m_lineWeight;
            m_transparency = entity.m_transparency;
            m_visible = entity.m_visible;
        }

        // ---- geometry ----

        /// <summary>Moves, turns, scales or mirrors the entity.</summary>
        public void TransformBy(Matrix3d transform)
        {
            NoteModified();
            TransformCore(transform);
        }

        /// <summary>The kind's own transformation of its geometry.</summary>
        internal abstract void TransformCore(Matrix3d transform);

        /// <summary>The box around the entity; throws InvalidExtents when it has none (e.g. empty).</summary>
        public Extents3d GeometricExtents
        {
            get
            {
                Extents3d? e = ComputeExtents();
                if (!e.HasValue) throw Database.Error(ErrorStatus.InvalidExtents, "The entity has no extents.");
                return e.Value;
            }
        }

        /// <summary>The box around the entity, or null when it has none.</summary>
        public Extents3d? Bounds => ComputeExtents();

        /// <summary>The kind's own extents (null when empty).</summary>
        internal abstract Extents3d? ComputeExtents();

        /// <summary>The extents of some points (null when there are none).</summary>
        internal static Extents3d? ExtentsOf(IEnumerable<Point3d> points)
        {
            Extents3d? result = null;
            foreach (Point3d p in points)
            {
                if (!result.HasValue)
                {
                    result = new Extents3d(p, p);
                }
                else
                {
                    Extents3d e = result.Value;
                    e.AddPoint(p);
                    result = e;
                }
            }
            return result;
        }

        /// <summary>Breaks the entity into simpler entities (not in any drawing), added to entitySet.</summary>
        public void Explode(DBObjectCollection entitySet)
        {
            if (entitySet == null) throw Database.Error(ErrorStatus.NullObjectPointer, "No collection.");
            List<Entity> pieces = ExplodeCore();
            if (pieces == null) throw Database.Error(ErrorStatus.NotApplicable, GetType().Name + " cannot be exploded.");
            foreach (Entity piece in pieces)
            {
                piece.CopyCommonPropertiesFrom(this);
                entitySet.Add(piece);
            }
        }

        /// <summary>The kind's own pieces when exploded (null when it can't be).</summary>
        internal virtual List<Entity> ExplodeCore() => null;

        // Pieces of an exploded entity keep its layer, colour ... unless set already.
        private void CopyCommonPropertiesFrom(Entity source)
        {
            if (m_layer == "0") m_layer = source.m_layer;
            if (m_linetype == "ByLayer") m_linetype = source.m_linetype;
            if (m_color.IsByLayer) m_color = source.m_color;
            if (m_lineWeight == LineWeight.ByLayer) m_lineWeight = source.m_lineWeight;
            if (m_transparency.IsByLayer) m_transparency = source.m_transparency;
            m_linetypeScale = source.m_linetypeScale;
        }

        // ---- copies ----

        /// <summary>A copy of the entity with the same values, not in any drawing.</summary>
        internal Entity CopyEntity()
        {
            var copy = (Entity)MemberwiseClone();
            copy.m_database = null;
            copy.m_handle = 0;
            copy.m_ownerId = ObjectId.Null;
            copy.m_erased = false;
            copy.m_writeEnabled = true;
            copy.m_extensionDictionary = ObjectId.Null;
            copy.m_xdata = m_xdata.Select(a => new KeyValuePair<string, List<TypedValue>>(a.Key, a.Value.ToList())).ToList();
            copy.DeepCopyFields();
            return copy;
        }

        /// <summary>
        /// Gives another (new) entity this entity's place in the drawing: its handle, owner and place in its
        /// block; this entity leaves the drawing (conversions with transferId).
        /// </summary>
        internal void HandOverTo(Entity other)
        {
            Database db = Database;
            if (db == null || other.Database != null) return;
            NoteModified();
            db.AddDBObject(other, OwnerId, m_handle);
            m_database = null;
            m_handle = 0;
            m_ownerId = ObjectId.Null;
        }

        /// <summary>After a member-wise copy: gives the copy its own lists and sub-objects.</summary>
        internal virtual void DeepCopyFields() { }

        // ---- helpers for the kinds ----

        /// <summary>The uniform scale of a transformation (length of its transformed X unit vector).</summary>
        internal static double ScaleOf(Matrix3d m) => Vector3d.XAxis.TransformBy(m).Length;

        /// <summary>True when the transformation mirrors (negative determinant).</summary>
        internal static bool Mirrors(Matrix3d m)
        {
            double det = m[0, 0] * (m[1, 1] * m[2, 2] - m[1, 2] * m[2, 1])
                - m[0, 1] * (m[1, 0] * m[2, 2] - m[1, 2] * m[2, 0])
                + m[0, 2] * (m[1, 0] * m[2, 1] - m[1, 1] * m[2, 0]);
            return det < 0;
        }

        /// <summary>The angle of a direction in the XY plane after transformation.</summary>
        internal static double TransformAngle(double angle, Matrix3d m)
        {
            Vector3d v = new Vector3d(Math.Cos(angle), Math.Sin(angle), 0).TransformBy(m);
            return NormalizeAngle(Math.Atan2(v.Y, v.X));
        }

        /// <summary>An angle in [0, 2pi).</summary>
        internal static double NormalizeAngle(double a)
        {
            double twoPi = 2 * Math.PI;
            a %= twoPi;
            if (a < 0) a += twoPi;
            if (a >= twoPi) a -= twoPi;
            return a;
        }
    }
}
