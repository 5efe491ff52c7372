// Stand-in for the CAD system's .NET API: multilines (Mline): vertices in a plane, drawn as parallel lines at
// the offsets of its style (MlineStyle) times its scale.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum MlineJustification
    {
        Top = 0,
        Zero = 1,
        Bottom = 2
    }

    public partial class Mline : Entity
    {
        private List<Point3d> m_vertices = new List<Point3d>();
        private bool m_closed;
        private ObjectId m_style;
        private double m_scale = 1.0;
        private Vector3d m_normal = Vector3d.ZAxis;
        /// <summary>
        /// Set only from the drawing's CMLJUST default or from loaded fields, because this stub has
        /// no Justification property; the CAD system's Mline exposes one for reading and setting.
        /// </summary>
        private MlineJustification m_justification = MlineJustification.Top;

        public Mline() { }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetPoint3ds("vertex", m_vertices);
            fields.SetBool("closed", m_closed);
            fields.SetId("style", m_style);
            fields.SetDouble("scale", m_scale);
            fields.SetVector3d("normal", m_normal);
            fields.SetEnum("justification", m_justification);
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_vertices = fields.GetPoint3ds("vertex");
            m_closed = fields.GetBool("closed");
            m_style = fields.GetId("style");
            m_scale = fields.GetDouble("scale", 1.0);
            m_normal = fields.GetVector3d("normal", Vector3d.ZAxis);
            m_justification = fields.GetEnum("justification", MlineJustification.Top);
        }

        internal override void DeepCopyFields() { m_vertices = new List<Point3d>(m_vertices); }

        internal override void OnSetDatabaseDefaults(Database db)
        {
            if (!db.CmlstyleID.IsNull) m_style = db.CmlstyleID;
            if (db.Cmlscale > 0) m_scale = db.Cmlscale;
            m_justification = (MlineJustification)Math.Max(0, Math.Min(2, db.Cmljust));
        }

        /// <summary>The multiline style (the drawing's current one when never set).</summary>
        public ObjectId Style
        {
            get
            {
                if (m_style.IsNull)
                {
                    Database db = TablesDatabase;
                    if (db != null) return db.CmlstyleID;
                }
                return m_style;
            }
            set
            {
                NoteModified();
                m_style = value;
            }
        }

        /// <summary>The width factor of the style's offsets.</summary>
        public double Scale
        {
            get => m_scale;
            set
            {
                NoteModified();
                m_scale = value;
            }
        }

        public Vector3d Normal
        {
            get => m_normal;
            set
            {
                NoteModified();
                m_normal = value.GetNormal();
            }
        }

        public bool IsClosed
        {
            get => m_closed;
            set
            {
                NoteModified();
                m_closed = value;
            }
        }

        public int NumberOfVertices => m_vertices.Count;

        public Point3d VertexAt(int index)
        {
            if (index < 0 || index >= m_vertices.Count) throw Database.Error(ErrorStatus.InvalidIndex, "Vertex " + index + ".");
            return m_vertices[index];
        }

        /// <summary>Adds a vertex at the end.</summary>
        public void AppendSegment(Point3d newVertex)
        {
            NoteModified();
            m_vertices.Add(newVertex);
        }

        // The offsets of the drawn lines from the vertices (style offsets moved by the justification, times the scale).
        private List<double> LineOffsets()
        {
            List<double> offsets = (Style.Target as MlineStyle)?.ElementOffsets;
            if (offsets == null || offsets.Count == 0) offsets = new List<double> { 0.5, -0.5 };
            double max = offsets.Max(), min = offsets.Min();
            double shift = m_justification == MlineJustification.Top ? -max : m_justification == MlineJustification.Bottom ? -min : 0;
            return offsets.Select(o => (o + shift) * m_scale).ToList();
        }

        /// <summary>The drawn lines (polylines at each offset; positive offsets on the left of travel).</summary>
        internal List<Polyline> Lines()
        {
            var result = new List<Polyline>();
            if (m_vertices.Count < 2) return result;
            var axis = new Polyline();
            axis.Normal = m_normal;
            for (int i = 0; i < m_vertices.Count; i++)
            {
                Point3d o = Ocs.FromWorld(m_normal, m_vertices[i]);
                if (i == 0) axis.Elevation = o.Z;
                axis.AddVertexAt(i, new Point2d(o.X, o.Y), 0, 0, 0);
            }
            axis.Closed = m_closed;
            foreach (double offset in LineOffsets())
            {
                if (offset == 0)
                {
                    result.Add((Polyline)axis.CopyEntity());
                    continue;
                }
                // Curve offsets are positive to the right of travel.
                List<Seg> segs = Curve.OffsetSegs(axis.GetSegs(), -offset, m_normal, m_closed);
                if (segs != null) result.Add(Polyline.FromSegs(segs, m_normal, m_closed));
            }
            return result;
        }

        internal override Extents3d? ComputeExtents()
        {
            var points = new List<Point3d>(m_vertices);
            foreach (Polyline pl in Lines())
                foreach (Seg s in pl.GetSegs()) s.AddExtentsTo(points);
            return ExtentsOf(points);
        }

        internal override void TransformCore(Matrix3d transform)
        {
            for (int i = 0; i < m_vertices.Count; i++) m_vertices[i] = m_vertices[i].TransformBy(transform);
            m_normal = m_normal.TransformBy(transform).GetNormal();
            m_scale *= ScaleOf(transform);
        }

        /// <summary>The drawn lines as line pieces.</summary>
        internal override List<Entity> ExplodeCore()
        {
            // Only the element lines become Line pieces here, and they carry no element colour or
            // linetype; the CAD system's explode also turns the style's caps and joints into
            // lines.
            var result = new List<Entity>();
            foreach (Polyline pl in Lines())
                foreach (Seg s in pl.GetSegs()) result.Add(new Line(s.Start, s.End));
            return result;
        }
    }
}
