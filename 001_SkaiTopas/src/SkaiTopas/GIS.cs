using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Windows;
using System.IO.Compression;
using Newtonsoft.Json;

namespace SkaiTopas
{
    public class Gis
    {
        /// <summary>
        /// Has no state of its own and only holds the nested schema types.
        /// </summary>
        public Gis() { }
        /// <summary>
        /// Schema of a GIS workspace as domains plus feature datasets. The constructor creates both
        /// lists empty, so callers can add to them without null checks.
        /// </summary>
        public class WorkSpaceDefinition
        {
            /// <summary>
            /// Coded value domains or range domains with type numeric with primitive value as field type and with split policy defined as duplicate/default
            /// </summary>
            public List<Domain> Domains { get; set; }
            /// <summary>
            /// Feature dataset definitions.
            /// </summary>
            public List<FeatureDataSet> DatasetDefinitions { get; set; }
            public WorkSpaceDefinition()
            {
                Domains = new List<Domain>();
                DatasetDefinitions = new List<FeatureDataSet>();
            }
            /// <summary>
            /// Gets dictionary with subtype code as key and feature class name as value.
            /// </summary>
            /// <returns>New Dictionary</returns>
            public Dictionary<int, string> GetSubtypeCodeToFeatureClassNameCollection()
            {
                // Returns a new dictionary on each call. It is empty when there are no datasets,
                // feature classes or subtypes.
                Dictionary<int, string> subcode2fcnames = new Dictionary<int, string>();
                foreach (FeatureDataSet ds in this.DatasetDefinitions)
                {
                    foreach (FeatureClass fs in ds.Features)
                    {
                        string fcname = fs.Name;
                        foreach (Subtype st in fs.Subtypes)
                        {
                            int subcode = st.SubtypeCode;
                            // The first feature class met in dataset, then feature order keeps a
                            // subtype code. If code 3 is in class A and later in class B, the
                            // result maps 3 to A and B is dropped without error.
                            if (!subcode2fcnames.ContainsKey(subcode))
                            { subcode2fcnames.Add(subcode, fcname); }
                        }
                    }
                }
                return subcode2fcnames;
            }
            /// <summary>
            /// Code is held as a string whatever the FieldType of the owning domain.
            /// </summary>
            public class CodedValue
            {
                public string Name { get; set; }
                public string Code { get; set; }
                public CodedValue() { }
            }
            /// <summary>
            /// Coded value domain or range domain with type numeric with primitive value 
            /// as field type and with split policy defined as duplicate/default.
            /// </summary>
            public class Domain
            {
                public string DomainName { get; set; }
                public ArcShapeFile.eFieldType FieldType { get; set; }
                public string Description { get; set; }
                public List<CodedValue> CodedValues { get; set; }
                /// <summary>
                /// MinValue and MaxValue stay null unless set. The constructor creates only
                /// CodedValues, and no code here checks them against FieldType.
                /// </summary>
                public object MinValue { get; set; }
                public object MaxValue { get; set; }
                public Domain()
                {
                    CodedValues = new List<CodedValue>();
                }
            }
            /// <summary>
            /// Defines a basic database field.
            /// </summary>
            public class Field
            {
                /// <summary>
                /// No constructor, so IsNullable starts false, Length and Precision start 0, and
                /// the reference members start null.
                /// </summary>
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
            /// Defines a database field that's used with subtype.
            /// </summary>
            public class SubtypeFieldInfo
            {
                public string FieldName { get; set; }
                public string DomainName { get; set; }
                public object DefaultValue { get; set; }                
                public SubtypeFieldInfo() { }
            }
            /// <summary>
            /// Feature class subtype definition.
            /// </summary>
            public class Subtype
            {
                /// <summary>
                /// Subtype code.
                /// </summary>
                public int SubtypeCode { get; set; }
                /// <summary>
                /// Per-subtype overrides of domain and default value, matched to fields by
                /// FieldName.
                /// </summary>
                public List<SubtypeFieldInfo> FieldInfos { get; set; }
                public Subtype()
                {
                    FieldInfos = new List<SubtypeFieldInfo>();
                }
            }
            /// <summary>
            /// Feature class definition.
            /// </summary>
            public class FeatureClass
            {
                public string Name { get; set; }
                public ArcShapeFile.eShapeType ShapeType { get; set; }
                public List<Field> Fields { get; set; }
                public List<Subtype> Subtypes { get; set; }
                /// <summary>
                /// The name of field that will be used as subtype field.
                /// </summary>
                public string SubtypeFieldName { get; set; }
                /// <summary>
                /// List of possible block names which will define 
                /// feature type when saving from AutoCAD to GIS format.
                /// </summary>
                public List<string> ChooseByDwgLayerLintypeBlockNames { get; set; }
                /// <summary>
                /// All three lists start empty, never null, so a new class can be filled at once.
                /// </summary>
                public FeatureClass()
                {
                    Fields = new List<Field>();
                    Subtypes = new List<Subtype>();
                    ChooseByDwgLayerLintypeBlockNames = new List<string>();
                }
            }
            /// <summary>
            /// Feature dataset that consists of feature classes.
            /// </summary>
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
}
