/*
 * Holds the in-memory model of a GIS workspace: a list of domains (named coded-value lists or
 * min/max ranges) and a tree of datasets, each owning feature classes that own fields and numbered
 * subtypes. Fields and subtype field entries point at domains only by DomainName text, so nothing
 * here checks that a matching Domain exists. The one piece of logic flattens the dataset tree into
 * a lookup from subtype code to feature class name.
 */
using System;
using System.Collections.Generic;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwApp = ZwSoft.ZwCAD.ApplicationServices.Application;
using ZwDoc = ZwSoft.ZwCAD.ApplicationServices.Document;
using Newtonsoft.Json;

namespace SkaiTopas
{
	public class Gis
	{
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
			/// Walks every dataset, then every feature class in it, then each of its subtypes, and
			/// maps each SubtypeCode to the owning class's Name. Example: class "A" with subtypes 1
			/// and 2 and class "B" with subtype 2 gives {1:"A", 2:"A"}. Classes with no subtypes
			/// never appear, and an empty workspace yields an empty dictionary.
			/// </summary>
			public Dictionary<int, string> GetSubtypeCodeToFeatureClassNameCollection()
			{
				Dictionary<int, string> SubtypeCodeFeatureClassNameDict = new Dictionary<int, string>();
				foreach (var item in DatasetDefinitions)
				{
					foreach (var item2 in item.Features)
					{
						string name = item2.Name;
						foreach (var item3 in item2.Subtypes)
						{
							int subtypeCode = item3.SubtypeCode;
							// A code already taken keeps its first class, so on duplicates the
							// earlier dataset or class in list order wins and later ones are
							// silently dropped.
							if (!SubtypeCodeFeatureClassNameDict.ContainsKey(subtypeCode))
							{ SubtypeCodeFeatureClassNameDict.Add(subtypeCode, name); }
						}
					}
				}
				return SubtypeCodeFeatureClassNameDict;
			}

			public class CodedValue
			{
				public string Name { get; set; }   //paaiskinimas
				public string Code { get; set; }   //kodas
				public CodedValue()
				{

				}
			}
			/// <summary>
			/// A domain is used either through CodedValues or through MinValue and MaxValue; the
			/// bounds are typed object, so their runtime type has to match what FieldType expects
			/// when compared.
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
				public Field()
				{

				}
			}
			public class SubtypeFieldInfo
			{
				public string FieldName { get; set; }
				public string DomainName { get; set; }
				public object DefaultValue { get; set; }
				public SubtypeFieldInfo()
				{

				}
			}
			/// <summary>
			/// SubtypeCode is the key that GetSubtypeCodeToFeatureClassNameCollection indexes on;
			/// FieldInfos can override a field's domain and default value for this subtype only.
			/// </summary>
			public class Subtype                                      //FeatureSubtype irasas modelyje
			{
				public int SubtypeCode { get; set; }
				public List<SubtypeFieldInfo> FieldInfos { get; set; }
				public Subtype()
				{
					FieldInfos = new List<SubtypeFieldInfo>();
				}
			}
			/// <summary>
			/// SubtypeFieldName names which entry of Fields holds the subtype code.
			/// </summary>
			public class FeatureClass                                        //Feature
			{
				public string Name { get; set; }
				public ArcShapeFile.eShapeType ShapeType { get; set; }
				public List<Field> Fields { get; set; }
				public List<Subtype> Subtypes { get; set; }
				public string SubtypeFieldName { get; set; } //SubtypeField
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
}
