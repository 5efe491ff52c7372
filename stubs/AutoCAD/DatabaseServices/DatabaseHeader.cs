// Stand-in for the CAD system's .NET API: the header values of a drawing (its system variables).
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Colors;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Database
    {
        // The header values by system variable name (upper case); a missing name has its default.
        private readonly Dictionary<string, object> m_header = new Dictionary<string, object>();
        internal ObjectId m_currentLayoutId;

        private T GetHeader<T>(string name, T defaultValue) =>
            m_header.TryGetValue(name, out object v) && v is T t ? t : defaultValue;

        private void SetHeader(string name, object value)
        {
            m_header[name] = value;
            m_modified = true;
        }

        /// <summary>Current layer.</summary>
        public ObjectId Clayer
        {
            get => GetHeader("CLAYER", ObjectId.Null);
            set => SetHeader("CLAYER", value);
        }

        /// <summary>Current linetype of new objects.</summary>
        public ObjectId Celtype
        {
            get => GetHeader("CELTYPE", ObjectId.Null);
            set => SetHeader("CELTYPE", value);
        }

        /// <summary>Current text style.</summary>
        public ObjectId Textstyle
        {
            get => GetHeader("TEXTSTYLE", ObjectId.Null);
            set => SetHeader("TEXTSTYLE", value);
        }

        /// <summary>Current multiline style.</summary>
        public ObjectId CmlstyleID
        {
            get => GetHeader("CMLSTYLE", ObjectId.Null);
            set => SetHeader("CMLSTYLE", value);
        }

        /// <summary>Global linetype scale.</summary>
        public double Ltscale
        {
            get => GetHeader("LTSCALE", 1.0);
            set => SetHeader("LTSCALE", value);
        }

        /// <summary>Linetype scale of new objects.</summary>
        public double Celtscale
        {
            get => GetHeader("CELTSCALE", 1.0);
            set => SetHeader("CELTSCALE", value);
        }

        /// <summary>Scale of new multilines.</summary>
        public double Cmlscale
        {
            get => GetHeader("CMLSCALE", 1.0);
            set => SetHeader("CMLSCALE", value);
        }

        /// <summary>Justification of new multilines (0 top, 1 zero, 2 bottom).</summary>
        public int Cmljust
        {
            get => GetHeader("CMLJUST", 0);
            set => SetHeader("CMLJUST", value);
        }

        /// <summary>Elevation of new objects.</summary>
        public double Elevation
        {
            get => GetHeader("ELEVATION", 0.0);
            set => SetHeader("ELEVATION", value);
        }

        /// <summary>Thickness of new objects.</summary>
        public double Thickness
        {
            get => GetHeader("THICKNESS", 0.0);
            set => SetHeader("THICKNESS", value);
        }

        /// <summary>Width of new polylines.</summary>
        public double Plinewid
        {
            get => GetHeader("PLINEWID", 0.0);
            set => SetHeader("PLINEWID", value);
        }

        /// <summary>Decimal places of linear units.</summary>
        public int Luprec
        {
            get => GetHeader("LUPREC", 4);
            set => SetHeader("LUPREC", value);
        }

        /// <summary>Lineweight of new objects.</summary>
        public LineWeight Celweight
        {
            get => GetHeader("CELWEIGHT", LineWeight.ByLayer);
            set => SetHeader("CELWEIGHT", value);
        }

        /// <summary>Colour of new objects (ByLayer when never set).</summary>
        public Color Cecolor
        {
            get => GetHeader<Color>("CECOLOR", null) ?? Color.FromColorIndex(ColorMethod.ByAci, 256);
            set => SetHeader("CECOLOR", value);
        }

        /// <summary>Transparency of new objects (ByLayer when never set).</summary>
        public Transparency Cetransparency
        {
            get => GetHeader("CETRANSPARENCY", new Transparency(TransparencyMethod.ByLayer));
            set => SetHeader("CETRANSPARENCY", value);
        }

        /// <summary>True while the model layout is current.</summary>
        public bool TileMode
        {
            get
            {
                var layout = m_currentLayoutId.Target as Layout;
                return layout == null || layout.ModelType;
            }
        }

        /// <summary>The overall viewport of the current paper space layout (ObjectId.Null when it has none).</summary>
        public ObjectId PaperSpaceVportId
        {
            get
            {
                var layout = m_currentLayoutId.Target as Layout;
                if (layout == null || layout.ModelType) return ObjectId.Null;
                return layout.OverallViewportId;
            }
        }

        /// <summary>The block of the current layout: model space, or the current paper space.</summary>
        public ObjectId CurrentSpaceId
        {
            get
            {
                var layout = m_currentLayoutId.Target as Layout;
                if (layout != null && !layout.IsErased && !layout.BlockTableRecordId.IsNull) return layout.BlockTableRecordId;
                var blocks = m_blockTableId.Target as BlockTable;
                return blocks != null && blocks.Has(BlockTableRecord.ModelSpace) ? blocks[BlockTableRecord.ModelSpace] : ObjectId.Null;
            }
        }

        /// <summary>The header values as text (names in upper case), for the drawing file.</summary>
        internal void SaveHeader(DrawingFields fields)
        {
            fields.SetId("currentLayout", m_currentLayoutId);
            fields.SetId("CLAYER", Clayer);
            fields.SetId("CELTYPE", Celtype);
            fields.SetId("TEXTSTYLE", Textstyle);
            fields.SetId("CMLSTYLE", CmlstyleID);
            fields.SetDouble("LTSCALE", Ltscale);
            fields.SetDouble("CELTSCALE", Celtscale);
            fields.SetDouble("CMLSCALE", Cmlscale);
            fields.SetInt("CMLJUST", Cmljust);
            fields.SetDouble("ELEVATION", Elevation);
            fields.SetDouble("THICKNESS", Thickness);
            fields.SetDouble("PLINEWID", Plinewid);
            fields.SetInt("LUPREC", Luprec);
            fields.SetEnum("CELWEIGHT", Celweight);
            if (m_header.ContainsKey("CECOLOR")) fields.SetColor("CECOLOR", Cecolor);
            if (m_header.ContainsKey("CETRANSPARENCY")) fields.SetTransparency("CETRANSPARENCY", Cetransparency);
        }

        internal void LoadHeader(DrawingFields fields)
        {
            m_currentLayoutId = fields.GetId("currentLayout");
            Clayer = fields.GetId("CLAYER");
            Celtype = fields.GetId("CELTYPE");
            Textstyle = fields.GetId("TEXTSTYLE");
            CmlstyleID = fields.GetId("CMLSTYLE");
            Ltscale = fields.GetDouble("LTSCALE", 1.0);
            Celtscale = fields.GetDouble("CELTSCALE", 1.0);
            Cmlscale = fields.GetDouble("CMLSCALE", 1.0);
            Cmljust = fields.GetInt("CMLJUST", 0);
            Elevation = fields.GetDouble("ELEVATION", 0.0);
            Thickness = fields.GetDouble("THICKNESS", 0.0);
            Plinewid = fields.GetDouble("PLINEWID", 0.0);
            Luprec = fields.GetInt("LUPREC", 4);
            Celweight = fields.GetEnum("CELWEIGHT", LineWeight.ByLayer);
            if (fields.Has("CECOLOR")) Cecolor = fields.GetColor("CECOLOR");
            if (fields.Has("CETRANSPARENCY")) Cetransparency = fields.GetTransparency("CETRANSPARENCY");
        }
    }
}
