// Stand-in for the CAD system's .NET API: raster images (RasterImage) and their image definitions
// (RasterImageDef, kept in the named objects dictionary's ACAD_IMAGE_DICT).
// Loading an image reads only its pixel size from the file header (PNG, JPEG, BMP, TIFF, GIF).
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Units of length (image resolution ...).</summary>
    public enum Unit
    {
        None = 0,
        Millimeter = 1,
        Centimeter = 2,
        Meter = 3,
        Kilometer = 4,
        Inch = 5,
        Foot = 6,
        Yard = 7,
        Mile = 8,
        Microinches = 9,
        Mils = 10
    }

    /// <summary>An image file used by raster images.</summary>
    public partial class RasterImageDef : DBObject
    {
        internal const string ImageDictionaryName = "ACAD_IMAGE_DICT";

        private string m_sourceFileName = "";
        private bool m_loaded;
        private Vector2d m_size;
        private Unit m_resolutionUnits = Unit.None;
        private Vector2d m_resolutionMMPerPixel = new Vector2d(1, 1);

        public RasterImageDef() { }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetString("sourceFileName", m_sourceFileName);
            fields.SetDoubles("size", new[] { m_size.X, m_size.Y });
            fields.SetEnum("resolutionUnits", m_resolutionUnits);
            fields.SetDoubles("resolutionMMPerPixel", new[] { m_resolutionMMPerPixel.X, m_resolutionMMPerPixel.Y });
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_sourceFileName = fields.GetString("sourceFileName", "");
            double[] s = fields.GetDoubles("size");
            m_size = s.Length >= 2 ? new Vector2d(s[0], s[1]) : new Vector2d(0, 0);
            m_resolutionUnits = fields.GetEnum("resolutionUnits", Unit.None);
            double[] r = fields.GetDoubles("resolutionMMPerPixel");
            m_resolutionMMPerPixel = r.Length >= 2 ? new Vector2d(r[0], r[1]) : new Vector2d(1, 1);
        }

        /// <summary>The image dictionary of a drawing (ObjectId.Null when it has none).</summary>
        public static ObjectId GetImageDictionary(Database database)
        {
            var nod = database?.NamedObjectsDictionaryId.Target as DBDictionary;
            return nod != null && nod.Contains(ImageDictionaryName) ? nod.GetAt(ImageDictionaryName) : ObjectId.Null;
        }

        /// <summary>Makes the image dictionary of a drawing (or gives the one it has).</summary>
        public static ObjectId CreateImageDictionary(Database database)
        {
            ObjectId existing = GetImageDictionary(database);
            if (!existing.IsNull) return existing;
            var nod = database?.NamedObjectsDictionaryId.Target as DBDictionary;
            if (nod == null) throw Database.Error(ErrorStatus.NullObjectId, "The drawing has no named objects dictionary.");
            return nod.SetAt(ImageDictionaryName, new DBDictionary());
        }

        public string SourceFileName
        {
            get => m_sourceFileName;
            set
            {
                NoteModified();
                m_sourceFileName = value ?? "";
                m_loaded = false;
            }
        }

        public bool IsLoaded => m_loaded;

        /// <summary>Reads the image (its pixel size); throws FileNotFound when the file is missing.</summary>
        public void Load()
        {
            string path = m_sourceFileName;
            if (!File.Exists(path)) throw Database.Error(ErrorStatus.FileNotFound, path);
            int[] size = ImageHeader.PixelSize(path);
            NoteModified();
            m_size = new Vector2d(size[0], size[1]);
            // A file whose header matches none of the formats checked still counts as loaded here,
            // with a size of 0 by 0, whereas AutoCAD's Load fails on a file it cannot read as an
            // image.
            m_loaded = true;
        }

        public Unit ResolutionUnits
        {
            get => m_resolutionUnits;
            set
            {
                NoteModified();
                m_resolutionUnits = value;
            }
        }

        public Vector2d ResolutionMMPerPixel
        {
            get => m_resolutionMMPerPixel;
            set
            {
                NoteModified();
                m_resolutionMMPerPixel = value;
            }
        }
    }

    /// <summary>An image placed in the drawing: its lower left corner and the vectors of its bottom and left edges.</summary>
    public partial class RasterImage : Entity
    {
        private ObjectId m_imageDefId;
        private Point3d m_origin;
        private Vector3d m_u = new Vector3d(1, 0, 0), m_v = new Vector3d(0, 1, 0);
        private bool m_imageTransparency;
        private bool m_showImage = true;

        public RasterImage() { }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetId("imageDef", m_imageDefId);
            fields.SetPoint3d("origin", m_origin);
            fields.SetVector3d("u", m_u);
            fields.SetVector3d("v", m_v);
            fields.SetBool("imageTransparency", m_imageTransparency);
            fields.SetBool("showImage", m_showImage);
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_imageDefId = fields.GetId("imageDef");
            m_origin = fields.GetPoint3d("origin");
            m_u = fields.GetVector3d("u", new Vector3d(1, 0, 0));
            m_v = fields.GetVector3d("v", new Vector3d(0, 1, 0));
            m_imageTransparency = fields.GetBool("imageTransparency");
            m_showImage = fields.GetBool("showImage", true);
        }

        /// <summary>Lets images follow changes of their definitions (the stand-in has no reactors: nothing to do).</summary>
        public static void EnableReactors(bool enable) { }

        public ObjectId ImageDefId
        {
            get => m_imageDefId;
            set
            {
                NoteModified();
                m_imageDefId = value;
            }
        }

        /// <summary>Links the image to its definition (the image must be in a drawing).</summary>
        public void AssociateRasterDef(RasterImageDef imageDef)
        {
            if (imageDef == null) throw Database.Error(ErrorStatus.NullObjectPointer, "No image definition.");
            if (Database == null) throw Database.Error(ErrorStatus.NotInDatabase, "The image is not in a drawing.");
            NoteModified();
            m_imageDefId = imageDef.ObjectId;
        }

        /// <summary>Lower left corner (Origin), bottom edge (Xaxis) and left edge (Yaxis).</summary>
        public CoordinateSystem3d Orientation
        {
            get => new CoordinateSystem3d(m_origin, m_u, m_v);
            set
            {
                NoteModified();
                m_origin = value.Origin;
                m_u = value.Xaxis;
                m_v = value.Yaxis;
            }
        }

        public bool ImageTransparency
        {
            get => m_imageTransparency;
            set
            {
                NoteModified();
                m_imageTransparency = value;
            }
        }

        public bool ShowImage
        {
            get => m_showImage;
            set
            {
                NoteModified();
                m_showImage = value;
            }
        }

        public double Width => m_u.Length;

        internal override Extents3d? ComputeExtents() =>
            ExtentsOf(new[] { m_origin, m_origin + m_u, m_origin + m_u + m_v, m_origin + m_v });

        internal override void TransformCore(Matrix3d transform)
        {
            m_origin = m_origin.TransformBy(transform);
            m_u = m_u.TransformBy(transform);
            m_v = m_v.TransformBy(transform);
        }
    }

    /// <summary>Reads the pixel size from an image file's header.</summary>
    internal static class ImageHeader
    {
        public static int[] PixelSize(string path)
        {
            byte[] b;
            using (var fs = File.OpenRead(path))
            {
                int n = (int)Math.Min(fs.Length, 1 << 20);
                b = new byte[n];
                int read = 0;
                while (read < n)
                {
                    int r = fs.Read(b, read, n - read);
                    if (r <= 0) break;
                    read += r;
                }
            }
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                return new[] { Be32(b, 16), Be32(b, 20) };
            if (b.Length >= 10 && b[0] == 'G' && b[1] == 'I' && b[2] == 'F')
                return new[] { b[6] | b[7] << 8, b[8] | b[9] << 8 };
            if (b.Length >= 26 && b[0] == 'B' && b[1] == 'M')
                return new[] { Le32(b, 18), Math.Abs(Le32(b, 22)) };
            if (b.Length >= 4 && b[0] == 0xFF && b[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < b.Length)
                {
                    if (b[i] != 0xFF)
                    {
                        i++;
                        continue;
                    }
                    byte marker = b[i + 1];
                    int len = b[i + 2] << 8 | b[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                        return new[] { b[i + 7] << 8 | b[i + 8], b[i + 5] << 8 | b[i + 6] };
                    i += 2 + len;
                }
            }
            if (b.Length >= 8 && ((b[0] == 'I' && b[1] == 'I') || (b[0] == 'M' && b[1] == 'M')))
            {
                bool le = b[0] == 'I';
                int ifd = Read32(b, 4, le);
                int count = Read16(b, ifd, le);
                int w = 0, h = 0;
                for (int k = 0; k < count; k++)
                {
                    int e = ifd + 2 + k * 12;
                    if (e + 12 > b.Length) break;
                    int tag = Read16(b, e, le), type = Read16(b, e + 2, le);
                    int value = type == 3 ? Read16(b, e + 8, le) : Read32(b, e + 8, le);
                    if (tag == 256) w = value;
                    if (tag == 257) h = value;
                }
                return new[] { w, h };
            }
            return new[] { 0, 0 };
        }

        private static int Be32(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
        private static int Le32(byte[] b, int i) => b[i] | b[i + 1] << 8 | b[i + 2] << 16 | b[i + 3] << 24;
        private static int Read16(byte[] b, int i, bool le) => le ? b[i] | b[i + 1] << 8 : b[i] << 8 | b[i + 1];
        private static int Read32(byte[] b, int i, bool le) => le ? Le32(b, i) : Be32(b, i);
    }
}
