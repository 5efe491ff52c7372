// Stand-in for the CAD system's .NET API: single-line text (DBText), attributes (AttributeDefinition,
// AttributeReference) and multiline text (MText).
// Text size: the stand-in has no fonts; a character is taken as 0.6 x height x width factor wide (a line of
// MText as wide as its longest paragraph), which places justified text and gives its extents.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum TextHorizontalMode
    {
        TextLeft = 0,
        TextCenter = 1,
        TextRight = 2,
        TextAlign = 3,
        TextMid = 4,
        TextFit = 5
    }

    public enum TextVerticalMode
    {
        TextBase = 0,
        TextBottom = 1,
        TextVerticalMid = 2,
        TextTop = 3
    }

    /// <summary>Where text hangs from its anchor point.</summary>
    public enum AttachmentPoint
    {
        TopLeft = 1,
        TopCenter = 2,
        TopRight = 3,
        MiddleLeft = 4,
        MiddleCenter = 5,
        MiddleRight = 6,
        BottomLeft = 7,
        BottomCenter = 8,
        BottomRight = 9,
        BaseLeft = 10,
        BaseCenter = 11,
        BaseRight = 12,
        BaseAlign = 13,
        BottomAlign = 14,
        MiddleAlign = 15,
        TopAlign = 16,
        BaseFit = 17,
        BottomFit = 18,
        MiddleFit = 19,
        TopFit = 20,
        BaseMid = 21,
        BottomMid = 22,
        MiddleMid = 23,
        TopMid = 24
    }

    /// <summary>Whether an object scales with the annotation scale.</summary>
    public enum AnnotativeStates
    {
        NotApplicable = 0,
        False = 1,
        True = 2
    }

    public partial class DBText : Entity
    {
        /// <summary>Width of a character per unit of height (the stand-in has no font metrics).</summary>
        internal const double CharWidth = 0.6;

        private string m_text = "";
        private Point3d m_position;
        private Point3d m_alignment;
        private double m_height = 0.2;
        private double m_widthFactor = 1.0;
        private double m_rotation;
        private double m_oblique;
        private double m_thickness;
        private Vector3d m_normal = Vector3d.ZAxis;
        private TextHorizontalMode m_horizontal = TextHorizontalMode.TextLeft;
        private TextVerticalMode m_vertical = TextVerticalMode.TextBase;
        private ObjectId m_textStyleId;
        private AnnotativeStates m_annotative = AnnotativeStates.False;
        private bool m_mirroredInX;

        public DBText() { }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetString("text", m_text);
            fields.SetPoint3d("position", m_position);
            fields.SetPoint3d("alignmentPoint", m_alignment);
            fields.SetDouble("height", m_height);
            fields.SetDouble("widthFactor", m_widthFactor);
            fields.SetDouble("rotation", m_rotation);
            fields.SetDouble("oblique", m_oblique);
            fields.SetDouble("thickness", m_thickness);
            fields.SetVector3d("normal", m_normal);
            fields.SetEnum("horizontalMode", m_horizontal);
            fields.SetEnum("verticalMode", m_vertical);
            fields.SetId("textStyle", m_textStyleId);
            fields.SetEnum("annotative", m_annotative);
            fields.SetBool("mirroredInX", m_mirroredInX);
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_text = fields.GetString("text", "");
            m_position = fields.GetPoint3d("position");
            m_alignment = fields.GetPoint3d("alignmentPoint", m_position);
            m_height = fields.GetDouble("height", 0.2);
            m_widthFactor = fields.GetDouble("widthFactor", 1.0);
            m_rotation = fields.GetDouble("rotation");
            m_oblique = fields.GetDouble("oblique");
            m_thickness = fields.GetDouble("thickness");
            m_normal = fields.GetVector3d("normal", Vector3d.ZAxis);
            m_horizontal = fields.GetEnum("horizontalMode", TextHorizontalMode.TextLeft);
            m_vertical = fields.GetEnum("verticalMode", TextVerticalMode.TextBase);
            m_textStyleId = fields.GetId("textStyle");
            m_annotative = fields.GetEnum("annotative", AnnotativeStates.False);
            m_mirroredInX = fields.GetBool("mirroredInX");
        }

        internal override void OnSetDatabaseDefaults(Database db)
        {
            if (!db.Textstyle.IsNull) m_textStyleId = db.Textstyle;
        }

        // ---- text and style ----

        public string TextString
        {
            get => m_text;
            set
            {
                NoteModified();
                m_text = value ?? "";
                AdjustAlignment();
            }
        }

        public ObjectId TextStyleId
        {
            get
            {
                if (m_textStyleId.IsNull)
                {
                    Database db = TablesDatabase;
                    if (db != null) return db.Textstyle;
                }
                return m_textStyleId;
            }
            set
            {
                NoteModified();
                m_textStyleId = value;
            }
        }

        /// <summary>The name of the text style.</summary>
        public string TextStyleName => (TextStyleId.Target as SymbolTableRecord)?.Name ?? "";

        public double Height
        {
            get => m_height;
            set
            {
                if (value <= 0) throw Database.Error(ErrorStatus.InvalidInput, "The text height must be positive.");
                NoteModified();
                m_height = value;
                AdjustAlignment();
            }
        }

        public double WidthFactor
        {
            get => m_widthFactor;
            set
            {
                if (value <= 0) throw Database.Error(ErrorStatus.InvalidInput, "The width factor must be positive.");
                NoteModified();
                m_widthFactor = value;
                AdjustAlignment();
            }
        }

        public double Rotation
        {
            get => m_rotation;
            set
            {
                NoteModified();
                m_rotation = NormalizeAngle(value);
                AdjustAlignment();
            }
        }

        /// <summary>Slant of the characters (radians).</summary>
        public double Oblique
        {
            get => m_oblique;
            set
            {
                NoteModified();
                m_oblique = value;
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

        public Vector3d Normal
        {
            get => m_normal;
        }

        public AnnotativeStates Annotative
        {
            get => m_annotative;
            set
            {
                NoteModified();
                m_annotative = value;
            }
        }

        // ---- placement ----

        /// <summary>True for left/baseline text, which is placed by Position alone.</summary>
        internal bool IsDefaultAlignment => m_horizontal == TextHorizontalMode.TextLeft && m_vertical == TextVerticalMode.TextBase;

        /// <summary>The insertion point (left end of the baseline).</summary>
        public Point3d Position
        {
            get => m_position;
            set
            {
                NoteModified();
                m_position = value;
                m_alignment = IsDefaultAlignment ? value : AlignmentFromPosition();
            }
        }

        /// <summary>The point the text is justified to (for text that is not left/baseline).</summary>
        public Point3d AlignmentPoint
        {
            get => m_alignment;
            set
            {
                NoteModified();
                m_alignment = value;
                AdjustAlignment();
            }
        }

        /// <summary>The justification (horizontal and vertical modes together).</summary>
        public AttachmentPoint Justify
        {
            get => ToAttachment(m_horizontal, m_vertical);
            set
            {
                NoteModified();
                FromAttachment(value, out m_horizontal, out m_vertical);
                AfterModeChange();
            }
        }

        // A new justification keeps the text where it is: the alignment point follows.
        private void AfterModeChange()
        {
            m_alignment = IsDefaultAlignment ? m_position : AlignmentFromPosition();
        }

        internal static AttachmentPoint ToAttachment(TextHorizontalMode h, TextVerticalMode v)
        {
            switch (h)
            {
                case TextHorizontalMode.TextAlign: return AttachmentPoint.BaseAlign;
                case TextHorizontalMode.TextFit: return AttachmentPoint.BaseFit;
                case TextHorizontalMode.TextMid: return AttachmentPoint.BaseMid;
            }
            int col = h == TextHorizontalMode.TextLeft ? 0 : h == TextHorizontalMode.TextCenter ? 1 : 2;
            switch (v)
            {
                case TextVerticalMode.TextTop: return (AttachmentPoint)(1 + col);
                case TextVerticalMode.TextVerticalMid: return (AttachmentPoint)(4 + col);
                case TextVerticalMode.TextBottom: return (AttachmentPoint)(7 + col);
                default: return (AttachmentPoint)(10 + col);
            }
        }

        internal static void FromAttachment(AttachmentPoint a, out TextHorizontalMode h, out TextVerticalMode v)
        {
            int n = (int)a;
            if (n >= 1 && n <= 12)
            {
                int col = (n - 1) % 3, row = (n - 1) / 3;
                h = col == 0 ? TextHorizontalMode.TextLeft : col == 1 ? TextHorizontalMode.TextCenter : TextHorizontalMode.TextRight;
                v = row == 0 ? TextVerticalMode.TextTop : row == 1 ? TextVerticalMode.TextVerticalMid : row == 2 ? TextVerticalMode.TextBottom : TextVerticalMode.TextBase;
                return;
            }
            // Align, fit and mid, on the base, bottom, middle or top line.
            int kind = (n - 13) / 4, line = (n - 13) % 4;
            h = kind == 0 ? TextHorizontalMode.TextAlign : kind == 1 ? TextHorizontalMode.TextFit : TextHorizontalMode.TextMid;
            v = line == 0 ? TextVerticalMode.TextBase : line == 1 ? TextVerticalMode.TextBottom : line == 2 ? TextVerticalMode.TextVerticalMid : TextVerticalMode.TextTop;
        }

        /// <summary>Width of the text string (see the note at the top of the file).</summary>
        internal double TextWidth => m_text.Length * CharWidth * m_height * m_widthFactor;

        // Offset of the alignment point from the insertion point, along and across the text.
        private void AnchorOffset(out double along, out double across)
        {
            double w = TextWidth;
            switch (m_horizontal)
            {
                case TextHorizontalMode.TextCenter:
                case TextHorizontalMode.TextMid: along = w / 2; break;
                case TextHorizontalMode.TextRight:
                // Aligned and fit text are placed here as plain right-justified text, with height
                // and width factor kept. In AutoCAD they stretch between Position and
                // AlignmentPoint: aligned text by changing its height, fit text by changing its
                // width.
                case TextHorizontalMode.TextAlign:
                case TextHorizontalMode.TextFit: along = w; break;
                default: along = 0; break;
            }
            switch (m_vertical)
            {
                case TextVerticalMode.TextTop: across = m_height; break;
                case TextVerticalMode.TextVerticalMid: across = m_height / 2; break;
                case TextVerticalMode.TextBottom: across = -m_height / 3; break;
                default: across = 0; break;
            }
            if (m_horizontal == TextHorizontalMode.TextMid && m_vertical == TextVerticalMode.TextBase) across = m_height / 2;
        }

        /// <summary>
        /// These directions are built in the world XY plane and ignore m_normal. AutoCAD measures a
        /// text's rotation in the plane of its normal, so in this stub text with a tilted normal is
        /// placed and measured as if it lay flat.
        /// </summary>
        private Vector3d Along => new Vector3d(Math.Cos(m_rotation), Math.Sin(m_rotation), 0);
        private Vector3d Across => new Vector3d(-Math.Sin(m_rotation), Math.Cos(m_rotation), 0);

        private Point3d AlignmentFromPosition()
        {
            AnchorOffset(out double along, out double across);
            return m_position + Along * along + Across * across;
        }

        /// <summary>
        /// AutoCAD recomputes the position of justified text only when AdjustAlignment(Database) is
        /// called or the object is closed. The setters of this stub call this at once after every
        /// change of text, height, width factor, rotation or alignment point.
        /// </summary>
        internal void AdjustAlignment()
        {
            if (IsDefaultAlignment)
            {
                m_alignment = m_position;
                return;
            }
            AnchorOffset(out double along, out double across);
            m_position = m_alignment - Along * along - Across * across;
        }

        // ---- geometry ----

        internal override void TransformCore(Matrix3d transform)
        {
            double scale = ScaleOf(transform);
            m_position = m_position.TransformBy(transform);
            m_alignment = m_alignment.TransformBy(transform);
            m_rotation = TransformAngle(m_rotation, transform);
            // A mirror mirrors the text (drawn backwards along its turned direction).
            if (Mirrors(transform)) m_mirroredInX = !m_mirroredInX;
            m_height *= scale;
            m_thickness *= scale;
            m_normal = m_normal.TransformBy(transform).GetNormal();
        }

        /// <summary>The four corners of the text's box (baseline up to the height).</summary>
        internal Point3d[] Corners()
        {
            double w = TextWidth;
            Point3d p = m_position;
            return new[] { p, p + Along * w, p + Along * w + Across * m_height, p + Across * m_height };
        }

        internal override Extents3d? ComputeExtents()
        {
            if (m_text.Length == 0) return new Extents3d(m_position, m_position);
            return ExtentsOf(Corners());
        }

        /// <summary>Copies the text values of another text (attribute definition to reference).</summary>
        internal void CopyTextFrom(DBText source)
        {
            SetPropertiesFrom(source);
            m_text = source.m_text;
            m_position = source.m_position;
            m_alignment = source.m_alignment;
            m_height = source.m_height;
            m_widthFactor = source.m_widthFactor;
            m_rotation = source.m_rotation;
            m_oblique = source.m_oblique;
            m_thickness = source.m_thickness;
            m_normal = source.m_normal;
            m_horizontal = source.m_horizontal;
            m_vertical = source.m_vertical;
            m_textStyleId = source.m_textStyleId;
            m_annotative = source.m_annotative;
            m_mirroredInX = source.m_mirroredInX;
        }
    }

    /// <summary>A named text field of a block definition.</summary>
    public partial class AttributeDefinition : DBText
    {
        private string m_tag = "";
        private string m_prompt = "";
        private bool m_invisible, m_constant, m_preset, m_verifiable, m_lockPosition;

        public AttributeDefinition() { }

        public AttributeDefinition(Point3d position, string value, string tag, string prompt, ObjectId style)
        {
            Position = position;
            TextString = value;
            Tag = tag;
            m_prompt = prompt ?? "";
            TextStyleId = style;
        }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetString("tag", m_tag);
            fields.SetString("prompt", m_prompt);
            fields.SetBool("invisible", m_invisible);
            fields.SetBool("constant", m_constant);
            fields.SetBool("preset", m_preset);
            fields.SetBool("verifiable", m_verifiable);
            fields.SetBool("lockPositionInBlock", m_lockPosition);
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_tag = fields.GetString("tag", "");
            m_prompt = fields.GetString("prompt", "");
            m_invisible = fields.GetBool("invisible");
            m_constant = fields.GetBool("constant");
            m_preset = fields.GetBool("preset");
            m_verifiable = fields.GetBool("verifiable");
            m_lockPosition = fields.GetBool("lockPositionInBlock");
        }

        /// <summary>The attribute's name (kept as given).</summary>
        public string Tag
        {
            get => m_tag;
            set
            {
                NoteModified();
                m_tag = value ?? "";
            }
        }

        public bool Invisible
        {
            get => m_invisible;
            set
            {
                NoteModified();
                m_invisible = value;
            }
        }

        /// <summary>The value is the same in every reference (no attribute reference is made).</summary>
        public bool Constant
        {
            get => m_constant;
            set
            {
                NoteModified();
                m_constant = value;
            }
        }

        public bool Preset
        {
            get => m_preset;
            set
            {
                NoteModified();
                m_preset = value;
            }
        }

        public bool Verifiable
        {
            get => m_verifiable;
            set
            {
                NoteModified();
                m_verifiable = value;
            }
        }

        public bool LockPositionInBlock
        {
            get => m_lockPosition;
            set
            {
                NoteModified();
                m_lockPosition = value;
            }
        }
    }

    /// <summary>The value of an attribute in one block reference (owned by the reference).</summary>
    public partial class AttributeReference : DBText
    {
        private string m_tag = "";
        private bool m_invisible, m_lockPosition;

        public AttributeReference() { }

        public AttributeReference(Point3d position, string text, string tag, ObjectId style)
        {
            Position = position;
            TextString = text;
            Tag = tag;
            TextStyleId = style;
        }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetString("tag", m_tag);
            fields.SetBool("invisible", m_invisible);
            fields.SetBool("lockPositionInBlock", m_lockPosition);
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_tag = fields.GetString("tag", "");
            m_invisible = fields.GetBool("invisible");
            m_lockPosition = fields.GetBool("lockPositionInBlock");
        }

        public string Tag
        {
            get => m_tag;
            set
            {
                NoteModified();
                m_tag = value ?? "";
            }
        }

        public bool Invisible
        {
            get => m_invisible;
            set
            {
                NoteModified();
                m_invisible = value;
            }
        }

        public bool LockPositionInBlock
        {
            get => m_lockPosition;
            set
            {
                NoteModified();
                m_lockPosition = value;
            }
        }

        /// <summary>Takes the definition's text, tag and flags, placed by the block reference's transform.</summary>
        public void SetAttributeFromBlock(AttributeDefinition attDef, Matrix3d blockTransform)
        {
            if (attDef == null) throw Database.Error(ErrorStatus.NullObjectPointer, "No attribute definition.");
            NoteModified();
            CopyTextFrom(attDef);
            m_tag = attDef.Tag;
            m_invisible = attDef.Invisible;
            m_lockPosition = attDef.LockPositionInBlock;
            TransformCore(blockTransform);
        }
    }

    public partial class MText : Entity
    {
        private string m_contents = "";
        private Point3d m_location;
        private double m_textHeight = 0.2;
        private double m_width;
        private double m_rotation;
        private AttachmentPoint m_attachment = AttachmentPoint.TopLeft;
        private ObjectId m_textStyleId;
        private Vector3d m_normal = Vector3d.ZAxis;
        private double m_lineSpacingFactor = 1.0;

        public MText() { }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetString("contents", m_contents);
            fields.SetPoint3d("location", m_location);
            fields.SetDouble("textHeight", m_textHeight);
            fields.SetDouble("width", m_width);
            fields.SetDouble("rotation", m_rotation);
            fields.SetEnum("attachment", m_attachment);
            fields.SetId("textStyle", m_textStyleId);
            fields.SetVector3d("normal", m_normal);
            fields.SetDouble("lineSpacingFactor", m_lineSpacingFactor);
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_contents = fields.GetString("contents", "");
            m_location = fields.GetPoint3d("location");
            m_textHeight = fields.GetDouble("textHeight", 0.2);
            m_width = fields.GetDouble("width");
            m_rotation = fields.GetDouble("rotation");
            m_attachment = fields.GetEnum("attachment", AttachmentPoint.TopLeft);
            m_textStyleId = fields.GetId("textStyle");
            m_normal = fields.GetVector3d("normal", Vector3d.ZAxis);
            m_lineSpacingFactor = fields.GetDouble("lineSpacingFactor", 1.0);
        }

        internal override void OnSetDatabaseDefaults(Database db)
        {
            if (!db.Textstyle.IsNull) m_textStyleId = db.Textstyle;
        }

        /// <summary>The text with its formatting codes (\P paragraph break ...).</summary>
        public string Contents
        {
            get => m_contents;
            set
            {
                NoteModified();
                m_contents = value ?? "";
            }
        }

        /// <summary>The text without formatting codes (paragraphs separated by line breaks).</summary>
        public string Text => PlainText(m_contents);

        /// <summary>Strips MText codes: \P paragraph, \~ hard space, \\ \{ \} escapes, {} groups, \X...; codes.</summary>
        internal static string PlainText(string contents)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < contents.Length; i++)
            {
                char c = contents[i];
                if (c == '{' || c == '}') continue;
                if (c != '\\' || i + 1 >= contents.Length)
                {
                    sb.Append(c);
                    continue;
                }
                char code = contents[++i];
                switch (code)
                {
                    case 'P':
                    case 'X': sb.Append("\r\n"); break;
                    case '~': sb.Append(' '); break;
                    case '\\':
                    case '{':
                    case '}': sb.Append(code); break;
                    case 'L':
                    case 'l':
                    case 'O':
                    case 'o':
                    case 'K':
                    case 'k': break;
                    case 'S':
                        {
                            // Stacked text \Sa^b; -> a/b
                            int end = contents.IndexOf(';', i);
                            string stack = end < 0 ? contents.Substring(i + 1) : contents.Substring(i + 1, end - i - 1);
                            sb.Append(stack.Replace('^', '/').Replace('#', '/'));
                            i = end < 0 ? contents.Length : end;
                            break;
                        }
                    default:
                        {
                            // \Ffont; \Hx; \Cn; \Tx; \Qx; \Wx; \A n; ... up to ';'
                            int end = contents.IndexOf(';', i);
                            i = end < 0 ? contents.Length : end;
                            break;
                        }
                }
            }
            return sb.ToString();
        }

        public Point3d Location
        {
            get => m_location;
            set
            {
                NoteModified();
                m_location = value;
            }
        }

        public double TextHeight
        {
            get => m_textHeight;
            set
            {
                if (value <= 0) throw Database.Error(ErrorStatus.InvalidInput, "The text height must be positive.");
                NoteModified();
                m_textHeight = value;
            }
        }

        public ObjectId TextStyleId
        {
            get
            {
                if (m_textStyleId.IsNull)
                {
                    Database db = TablesDatabase;
                    if (db != null) return db.Textstyle;
                }
                return m_textStyleId;
            }
        }

        /// <summary>
        /// Lines come only from paragraph breaks. AutoCAD wraps a paragraph at the MText's Width;
        /// this stub never wraps, so a long paragraph stays one line in ActualHeight, in the
        /// extents and in the exploded pieces.
        /// </summary>
        private string[] Lines => Text.Split(new[] { "\r\n" }, StringSplitOptions.None);

        /// <summary>Width of the longest line (see the note at the top of the file).</summary>
        internal double ActualWidth => Lines.Max(l => l.Length) * DBText.CharWidth * m_textHeight;

        /// <summary>Height of all lines (line spacing 5/3 of the text height).</summary>
        internal double ActualHeight
        {
            get
            {
                int n = Lines.Length;
                return m_textHeight + (n - 1) * m_textHeight * 5.0 / 3.0 * m_lineSpacingFactor;
            }
        }

        internal override void TransformCore(Matrix3d transform)
        {
            double scale = ScaleOf(transform);
            m_location = m_location.TransformBy(transform);
            m_rotation = TransformAngle(m_rotation, transform);
            m_textHeight *= scale;
            m_width *= scale;
            m_normal = m_normal.TransformBy(transform).GetNormal();
        }

        internal override Extents3d? ComputeExtents()
        {
            double w = m_width > 0 ? m_width : ActualWidth, h = ActualHeight;
            int n = (int)m_attachment;
            int col = (n - 1) % 3, row = Math.Min((n - 1) / 3, 2);
            double left = -w * col / 2.0, top = row == 0 ? 0 : row == 1 ? h / 2 : h;
            var along = new Vector3d(Math.Cos(m_rotation), Math.Sin(m_rotation), 0);
            var across = new Vector3d(-Math.Sin(m_rotation), Math.Cos(m_rotation), 0);
            Point3d topLeft = m_location + along * left + across * top;
            return ExtentsOf(new[] { topLeft, topLeft + along * w, topLeft + along * w - across * h, topLeft - across * h });
        }

        /// <summary>Pieces of single-line text, one per line.</summary>
        internal override List<Entity> ExplodeCore()
        {
            var result = new List<Entity>();
            var along = new Vector3d(Math.Cos(m_rotation), Math.Sin(m_rotation), 0);
            var across = new Vector3d(-Math.Sin(m_rotation), Math.Cos(m_rotation), 0);
            double w = m_width > 0 ? m_width : ActualWidth, h = ActualHeight;
            int n = (int)m_attachment;
            int col = (n - 1) % 3, row = Math.Min((n - 1) / 3, 2);
            Point3d topLeft = m_location + along * (-w * col / 2.0) + across * (row == 0 ? 0 : row == 1 ? h / 2 : h);
            string[] lines = Lines;
            for (int i = 0; i < lines.Length; i++)
            {
                var t = new DBText();
                t.TextStyleId = m_textStyleId;
                t.Height = m_textHeight;
                t.Rotation = m_rotation;
                // Every piece starts at the box's left edge whatever the attachment column. In
                // AutoCAD's explode, the shorter lines of centred or right-attached MText keep
                // their centred or right-aligned places.
                t.Position = topLeft - across * (m_textHeight + i * m_textHeight * 5.0 / 3.0 * m_lineSpacingFactor);
                t.TextString = lines[i];
                result.Add(t);
            }
            return result;
        }
    }
}
