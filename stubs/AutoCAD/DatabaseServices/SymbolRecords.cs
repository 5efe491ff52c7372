// Stand-in for the CAD system's .NET API: the records of the layer, linetype, text style and view tables.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A layer: colour, linetype, lineweight and a description.</summary>
    public partial class LayerTableRecord : SymbolTableRecord
    {
        // Where the CAD keeps a layer's description: XData of this application (an empty string, then the text).
        internal const string DescriptionApplication = "AcAecLayerStandard";

        private Color m_color;
        private LineWeight m_lineWeight = LineWeight.ByLineWeightDefault;
        private ObjectId m_linetype;
        private bool m_isOff;
        private bool m_isFrozen;
        private bool m_isHidden;

        public LayerTableRecord() { }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetColor("color", Color);
            fields.SetEnum("lineWeight", m_lineWeight);
            fields.SetId("linetype", m_linetype);
            fields.SetBool("off", m_isOff);
            fields.SetBool("frozen", m_isFrozen);
            fields.SetBool("hidden", m_isHidden);
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_color = fields.Has("color") ? fields.GetColor("color") : null;
            m_lineWeight = fields.GetEnum("lineWeight", LineWeight.ByLineWeightDefault);
            m_linetype = fields.GetId("linetype");
            m_isOff = fields.GetBool("off");
            m_isFrozen = fields.GetBool("frozen");
            m_isHidden = fields.GetBool("hidden");
        }

        /// <summary>The layer is turned off (its entities are not shown).</summary>
        public bool IsOff
        {
            get => m_isOff;
            set { NoteModified(); m_isOff = value; }
        }

        /// <summary>The layer is frozen (its entities are not shown nor regenerated).</summary>
        public bool IsFrozen
        {
            get => m_isFrozen;
        }

        /// <summary>The layer is hidden from the layer lists.</summary>
        public bool IsHidden
        {
            get => m_isHidden;
        }

        /// <summary>Colour of the layer (white, 7, when never set).</summary>
        public Color Color
        {
            get => m_color ?? Color.FromColorIndex(ColorMethod.ByAci, 7);
            set { NoteModified(); m_color = value; }
        }

        public LineWeight LineWeight
        {
            get => m_lineWeight;
            set { NoteModified(); m_lineWeight = value; }
        }

        /// <summary>Linetype of the layer (Continuous of the drawing when never set).</summary>
        public ObjectId LinetypeObjectId
        {
            get
            {
                if (!m_linetype.IsNull || Database == null) return m_linetype;
                var linetypes = Database.LinetypeTableId.Target as LinetypeTable;
                return linetypes != null && linetypes.Has("Continuous") ? linetypes["Continuous"] : ObjectId.Null;
            }
            set { NoteModified(); m_linetype = value; }
        }

        /// <summary>
        /// The layer's description, kept as XData of AcAecLayerStandard, so the layer must be in a drawing
        /// before it is set.
        /// </summary>
        public string Description
        {
            get
            {
                ResultBuffer rb = GetXDataForApplication(DescriptionApplication);
                if (rb == null) return "";
                TypedValue[] values = rb.AsArray();
                return values.Length > 2 ? Convert.ToString(values[2].Value) : "";
            }
            set
            {
                if (Database == null) throw Database.Error(ErrorStatus.NotInDatabase, "Add the layer to the drawing before setting its description.");
                Database.RegisterApplication(DescriptionApplication);
                XData = string.IsNullOrEmpty(value)
                    ? new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, DescriptionApplication))
                    : new ResultBuffer(
                        new TypedValue((int)DxfCode.ExtendedDataRegAppName, DescriptionApplication),
                        new TypedValue((int)DxfCode.ExtendedDataAsciiString, ""),
                        new TypedValue((int)DxfCode.ExtendedDataAsciiString, value));
            }
        }
    }

    /// <summary>A linetype: description and dash pattern (dash lengths: positive dash, negative gap, 0 dot).</summary>
    public partial class LinetypeTableRecord : SymbolTableRecord
    {
        private string m_asciiDescription = "";
        private List<double> m_dashes = new List<double>();

        public LinetypeTableRecord() { }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetString("description", m_asciiDescription);
            fields.SetDoubles("dashes", m_dashes);
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_asciiDescription = fields.GetString("description", "");
            m_dashes = fields.GetDoubles("dashes").ToList();
        }

        internal string AsciiDescription
        {
            get => m_asciiDescription;
            set { NoteModified(); m_asciiDescription = value ?? ""; }
        }

        /// <summary>The dash pattern (read from a .lin file).</summary>
        internal List<double> Dashes
        {
            get => m_dashes;
            set { NoteModified(); m_dashes = value ?? new List<double>(); }
        }
    }

    /// <summary>A text style: font file, fixed height (0 = chosen per text) and width factor.</summary>
    public partial class TextStyleTableRecord : SymbolTableRecord
    {
        private string m_fileName = "";
        private double m_textSize;
        private double m_xScale = 1.0;

        public TextStyleTableRecord() { }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetString("fileName", m_fileName);
            fields.SetDouble("textSize", m_textSize);
            fields.SetDouble("xScale", m_xScale);
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_fileName = fields.GetString("fileName", "");
            m_textSize = fields.GetDouble("textSize");
            m_xScale = fields.GetDouble("xScale", 1.0);
        }

        public string FileName
        {
            get => m_fileName;
            set { NoteModified(); m_fileName = value ?? ""; }
        }

        public double TextSize
        {
            get => m_textSize;
            set { NoteModified(); m_textSize = value; }
        }

        public double XScale
        {
            get => m_xScale;
            set { NoteModified(); m_xScale = value; }
        }
    }

    /// <summary>A view: centre and size in the view plane, target point, direction and twist.</summary>
    public partial class ViewTableRecord : SymbolTableRecord
    {
        private Point2d m_centerPoint;
        private double m_height = 1.0;
        private double m_width = 1.0;
        private Point3d m_target;
        private Vector3d m_viewDirection = new Vector3d(0, 0, 1);
        private double m_viewTwist;

        public ViewTableRecord() { }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetPoint2d("center", m_centerPoint);
            fields.SetDouble("height", m_height);
            fields.SetDouble("width", m_width);
            fields.SetPoint3d("target", m_target);
            fields.SetVector3d("direction", m_viewDirection);
            fields.SetDouble("twist", m_viewTwist);
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_centerPoint = fields.GetPoint2d("center");
            m_height = fields.GetDouble("height", 1.0);
            m_width = fields.GetDouble("width", 1.0);
            m_target = fields.GetPoint3d("target");
            m_viewDirection = fields.GetVector3d("direction", new Vector3d(0, 0, 1));
            m_viewTwist = fields.GetDouble("twist");
        }

        /// <summary>Centre of the view in the view plane (DCS).</summary>
        public Point2d CenterPoint
        {
            get => m_centerPoint;
            set { NoteModified(); m_centerPoint = value; }
        }

        public double Height
        {
            get => m_height;
            set { NoteModified(); m_height = value; }
        }

        public double Width
        {
            get => m_width;
            set { NoteModified(); m_width = value; }
        }

        public Point3d Target
        {
            get => m_target;
            set { NoteModified(); m_target = value; }
        }

        public Vector3d ViewDirection
        {
            get => m_viewDirection;
            set { NoteModified(); m_viewDirection = value; }
        }

        /// <summary>Twist angle of the view (radians).</summary>
        public double ViewTwist
        {
            get => m_viewTwist;
            set { NoteModified(); m_viewTwist = value; }
        }
    }
}
