// Stand-in for the CAD system's .NET API: paper space viewports (Viewport): a window on a layout that shows
// model space around ViewCenter at CustomScale (paper units per model unit).
using System;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Viewport : Entity
    {
        private Point3d m_centerPoint;
        private double m_width = 10.0, m_height = 10.0;
        private Point2d m_viewCenter;
        private double m_customScale = 1.0;
        private bool m_locked;
        private bool m_on = true;

        public Viewport() { }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetPoint3d("centerPoint", m_centerPoint);
            fields.SetDouble("width", m_width);
            fields.SetDouble("height", m_height);
            fields.SetPoint2d("viewCenter", m_viewCenter);
            fields.SetDouble("customScale", m_customScale);
            fields.SetBool("locked", m_locked);
            fields.SetBool("on", m_on);
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_centerPoint = fields.GetPoint3d("centerPoint");
            m_width = fields.GetDouble("width", 10.0);
            m_height = fields.GetDouble("height", 10.0);
            m_viewCenter = fields.GetPoint2d("viewCenter");
            m_customScale = fields.GetDouble("customScale", 1.0);
            m_locked = fields.GetBool("locked");
            m_on = fields.GetBool("on", true);
        }

        /// <summary>The model space point shown at the viewport's centre.</summary>
        public Point2d ViewCenter
        {
            get => m_viewCenter;
            set
            {
                NoteModified();
                m_viewCenter = value;
            }
        }

        /// <summary>Paper units per model unit.</summary>
        public double CustomScale
        {
            get => m_customScale;
            set
            {
                if (value <= 0) throw Database.Error(Runtime.ErrorStatus.InvalidInput, "The scale must be positive.");
                NoteModified();
                m_customScale = value;
            }
        }

        /// <summary>A locked viewport keeps its view (zooming inside it is refused).</summary>
        public bool Locked
        {
            get => m_locked;
            set
            {
                NoteModified();
                m_locked = value;
            }
        }

        internal override Extents3d? ComputeExtents()
        {
            var half = new Vector3d(m_width / 2, m_height / 2, 0);
            return new Extents3d(m_centerPoint - half, m_centerPoint + half);
        }

        internal override void TransformCore(Matrix3d transform)
        {
            double scale = ScaleOf(transform);
            m_centerPoint = m_centerPoint.TransformBy(transform);
            m_width *= scale;
            m_height *= scale;
            m_customScale *= scale;
        }
    }
}
