/*
 * Shared types for a BricsCAD plugin. A drag jig moves a block reference and writes its
 * coordinates into attributes. Two classes copy device and object fields between a KorteleData
 * instance and either a JSON file or the drawing's named objects dictionary. The rest are GIS
 * schema classes, snapshot structs that record attribute and block reference settings and put them
 * back later, a WPF value converter and small point records. The jig, the NOD class and the
 * snapshot structs read database objects through a Transaction they are given, so the caller must
 * keep it open while their methods run.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Teigha.DatabaseServices;
using Teigha.Runtime;
using Teigha.Geometry;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.IO;
using Microsoft.Win32;
using System.IO.Ports;
using System.Management;
using System.Drawing;
using Bricscad.EditorInput;
using Bricscad.ApplicationServices;
using System.Runtime.InteropServices;
using Bricscad.Windows;
using System.Windows.Controls;
using SkaiTopas;
using System.IO.Compression;
using MailKit.Net.Smtp;
using MailKit;
using MimeKit;
using MailKit.Security;
using System.Windows;
using System.Windows.Shapes;
using Newtonsoft.Json;
using Teigha.Colors;

namespace SkaiTopas
{
    /// <summary>
    /// Jig that drags an existing block reference to a picked point, live-updating its coordinate
    /// attributes and keeping every attribute at its definition-relative place. Build it and call
    /// Run inside the same open transaction, because Update reads the attribute references through
    /// the stored _tr.
    /// </summary>
    public class BlockXYMovingJig : EntityJig
    {
        #region Private members
        /// <summary>
        /// Maps each attribute definition tag to its position in block definition coordinates;
        /// Dictionary.Add throws if the definition holds two definitions with the same tag.
        /// </summary>
        Dictionary<string, Point3d> _attPos;
        Transaction _tr;
        Point3d mPosition;
        /// <summary>
        /// Digit count appended to the "F" numeric format; the constructor replaces the default
        /// with the drawing's linear unit precision.
        /// </summary>
        string nDecimal = "2";
        /// <summary>
        /// Current jig step; only step 1 has behaviour, and Run advances it past 1 after one
        /// successful drag.
        /// </summary>
        int mCurJigFactorNumber = 1;
        #endregion

        #region Constructor
        public BlockXYMovingJig(Transaction tr, BlockReference br) : base((Entity)br)
        {
            _attPos = new Dictionary<string, Point3d>();
            
            _tr = tr;
            // we are taking a note of the relative attribute
            // positions in an inserted block with respect 
            // to blocktable not Modelspace location 
            BlockTableRecord btr =(BlockTableRecord) _tr.GetObject(br.BlockTableRecord,OpenMode.ForRead);
            if (btr.HasAttributeDefinitions == true)
            {
                foreach (ObjectId id in btr)
                {
                    DBObject dbObj = tr.GetObject(id, OpenMode.ForRead);
                    AttributeDefinition ad = dbObj as AttributeDefinition;
                    if (ad != null)
                    {
                        _attPos.Add(ad.Tag, ad.Position);
                    }
                }                                  
            }
            // For example, Luprec 3 gives format "F3", so 12.34567 is written as "12.346".
            nDecimal = br.Database.Luprec.ToString();

        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Called after each accepted sample: moves the block to mPosition, then rewrites the
        /// coordinate attributes and re-places each attribute so it follows the block. Returns
        /// false for any step other than 1, which stops further updating.
        /// </summary>
        protected override bool Update()
        {
            switch (mCurJigFactorNumber)
            {
                case 1:
                    BlockReference br = Entity as BlockReference;
                    br.Position = mPosition;
                    // Blocks without attribute references only get their position changed.
                    if (br.AttributeCollection.Count > 0)
                    {
                        foreach (ObjectId id in br.AttributeCollection)
                        {
                            DBObject obj = _tr.GetObject(id, OpenMode.ForRead);
                            AttributeReference ar = obj as AttributeReference;
                            if (ar != null)
                            {
                                // The attribute is fetched read-only and must be upgraded before
                                // its text or position can be changed.
                                ar.UpgradeOpen();

                                // The attribute tagged "X" receives the point's Y value and the
                                // one tagged "Y" receives X; with Luprec 2 and a point at (100.5,
                                // 200.25) the X tag shows "200.25" and the Y tag "100.50".
                                if (ar.Tag == "X")
                                    ar.TextString = mPosition.Y.ToString("F" + nDecimal, CultureInfo.InvariantCulture);
                                if (ar.Tag == "Y")
                                    ar.TextString = mPosition.X.ToString("F" + nDecimal, CultureInfo.InvariantCulture);

                                // The stored definition position is mapped through the block's
                                // current transform, which already contains the new insertion
                                // point, so the attribute keeps its offset from the base point; an
                                // attribute whose tag is not in _attPos makes the indexer throw.
                                ar.Position = _attPos[ar.Tag].TransformBy(br.BlockTransform);
                            }
                        }
                    }
                    break;
                
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Asks for the insertion point; returning NoChange for a repeated point skips a redundant
        /// Update, and Cancel ends the drag.
        /// </summary>
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            switch(mCurJigFactorNumber)
            {
                case 1:
                    JigPromptPointOptions jigOpts = new JigPromptPointOptions("\nĮterpimo taškas: ");
                    PromptPointResult pr = prompts.AcquirePoint(jigOpts);
                    if (pr.Status == PromptStatus.Cancel)
                        return SamplerStatus.Cancel;
                    if(pr.Value.Equals(mPosition) )
                        return SamplerStatus.NoChange;                        
                    else
                        mPosition = pr.Value;
                    return SamplerStatus.OK;
                
                default:
                    return SamplerStatus.OK;
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Runs the drag on the active document's editor and returns true only when the user picked
        /// a point. Cancel, error or a keyword leave the loop without advancing the step, and any
        /// exception is swallowed and reported as false.
        /// </summary>
        public bool Run()
        {            
            try
            {
                Editor ed = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
                PromptResult pr;
                do
                {
                    pr = ed.Drag(this);
                    // Leaving here keeps mCurJigFactorNumber at 1 and the non-OK status reaches
                    // the return below.
                    if (pr.Status == PromptStatus.Cancel || pr.Status == PromptStatus.Error || pr.Status == PromptStatus.Keyword)
                        break;
                    mCurJigFactorNumber++;
                }
                while (mCurJigFactorNumber <= 1);


                return pr.Status == PromptStatus.OK;
            }
            catch { return false; }
        }        
        #endregion
    }

    /// <summary>
    /// JSON-saveable set of device material and size fields. Save copies them from the KorteleData
    /// given to the constructor and writes a .json file; Open reads a file and copies the values
    /// back into that KorteleData. Both dialogs start in the last used folder kept in application
    /// settings.
    /// </summary>
    public class IrenginioPagrindiniaiDuomenys
    {
        public string Medz_dan { get; set; }
        public string Matm_dan { get; set; }
        
        public string Medz_zem { get; set; }

        public string Medziaga { get; set; }

        public string Medz_lub { get; set; }
        public string Matm_lub { get; set; }

        public string Medz_dug { get; set; }
        public string Matm_dug { get; set; }

        public string Lipynes { get; set; }
      
        public string Yra_vand { get; set; }
        
        public string Yra_duju { get; set; }

        /// <summary>
        /// Folder the dialogs open in; ignored when it does not exist on disk.
        /// </summary>
        private string m_DefaultPath = "";

        private KorteleData m_kortData;
        /// <summary>
        /// Reads the last used folder once, at construction, so a change made by another instance
        /// is not seen until a new instance is built.
        /// </summary>
        public IrenginioPagrindiniaiDuomenys(ref KorteleData kortData)
        { 
            this.m_kortData = kortData;
            m_DefaultPath = Properties.Settings.Default.IrenginioDuomenys_Path;

        }


        /// <summary>
        /// Builds the suggested file name from all eleven fields, turning spaces into underscores
        /// and removing characters not allowed in file names. With Medziaga "A", Matm_dug "1 m" and
        /// the rest empty it returns "A1_m(dan-,lub-,dug-,zem-,lip-,vand-,duj-)"; null fields add
        /// nothing.
        /// </summary>
        private string GetFileName()
        {
            string fileName = this.Medziaga + this.Matm_dug + "(dan-" + this.Medz_dan + this.Matm_dan + ",lub-" + this.Medz_lub + this.Matm_lub + ",dug-" + this.Medz_dug + ",zem-" + this.Medz_zem + ",lip-" + this.Lipynes + ",vand-" + this.Yra_vand + ",duj-" + this.Yra_duju + ")";
            fileName = fileName.Replace(" ", "_");
            char[] invalidChars = System.IO.Path.GetInvalidFileNameChars();

            foreach (var item in invalidChars)
            {
                fileName = fileName.Replace(item.ToString(), "");
            }
            return fileName;
        }

        /// <summary>
        /// Lets the user pick a .json file, deserializes it into a new instance and copies its
        /// eleven values into the KorteleData; a cancelled dialog changes nothing.
        /// </summary>
        public void Open()
        {
            Microsoft.Win32.OpenFileDialog openFileDialog;
            openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.CheckFileExists = true;
            openFileDialog.Multiselect = false;
            openFileDialog.Filter = "Įrenginio duomenys|*.json";
            openFileDialog.Title = "Įkelti pagrindinius įrenginio duomenis";
            if (Directory.Exists(m_DefaultPath)) openFileDialog.InitialDirectory = m_DefaultPath;
            if (openFileDialog.ShowDialog() == true)
            {
                using (System.IO.StreamReader sr = new System.IO.StreamReader(openFileDialog.FileName, Encoding.UTF8))
                {
                    string fromFile = sr.ReadToEnd();
                    // Json.NET fills only the public properties, so the private path and card
                    // fields of the temporary object play no part.
                    IrenginioPagrindiniaiDuomenys duomenys = JsonConvert.DeserializeObject<IrenginioPagrindiniaiDuomenys>(fromFile);
                    m_kortData.Lipynes = duomenys.Lipynes;
                    m_kortData.Matm_dan = duomenys.Matm_dan;
                    m_kortData.Matm_dug = duomenys.Matm_dug;
                    m_kortData.Matm_lub = duomenys.Matm_lub;
                    m_kortData.Medziaga = duomenys.Medziaga;
                    m_kortData.Medz_dan = duomenys.Medz_dan;
                    m_kortData.Medz_dug = duomenys.Medz_dug;
                    m_kortData.Medz_lub = duomenys.Medz_lub;
                    m_kortData.Medz_zem = duomenys.Medz_zem;
                    m_kortData.Yra_duju = duomenys.Yra_duju;
                    m_kortData.Yra_vand = duomenys.Yra_vand;
                }
                // Remembers the chosen folder in the settings object so the next dialog starts
                // there.
                Properties.Settings.Default.IrenginioDuomenys_Path = System.IO.Path.GetDirectoryName(openFileDialog.FileName);
            }

        }
        /// <summary>
        /// Copies the card values into this object first, even if the user then cancels, and writes
        /// the file only when the dialog is confirmed.
        /// </summary>
        public void Save()
        {
            this.Lipynes = m_kortData.Lipynes;
            this.Matm_dan = m_kortData.Matm_dan;
            this.Matm_dug = m_kortData.Matm_dug;
            this.Matm_lub = m_kortData.Matm_lub;
            this.Medziaga = m_kortData.Medziaga;
            this.Medz_dan = m_kortData.Medz_dan;
            this.Medz_dug = m_kortData.Medz_dug;
            this.Medz_lub = m_kortData.Medz_lub;
            this.Medz_zem = m_kortData.Medz_zem;
            this.Yra_duju = m_kortData.Yra_duju;
            this.Yra_vand = m_kortData.Yra_vand;

            Microsoft.Win32.SaveFileDialog saveFileDialog;
            saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.Filter = "Įrenginio duomenys|*.json";
            saveFileDialog.Title = "Išsaugoti pagrindinius įrenginio duomenis";

            saveFileDialog.FileName = GetFileName();
            if (Directory.Exists(m_DefaultPath)) saveFileDialog.InitialDirectory = m_DefaultPath;
            if (saveFileDialog.ShowDialog() == true)
            {
                // Json.NET writes the public properties only, so the file holds just the eleven
                // data fields.
                string fileContents = JsonConvert.SerializeObject(this);
                File.WriteAllText(saveFileDialog.FileName, fileContents, Encoding.UTF8);

                Properties.Settings.Default.IrenginioDuomenys_Path = System.IO.Path.GetDirectoryName(saveFileDialog.FileName);
            }
        }
    }


    /// <summary>
    /// Stores object header fields and notes of a KorteleData as an ordered string list under the
    /// named objects dictionary key "SKAITOP2_IRENGINIO_OD". The position of each value in the list
    /// is its identity, so kortDataToList, listToKortData and IkeltPastabas must keep the same
    /// index order.
    /// </summary>
    public class IrenginioObjektoDuomenys
    {
        private KorteleData m_kortData;
        private Transaction m_acTrans;
        private Database m_acCurDb;
        /// <summary>
        /// Holds the stored values: indices 0 to 12 are header fields and 13 to 18 are notes
        /// Pastaba2 to Pastaba7.
        /// </summary>
        List<string> m_dataList;
       
        /// <summary>
        /// True when the constructor found at least one stored value in the drawing.
        /// </summary>
        public bool yraDuomenysBrezinyje
        {
            get;set;
        }
        /// <summary>
        /// Reads the stored list immediately through the given transaction, so building this object
        /// is enough to learn whether the drawing already holds data.
        /// </summary>
        public IrenginioObjektoDuomenys(ref KorteleData kortData, Transaction acTrans, Database acCurDb)
        {
            this.m_kortData = kortData;
            this.m_acTrans = acTrans;
            this.m_acCurDb = acCurDb;

            m_dataList = m_acCurDb.ReadDataFromNOD(m_acTrans, "SKAITOP2_IRENGINIO_OD");
            if (m_dataList.Count == 0)
            {
                yraDuomenysBrezinyje = false;
                return;
            }
            yraDuomenysBrezinyje = true;
        }

        /// <summary>
        /// Replaces the list with the current card values, 19 entries in fixed order, and writes it
        /// back under the same key.
        /// </summary>
        public void Save()
        {
            kortDataToList();
            m_acCurDb.WriteDataToNOD(m_acTrans, "SKAITOP2_IRENGINIO_OD", m_dataList);
        }

        /// <summary>
        /// Loads only the header fields; the notes need a separate call to IkeltPastabas.
        /// </summary>
        public void Open()
        {
            listToKortData();
        }
        private void kortDataToList()
        {
            m_dataList.Clear();
            m_dataList.Add(m_kortData.Adresas);
            m_dataList.Add(m_kortData.Objektas1);
            m_dataList.Add(m_kortData.Objektas2);
            m_dataList.Add(m_kortData.Objektas3);
            m_dataList.Add(m_kortData.Kv_paz1);
            m_dataList.Add(m_kortData.Kv_paz2);
            m_dataList.Add(m_kortData.Kv_paz3);
            m_dataList.Add(m_kortData.VP1);
            m_dataList.Add(m_kortData.VP2);
            m_dataList.Add(m_kortData.VP3);
            m_dataList.Add(m_kortData.Data1);
            m_dataList.Add(m_kortData.Data2);
            m_dataList.Add(m_kortData.Data3);
            m_dataList.Add(m_kortData.Pastaba2);
            m_dataList.Add(m_kortData.Pastaba3);
            m_dataList.Add(m_kortData.Pastaba4);
            m_dataList.Add(m_kortData.Pastaba5);
            m_dataList.Add(m_kortData.Pastaba6);
            m_dataList.Add(m_kortData.Pastaba7);
        }
        /// <summary>
        /// Copies indices 13 to 18 into Pastaba2 to Pastaba7; a list of 15 entries sets only
        /// Pastaba2 and Pastaba3, and shorter lists set none and leave the card's notes as they
        /// were.
        /// </summary>
        public void IkeltPastabas()
        {
            for (int i = 13; i < m_dataList.Count; i++)
            {
                switch (i)
                {
                    case 13:
                        m_kortData.Pastaba2 = m_dataList[i]; break;
                    case 14:
                        m_kortData.Pastaba3 = m_dataList[i]; break;
                    case 15:
                        m_kortData.Pastaba4 = m_dataList[i]; break;
                    case 16:
                        m_kortData.Pastaba5 = m_dataList[i]; break;
                    case 17:
                        m_kortData.Pastaba6 = m_dataList[i]; break;
                    case 18:
                        m_kortData.Pastaba7 = m_dataList[i]; break;
                    default:
                        break;
                }
            }           
        }

        /// <summary>
        /// Copies list entries by index into the header fields; entries past index 12 are ignored,
        /// and fields beyond a shorter list keep their current values.
        /// </summary>
        private void listToKortData()
        {
            for (int i = 0; i < m_dataList.Count; i++)
            {
                switch (i)
                {
                    case 0:
                        m_kortData.Adresas = m_dataList[i]; break;
                    case 1:
                        m_kortData.Objektas1 = m_dataList[i]; break;
                    case 2:
                        m_kortData.Objektas2 = m_dataList[i];  break;
                    case 3:
                        m_kortData.Objektas3 = m_dataList[i]; break;
                    case 4:
                        m_kortData.Kv_paz1 = m_dataList[i];  break;
                    case 5:
                        m_kortData.Kv_paz2 = m_dataList[i]; break;
                    case 6:
                        m_kortData.Kv_paz3 = m_dataList[i]; break;
                    case 7:
                        m_kortData.VP1 = m_dataList[i]; break;
                    case 8:
                        m_kortData.VP2 = m_dataList[i]; break;
                    case 9:
                        m_kortData.VP3 = m_dataList[i];break;
                    case 10:
                        m_kortData.Data1 = m_dataList[i]; break;
                    case 11:
                        m_kortData.Data2 = m_dataList[i]; break;
                    case 12:
                        m_kortData.Data3 = m_dataList[i]; break;
                    default:
                        break;
                }
            }
            
        }
    }


    public class Gis
    {

        public Gis() { }
               
        /// <summary>
        /// In-memory GIS schema: value domains plus datasets that hold feature classes, each with
        /// fields and subtypes.
        /// </summary>
        public class WorkSpaceDefinition
        {

            public List<Domain> Domains { get; set; }
            public List<FeatureDataSet> DatasetDefinitions { get; set; }


     
            public WorkSpaceDefinition()
            {
                Domains = new List<Domain>();
                DatasetDefinitions = new List<FeatureDataSet>();
                
            }

            /// <summary>
            /// Maps every subtype code to the name of the first feature class that declares it,
            /// walking datasets and classes in list order. If "Pipe" and then "Valve" both declare
            /// code 1, the result holds 1 → "Pipe".
            /// </summary>
            public Dictionary<int, string> GetSubtypeCodeToFeatureClassNameCollection()
            {

                Dictionary<int, string> collection = new Dictionary<int, string>();
                foreach (var ds in DatasetDefinitions)
                {
                    foreach (var fc in ds.Features)
                    {
                        string featureClassName = fc.Name;
                        foreach (var st in fc.Subtypes)
                        {
                            int subTypeCode = st.SubtypeCode;
                            if (!collection.ContainsKey(subTypeCode))
                            {
                                collection.Add(subTypeCode, featureClassName);
                            }
                        }
                    }
                }
                return collection;
            }

            public class CodedValue
            {
                public string Name { get; set; }

                public string Code { get; set; }
            }

            /// <summary>
            /// Value domain, either a coded list or a range whose bounds are typed as object so any
            /// field type can be held.
            /// </summary>
            public class Domain
            {
                public string DomainName { get; set; }
                public ArcShapeFile.eFieldType FieldType { get; set; }
                public string Description { get; set; }
                public List<CodedValue> CodedValues { get; set; }

                public object MinValue { get; set; }
                public object MaxValue { get; set; }
               

                public Domain()
                {
                    CodedValues = new List<CodedValue>();
                }
            }

            public class Field
            {
                public string Name { get; set; }
                public string Description { get; set; }
                public ArcShapeFile.eFieldType Type { get; set; }
                public bool IsNullable { get; set; }
                public int Length { get; set; }
                public int Precision { get; set; }
                public string DomainName { get; set; }
                public object DefaultValue { get; set; }
            }

            /// <summary>
            /// Per-subtype override of a field's domain and default value, matched to the field by
            /// FieldName.
            /// </summary>
            public class SubtypeFieldInfo
            {
                public string FieldName { get; set; }
                public string DomainName { get; set; }
                public object DefaultValue { get; set; }
            }

            public class Subtype
            {
                public int SubtypeCode { get; set; }
                public List<SubtypeFieldInfo> FieldInfos { get; set; }
                public Subtype()
                {
                    FieldInfos = new List<SubtypeFieldInfo>();
                }
            }

            public class FeatureClass
            {
                public string Name { get; set; }
                public ArcShapeFile.eShapeType ShapeType { get; set; }
                public List<Field> Fields { get; set; }
                public List<Subtype> Subtypes { get; set; }
                /// <summary>
                /// Name of the field whose value selects the subtype.
                /// </summary>
                public string SubtypeFieldName { get; set; }
                public List<string> ChooseByDwgLayerLintypeBlockNames { get; set; }

                public FeatureClass()
                {
                    Fields = new List<Field>();
                    Subtypes = new List<Subtype>();
                    ChooseByDwgLayerLintypeBlockNames = new List<string>();
                }
            }

            public class FeatureDataSet
            {
                public string Name { get; set; }
                public List<FeatureClass> Features { get; set; }
                public FeatureDataSet()
                {
                    Features = new List<FeatureClass>();
                }
            }
        }
    }

    /// <summary>
    /// Record with a code, a table name and field name/value pairs; both constructors start with an
    /// empty table name and an empty dictionary, never null.
    /// </summary>
    public class GM_data
    {

        public GM_data()
        {
            Gkodas = "";
            ODtableName = "";
            Data = new Dictionary<string, string>();
        }

        public GM_data(string gkodas)
        {
            Gkodas = gkodas;
            ODtableName = "";
            Data = new Dictionary<string, string>();
        }

        public string Gkodas
        {
            get;set;
        }

        public string ODtableName
        {
            get;set;
        }

        public Dictionary<string, string> Data
        {
            get;set;
        }

    }


    /// <summary>
    /// Pairs a layer name with a short color index.
    /// </summary>
    public struct TopologyLayer
        {
            public TopologyLayer(string name, short colorindex)
            {
                Name = name;
                ColorIndex = colorindex;
            }
            public string Name { get; set; }
            public short ColorIndex { get; set; }
        }

    /// <summary>
    /// Value holder for current layer, linetype, linetype scale, lineweight, color, transparency,
    /// thickness and hatch pattern settings; several hatch values are kept as strings.
    /// </summary>
    public struct CADSystemVariables
        {
            public ObjectId CLayer { get; set; }

            public ObjectId Celtype { get; set; }

            public double Celtscale { get; set; }

            public LineWeight Celweight { get; set; }

            public Teigha.Colors.Color Cecolor { get; set; }

            public Transparency Cetransparency { get; set; }

            public double Thickness { get; set; }

            public string Hpname { get; set; }
            public double Hpang { get; set; }
            public short Hpassoc { get; set; }
            public double Hpscale { get; set; }
            public short Hpseparate { get; set; }

            public string Hptransparency { get; set; }

            public string Hplayer { get; set; }
            public string Hpcolor { get; set; }
            public string Hpbackgroundcolor { get; set; }
        }

    /// <summary>
    /// Read-only copy of an attribute reference's placement, text and visibility, taken at
    /// construction, that can be applied to another attribute or turned into plain text.
    /// </summary>
    public struct AttribRefParameters
        {
            public AttribRefParameters(AttributeReference AttribRef)
            {
                this.Position = AttribRef.Position;
                this.AlignmentPoint = AttribRef.AlignmentPoint;
                this.Rotation = AttribRef.Rotation;
                this.Height = AttribRef.Height;
                this.Justify = AttribRef.Justify;
                this.Invisible = AttribRef.Invisible;
                this.TextString = AttribRef.TextString;
                this.WidthFactor = AttribRef.WidthFactor;
            }

            public Point3d Position { get; }
            public Point3d AlignmentPoint { get; }
            public double Rotation { get; }
            public double Height { get; }
            public AttachmentPoint Justify { get; }
            public bool Invisible { get; }
            public string TextString { get; }

            public double WidthFactor { get; }

            /// <summary>
            /// Applies the recorded values. An attribute whose position is locked in the block
            /// keeps its geometry and only gets visibility and text. Justify is set before
            /// AlignmentPoint, and the alignment point is written only for non-BaseLeft
            /// justification, where it rather than Position anchors the text.
            /// </summary>
            public void SetAttributeReferenceParameters(AttributeReference ar)
            {
                if (!ar.LockPositionInBlock)
                {
                    ar.WidthFactor = this.WidthFactor;
                    ar.Height = this.Height;
                    ar.Rotation = this.Rotation;
                    ar.Position = this.Position;
                    ar.Justify = Justify;
                    if (ar.Justify != AttachmentPoint.BaseLeft)
                    {
                        ar.AlignmentPoint = this.AlignmentPoint;
                    }

                }
                ar.Invisible = this.Invisible;
                ar.TextString = this.TextString;
            }

            /// <summary>
            /// Returns a new DBText with the recorded text and geometry, not added to any database.
            /// For BaseLeft the Position is the anchor, for any other justification the
            /// AlignmentPoint.
            /// </summary>
            public DBText NewDBText()
            {
                DBText text = new DBText();

                text.Justify = this.Justify;
                if (text.Justify == AttachmentPoint.BaseLeft)
                {
                    text.Position = this.Position;
                }
                else
                {
                    text.AlignmentPoint = this.AlignmentPoint;
                }

                text.TextString = this.TextString;
                text.Height = this.Height;
                text.WidthFactor = this.WidthFactor;
                text.Rotation = this.Rotation;
                return text;
            }
        }

    /// <summary>
    /// Snapshot of a block reference's transform, its attribute settings keyed by tag, its dynamic
    /// property collection and whether it is dynamic. It must be built while acTrans is open
    /// because each attribute reference is read through it.
    /// </summary>
    public struct BlockRefParameters
        {
            public BlockRefParameters(BlockReference BlockRef, Transaction acTrans)
            {
                this.BlockTransform = BlockRef.BlockTransform;
                this.AttribRefParams = new Dictionary<string, AttribRefParameters>();
                foreach (ObjectId id in BlockRef.AttributeCollection)
                {
                    AttributeReference ar = (AttributeReference)acTrans.GetObject(id, OpenMode.ForRead);
                    AttribRefParameters arParam = new AttribRefParameters(ar);
                    string tag = ar.Tag;
                    if (!AttribRefParams.ContainsKey(tag))
                    {
                        AttribRefParams.Add(tag, arParam);
                    }
                    else
                    {
                        // With duplicate tags the last attribute in AttributeCollection order
                        // wins.
                        AttribRefParams[tag] = arParam;
                    }
                }
                BlockRefDynPropColl = BlockRef.DynamicBlockReferencePropertyCollection;

                this.IsDynamicBlock = BlockRef.IsDynamicBlock;
            }
            public Matrix3d BlockTransform { get; }
            public Dictionary<string, AttribRefParameters> AttribRefParams { get; }
            public bool IsDynamicBlock { get; }

            public DynamicBlockReferencePropertyCollection BlockRefDynPropColl { get; }

            /// <summary>
            /// For every tag on the target block that also exists in this snapshot, copies text,
            /// height and visibility into every target attribute with that tag; position and other
            /// geometry are left alone, and target tags missing from the snapshot are untouched.
            /// </summary>
            public void CopyAttribRefsValueHeightVisibility(BlockReference PasteBlkRef, Transaction acTrans)
            {
                Dictionary<string, ObjectIdCollection> pasteAttribRefs = PasteBlkRef.GetAllAttribRefs(acTrans);

                foreach (string tag in pasteAttribRefs.Keys)
                {
                    if (AttribRefParams.ContainsKey(tag))
                    {
                        AttribRefParameters params_ = AttribRefParams[tag];
                        foreach (ObjectId id in pasteAttribRefs[tag])
                        {
                            AttributeReference ar = (AttributeReference)acTrans.GetObject(id, OpenMode.ForWrite);
                            ar.TextString = params_.TextString;
                            ar.Height = params_.Height;
                            ar.Invisible = params_.Invisible;
                        }

                    }

                }
            }
        }

    /// <summary>
    /// Pairs a name with its explanation text.
    /// </summary>
    public class Classifier
    {
        public Classifier(string name, string nameexplanation)
        {
            ClassifierName = name;
            ClassifierNameExplanation = nameexplanation;
        }
        public string ClassifierName { get; set; }

        public string ClassifierNameExplanation { get; set; }
    }

    /// <summary>
    /// WPF converter between display strings and numbers.
    /// </summary>
    public class StringToDoubleConverter : IValueConverter
    {

        /// <summary>
        /// Shows the value with each comma turned into a dot, for example 3,5 becomes "3.5".
        /// </summary>
        public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {

            return value.ToString().Replace(',', '.');
        }

        /// <summary>
        /// Parses the edited text with MyExtensions.ToMyDouble; a null value or a failed parse
        /// returns 1 instead of an error, so input "abc" becomes 1.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                bool ok;
                double result =  MyExtensions.ToMyDouble(value.ToString(), out ok);
                if(ok)
                    return result;
                else
                    return 1;
                   
            }
            else
                return 1;

        }
    }

    /// <summary>
    /// Point number with coordinates and height kept as text, numbered by a string.
    /// </summary>
    public class GeodezinioPagrindoTaskas_StringNumber
    {
        public GeodezinioPagrindoTaskas_StringNumber()
        { }
        public GeodezinioPagrindoTaskas_StringNumber(string numeris, string x, string y, string h)
        {
            Numeris = numeris;
            X = x;
            Y = y;
            H = h;
        }
        public string Numeris { get; set; }
        public string X { get; set; }
        public string Y { get; set; }
        public string H { get; set; }

        
    }

    /// <summary>
    /// Same point record as above, but numbered by an int.
    /// </summary>
    public class GeodezinioPagrindoTaskas_IntNumber
    {
        public GeodezinioPagrindoTaskas_IntNumber() 
        { }
        public GeodezinioPagrindoTaskas_IntNumber(int numeris, string x, string y, string h)
        {
            Numeris = numeris;
            X = x;
            Y = y;
            H = h;
        }
        public int Numeris { get; set; }
        public string X { get; set; }
        public string Y { get; set; }
        public string H { get; set; }
    }    

    

    /// <summary>
    /// Value-type point with a number and X, Y, Z coordinates; only Vidurkis can change the
    /// coordinates after construction.
    /// </summary>
    public struct FiksuotasTaskas
    {
        string nr;
        double xk;
        double yk;
        double zk;
        public FiksuotasTaskas(string Numeris, double X, double Y, double Z)
        {
            nr = Numeris;
            xk = X;
            yk = Y;
            zk = Z;
        }

        /// <summary>
        /// Returns the largest absolute difference on any single axis. For (0,0,0) against (1,-3,2)
        /// the differences are 1, 3 and 2, so it returns 3.
        /// </summary>
        public double MaxKoordSkirtumas(FiksuotasTaskas FT)
        {
            double skirt = 0;
            skirt = Math.Abs(xk - FT.X);
            double buf = Math.Abs(yk - FT.Y);
            if (buf > skirt)
            { skirt = buf; }
            buf = Math.Abs(zk - FT.Z);
            if (buf > skirt)
            { skirt = buf; }
            return skirt;
        }

        /// <summary>
        /// Replaces this point's coordinates with the midpoint to FT; (0,0,0) with (2,4,6) becomes
        /// (1,2,3). Being a struct, a call on a copy, such as a value read from a list, changes
        /// only that copy.
        /// </summary>
        public void Vidurkis(FiksuotasTaskas FT)
        {
            xk = (xk + FT.X) / 2;
            yk = (yk + FT.Y) / 2;
            zk = (zk + FT.Z) / 2;
        }

        public string Numeris
        {
            get { return nr; }
            set { nr = value; }
        }

        public double X
        {
            get { return xk; }
        }

        public double Y
        {
            get { return yk; }
        }

        public double Z
        {
            get { return zk; }
        }
    }
}
