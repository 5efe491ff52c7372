// Stand-in for the CAD system's .NET API: Line, Arc, Circle, Ellipse and DBPoint.
// Parameters: a line's is the distance from its start, an arc's and circle's the angle in the plane of the
// normal (counterclockwise from the plane's X axis), an ellipse's the eccentric angle from its major axis.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Line : Curve
    {
        private Point3d m_start, m_end;
        private Vector3d m_normal = Vector3d.ZAxis;
        private double m_thickness;

        public Line() { }

        public Line(Point3d pointer1, Point3d pointer2)
        {
            m_start = pointer1;
            m_end = pointer2;
        }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetPoint3d("start", m_start);
            fields.SetPoint3d("end", m_end);
            fields.SetVector3d("normal", m_normal);
            fields.SetDouble("thickness", m_thickness);
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_start = fields.GetPoint3d("start");
            m_end = fields.GetPoint3d("end");
            m_normal = fields.GetVector3d("normal", Vector3d.ZAxis);
            m_thickness = fields.GetDouble("thickness");
        }

        /// <summary>
        /// The stub gives StartPoint and EndPoint getters only, unlike the CAD system's Line, whose
        /// StartPoint and EndPoint can also be set; a line's ends can change here only through the
        /// constructor, loading or a transform.
        /// </summary>
        public new Point3d StartPoint
        {
            get => m_start;
        }

        public new Point3d EndPoint
        {
            get => m_end;
        }

        internal override List<Seg> GetSegs() => new List<Seg> { Seg.Line(m_start, m_end) };

        public override double EndParam => m_start.DistanceTo(m_end);

        internal override double ParamOf(List<Seg> segs, int index, double t) => t * segs[0].Length;

        internal override void PieceOf(List<Seg> segs, double param, out int index, out double t)
        {
            index = 0;
            double len = segs[0].Length;
            t = len == 0 ? 0 : param / len;
        }

        internal override Vector3d PlaneNormal => m_normal;

        internal override void TransformCore(Matrix3d transform)
        {
            m_start = m_start.TransformBy(transform);
            m_end = m_end.TransformBy(transform);
            m_normal = m_normal.TransformBy(transform).GetNormal();
            m_thickness *= ScaleOf(transform);
        }

        internal override Curve PieceFrom(List<Seg> pieces, bool closed)
        {
            if (pieces.Count == 1 && !pieces[0].IsArc) return new Line(pieces[0].Start, pieces[0].End);
            return base.PieceFrom(pieces, closed);
        }

        internal override List<Entity> ExplodeCore() => null;
    }

    public partial class Arc : Curve
    {
        private Point3d m_center;
        private double m_radius;
        private double m_startAngle, m_endAngle;
        private Vector3d m_normal = Vector3d.ZAxis;
        private double m_thickness;

        public Arc() { }

        public Arc(Point3d center, double radius, double startAngle, double endAngle)
        {
            m_center = center;
            m_radius = radius;
            m_startAngle = NormalizeAngle(startAngle);
            m_endAngle = NormalizeAngle(endAngle);
        }

        public Arc(Point3d center, Vector3d normal, double radius, double startAngle, double endAngle)
            : this(center, radius, startAngle, endAngle)
        {
            m_normal = normal.GetNormal();
        }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetPoint3d("center", m_center);
            fields.SetDouble("radius", m_radius);
            fields.SetDouble("startAngle", m_startAngle);
            fields.SetDouble("endAngle", m_endAngle);
            fields.SetVector3d("normal", m_normal);
            fields.SetDouble("thickness", m_thickness);
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_center = fields.GetPoint3d("center");
            m_radius = fields.GetDouble("radius");
            m_startAngle = fields.GetDouble("startAngle");
            m_endAngle = fields.GetDouble("endAngle");
            m_normal = fields.GetVector3d("normal", Vector3d.ZAxis);
            m_thickness = fields.GetDouble("thickness");
        }

        /// <summary>The arc of a piece, drawn counterclockwise about the normal.</summary>
        internal static Arc FromSeg(Seg s, Vector3d normal)
        {
            Vector3d n = normal.GetNormal();
            Point3d c = Ocs.FromWorld(n, s.Center);
            Point3d a = Ocs.FromWorld(n, s.Start), b = Ocs.FromWorld(n, s.End);
            double angleA = Math.Atan2(a.Y - c.Y, a.X - c.X), angleB = Math.Atan2(b.Y - c.Y, b.X - c.X);
            bool ccw = (s.Sweep >= 0) == (s.Normal.DotProduct(n) >= 0);
            return ccw ? new Arc(s.Center, n, s.Radius, angleA, angleB) : new Arc(s.Center, n, s.Radius, angleB, angleA);
        }

        /// <summary>The angle the arc spans (counterclockwise from start to end).</summary>
        internal double TotalAngle
        {
            // TotalAngle is internal in this stub, unlike the CAD system's Arc, where it is a
            // public property, so plug-in code cannot read it here.
            get
            {
                double sweep = NormalizeAngle(m_endAngle - m_startAngle);
                return sweep == 0 ? 2 * Math.PI : sweep;
            }
        }

        internal override Vector3d PlaneNormal => m_normal;

        internal override List<Seg> GetSegs()
        {
            Vector3d ax = Vector3d.XAxis, ay = Vector3d.YAxis;
            if (!Ocs.IsWorldZ(m_normal)) Ocs.Axes(m_normal, out ax, out ay);
            return new List<Seg> { Seg.Arc(m_center, m_radius, ax, ay, m_startAngle, TotalAngle) };
        }

        public override double StartParam => m_startAngle;

        public override double EndParam => m_startAngle + TotalAngle;

        internal override double ParamOf(List<Seg> segs, int index, double t) => m_startAngle + t * TotalAngle;

        internal override void PieceOf(List<Seg> segs, double param, out int index, out double t)
        {
            index = 0;
            t = (param - m_startAngle) / TotalAngle;
        }

        internal override void TransformCore(Matrix3d transform)
        {
            List<Seg> segs = GetSegs();
            Point3d start = segs[0].Start.TransformBy(transform), end = segs[0].End.TransformBy(transform);
            m_center = m_center.TransformBy(transform);
            m_normal = m_normal.TransformBy(transform).GetNormal();
            m_radius *= ScaleOf(transform);
            m_thickness *= ScaleOf(transform);
            if (Mirrors(transform))
            {
                Point3d s = start;
                start = end;
                end = s;
            }
            Point3d c = Ocs.FromWorld(m_normal, m_center);
            Point3d a = Ocs.FromWorld(m_normal, start), b = Ocs.FromWorld(m_normal, end);
            m_startAngle = NormalizeAngle(Math.Atan2(a.Y - c.Y, a.X - c.X));
            m_endAngle = NormalizeAngle(Math.Atan2(b.Y - c.Y, b.X - c.X));
        }

        internal override Curve PieceFrom(List<Seg> pieces, bool closed)
        {
            if (pieces.Count == 1 && pieces[0].IsArc) return FromSeg(pieces[0], m_normal);
            return base.PieceFrom(pieces, closed);
        }

        internal override List<Curve> OffsetCore(double offsetDist)
        {
            // Right of travel (counterclockwise) is away from the centre.
            double r = m_radius + offsetDist;
            if (r <= 0) throw Database.Error(ErrorStatus.InvalidInput, "The offset makes no arc.");
            var arc = new Arc(m_center, m_normal, r, m_startAngle, m_endAngle);
            arc.SetPropertiesFrom(this);
            return new List<Curve> { arc };
        }

        internal override List<Entity> ExplodeCore() => null;
    }

    public partial class Circle : Curve
    {
        private Point3d m_center;
        private double m_radius;
        private Vector3d m_normal = Vector3d.ZAxis;
        private double m_thickness;

        public Circle() { }

        public Circle(Point3d center, Vector3d normal, double radius)
        {
            m_center = center;
            m_normal = normal.GetNormal();
            m_radius = radius;
        }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetPoint3d("center", m_center);
            fields.SetDouble("radius", m_radius);
            fields.SetVector3d("normal", m_normal);
            fields.SetDouble("thickness", m_thickness);
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_center = fields.GetPoint3d("center");
            m_radius = fields.GetDouble("radius");
            m_normal = fields.GetVector3d("normal", Vector3d.ZAxis);
            m_thickness = fields.GetDouble("thickness");
        }

        public Point3d Center
        {
            get => m_center;
            set
            {
                NoteModified();
                m_center = value;
            }
        }

        public double Radius
        {
            get => m_radius;
            set
            {
                if (value <= 0) throw Database.Error(ErrorStatus.InvalidInput, "The radius must be positive.");
                NoteModified();
                m_radius = value;
            }
        }

        public double Diameter
        {
            get => 2 * m_radius;
            set => Radius = value / 2;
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

        internal override Vector3d PlaneNormal => m_normal;

        internal override bool IsClosedCurve => true;

        internal override List<Seg> GetSegs()
        {
            Vector3d ax = Vector3d.XAxis, ay = Vector3d.YAxis;
            if (!Ocs.IsWorldZ(m_normal)) Ocs.Axes(m_normal, out ax, out ay);
            return new List<Seg> { Seg.Arc(m_center, m_radius, ax, ay, 0, 2 * Math.PI) };
        }

        public override double EndParam => 2 * Math.PI;

        internal override double ParamOf(List<Seg> segs, int index, double t) => t * 2 * Math.PI;

        internal override void PieceOf(List<Seg> segs, double param, out int index, out double t)
        {
            index = 0;
            t = param / (2 * Math.PI);
        }

        internal override void TransformCore(Matrix3d transform)
        {
            m_center = m_center.TransformBy(transform);
            m_normal = m_normal.TransformBy(transform).GetNormal();
            m_radius *= ScaleOf(transform);
            m_thickness *= ScaleOf(transform);
        }

        internal override Curve PieceFrom(List<Seg> pieces, bool closed)
        {
            if (pieces.Count == 1 && pieces[0].IsArc) return Arc.FromSeg(pieces[0], m_normal);
            return base.PieceFrom(pieces, closed);
        }

        internal override List<Curve> OffsetCore(double offsetDist)
        {
            double r = m_radius + offsetDist;
            if (r <= 0) throw Database.Error(ErrorStatus.InvalidInput, "The offset makes no circle.");
            var c = new Circle(m_center, m_normal, r);
            c.SetPropertiesFrom(this);
            return new List<Curve> { c };
        }

        internal override List<Entity> ExplodeCore() => null;
    }

    public partial class Ellipse : Curve
    {
        private Point3d m_center;
        private Vector3d m_normal = Vector3d.ZAxis;
        private Vector3d m_majorAxis = Vector3d.XAxis;
        private double m_radiusRatio = 1.0;
        private double m_startAngle, m_endAngle = 2 * Math.PI;

        // Pieces a full ellipse is measured by.
        private const int Pieces = 256;

        public Ellipse() { }

        /// <summary>An ellipse; equal start and end angles give the whole ellipse.</summary>
        public Ellipse(Point3d center, Vector3d unitNormal, Vector3d majorAxis, double radiusRatio, double startAngle, double endAngle)
        {
            if (radiusRatio <= 0 || radiusRatio > 1) throw Database.Error(ErrorStatus.InvalidInput, "The radius ratio must be in (0, 1].");
            m_center = center;
            m_normal = unitNormal.GetNormal();
            m_majorAxis = majorAxis;
            m_radiusRatio = radiusRatio;
            m_startAngle = startAngle;
            m_endAngle = Math.Abs(endAngle - startAngle) < 1e-12 ? startAngle + 2 * Math.PI : endAngle;
            if (m_endAngle < m_startAngle) m_endAngle += 2 * Math.PI;
        }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetPoint3d("center", m_center);
            fields.SetVector3d("normal", m_normal);
            fields.SetVector3d("majorAxis", m_majorAxis);
            fields.SetDouble("radiusRatio", m_radiusRatio);
            fields.SetDouble("startAngle", m_startAngle);
            fields.SetDouble("endAngle", m_endAngle);
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_center = fields.GetPoint3d("center");
            m_normal = fields.GetVector3d("normal", Vector3d.ZAxis);
            m_majorAxis = fields.GetVector3d("majorAxis", Vector3d.XAxis);
            m_radiusRatio = fields.GetDouble("radiusRatio", 1.0);
            m_startAngle = fields.GetDouble("startAngle");
            m_endAngle = fields.GetDouble("endAngle", 2 * Math.PI);
        }

        internal Vector3d MinorAxis => m_normal.CrossProduct(m_majorAxis).GetNormal() * (m_majorAxis.Length * m_radiusRatio);

        internal override Vector3d PlaneNormal => m_normal;

        internal override bool IsClosedCurve => Math.Abs(m_endAngle - m_startAngle - 2 * Math.PI) < 1e-9;

        private Point3d PointAtAngle(double a) => m_center + m_majorAxis * Math.Cos(a) + MinorAxis * Math.Sin(a);

        public override double StartParam => m_startAngle;

        public override double EndParam => m_endAngle;

        // Straight pieces at equal angle steps (parameter = angle).
        internal override List<Seg> GetSegs()
        {
            // Lengths, points and intersections here come from 256 straight chords, so they only
            // approximate the curve, unlike the CAD system, which works on the true ellipse.
            var segs = new List<Seg>();
            double step = (m_endAngle - m_startAngle) / Pieces;
            for (int i = 0; i < Pieces; i++)
                segs.Add(Seg.Line(PointAtAngle(m_startAngle + i * step), PointAtAngle(m_startAngle + (i + 1) * step)));
            return segs;
        }

        internal override double ParamOf(List<Seg> segs, int index, double t) => m_startAngle + (index + t) * (m_endAngle - m_startAngle) / Pieces;

        internal override void PieceOf(List<Seg> segs, double param, out int index, out double t)
        {
            double u = (param - m_startAngle) / (m_endAngle - m_startAngle) * Pieces;
            base.PieceOf(segs, u, out index, out t);
        }

        internal override void TransformCore(Matrix3d transform)
        {
            m_center = m_center.TransformBy(transform);
            m_majorAxis = m_majorAxis.TransformBy(transform);
            m_normal = m_normal.TransformBy(transform).GetNormal();
        }

        internal override List<Entity> ExplodeCore() => null;
    }

    public partial class DBPoint : Entity
    {
        private Point3d m_position;
        private Vector3d m_normal = Vector3d.ZAxis;
        private double m_thickness;

        public DBPoint() { }

        public DBPoint(Point3d position) { m_position = position; }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetPoint3d("position", m_position);
            fields.SetVector3d("normal", m_normal);
            fields.SetDouble("thickness", m_thickness);
                    }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_position = fields.GetPoint3d("position");
            m_normal = fields.GetVector3d("normal", Vector3d.ZAxis);
            m_thickness = fields.GetDouble("thickness");
        }

        public Point3d Position
        {
            get => m_position;
            set
            {
                NoteModified();
                m_position = value;
            }
        }

        public double Thickness
        {
            get => m_thickness;
            set
            {
                NoteModified();
                m_thickness = value;
            }
        }

        internal override void TransformCore(Matrix3d transform)
        {
            m_position = m_position.TransformBy(transform);
            m_normal = m_normal.TransformBy(transform).GetNormal();
        }

        internal override Extents3d? ComputeExtents() => new Extents3d(m_position, m_position);
    }
}
