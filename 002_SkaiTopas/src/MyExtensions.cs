/*
 * Extension methods that read, write and clear the per-field extended data and
 * extension-dictionary link GUIDs kept on drawing entities, and that apply or copy display
 * properties. Each field is stored under its own registered application name, the field name
 * prefixed by "SKAITOP2_" (or "SKAITOP_" for the older format), with its value in the first string
 * (1000) item. GetTIOrow maps an entity to a row of MyCommands.DataSet.TIO by trying its block
 * name, pattern, style, linetype or layer in a fixed order per entity type. That row drives
 * SetPropertiesByGKTR2020 and the compatibility cleanup in AttachXDataGKTR2020.
 * GetEntityIdByIdBlockRefId pairs a block reference with a model-space entity through the shared
 * "SKAITOP2_GUID" record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Teigha.DatabaseServices;
using Teigha.Runtime;
using Teigha.Geometry;
using Teigha.Colors;
using Teigha.GraphicsInterface;

namespace SkaiTopas
{
    public static partial class MyExtensions
    {

        /// <summary>
        /// Returns the first string (group code 1000) value stored under the application
        /// "SKAITOP2_" + FieldName, or an empty string when the entity has no xdata for that
        /// application or the buffer has no string item.
        /// </summary>
        public static string GetXDataValueGKTR2020(this Entity ent, string FieldName)
        {
            string resultString = "";
            ResultBuffer rb = ent.GetXDataForApplication("SKAITOP2_" + FieldName);
            if (rb != null)
            {
                ResultBufferEnumerator rbe = rb.GetEnumerator();
                while (rbe.MoveNext())
                {
                    TypedValue curVal = rbe.Current;
                    if (curVal.TypeCode == 1000)
                    {
                        resultString = (string)curVal.Value;
                        break;
                    }
                }
            }
            return resultString;
        }

        /// <summary>
        /// Reads several fields in one pass with the same rule as GetXDataValueGKTR2020. Fields
        /// without xdata or without a string item are left out of the dictionary rather than mapped
        /// to an empty string. A name repeated in FieldNames makes Dictionary.Add throw once the
        /// second copy is found.
        /// </summary>
        public static Dictionary<string, string> GetXDataValuesGKTR2020(this Entity ent, List<string> FieldNames)
        {
            Dictionary<string, string> results = new Dictionary<string, string>();
            foreach (string FieldName in FieldNames)
            {
                ResultBuffer rb = ent.GetXDataForApplication("SKAITOP2_" + FieldName);
                if (rb != null)
                {
                    ResultBufferEnumerator rbe = rb.GetEnumerator();
                    while (rbe.MoveNext())
                    {
                        TypedValue curVal = rbe.Current;
                        if (curVal.TypeCode == 1000)
                        {
                            string resultString = (string)curVal.Value;
                            results.Add(FieldName, resultString);
                            break;
                        }
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Older-format counterpart of GetXDataValueGKTR2020 that reads under the "SKAITOP_" prefix
        /// instead of "SKAITOP2_".
        /// </summary>
        public static string GetXDataValueGKTR2014(this Entity ent, string FieldName)
        {
            string resultString = "";
            ResultBuffer rb = ent.GetXDataForApplication("SKAITOP_" + FieldName);
            if(rb != null)
            {
                ResultBufferEnumerator rbe = rb.GetEnumerator();
                while (rbe.MoveNext())
                {
                    TypedValue curVal = rbe.Current;
                    if (curVal.TypeCode == 1000)
                    {
                        resultString = (string)curVal.Value;
                        break;
                    }
                }
            }
            return resultString;
        }

        /// <summary>
        /// Writes each key/value of data as a separate "SKAITOP2_" application, registering missing
        /// application names first. With ClearFromIncompatible, and only when a TIO row is found,
        /// every old-format "SKAITOP_" application is removed first. Any "SKAITOP2_" application
        /// whose suffix is not contained in the row's SavybiuSarasas is removed too. An empty value
        /// deletes that field instead of storing it.
        /// </summary>
        public static void AttachXDataGKTR2020(this Entity ent, Transaction acTrans, Dictionary<string, string> data, bool ClearFromIncompatible = false)
        {
            if (!ent.IsWriteEnabled) ent.UpgradeOpen();
            ResultBuffer rb;
            if (ClearFromIncompatible && ent.XData != null)
            {
                SkaiTopasDataSet.TIO_Row TIOrow = ent.GetTIOrow(acTrans);
                if (TIOrow != null)
                {
                    ResultBufferEnumerator rbe = ent.XData.GetEnumerator();
                    while (rbe.MoveNext())
                    {
                        TypedValue curVal = rbe.Current;
                        // Group code 1001 items are application names; only these mark where each
                        // application's block of xdata starts.
                        if (curVal.TypeCode == 1001)
                        {
                            string val = curVal.Value.ToString();
                            if (val.StartsWith("SKAITOP_"))
                            {
                                // Assigning a buffer that holds only the application name removes
                                // all xdata for that application and leaves the others in place.
                                ent.XData = new ResultBuffer(curVal);
                            }
                            else if (val.StartsWith("SKAITOP2_"))
                            {
                                val = val.Substring("SKAITOP2_".Length);
                                if (!TIOrow.SavybiuSarasas.Contains(val))
                                {
                                    ent.XData = new ResultBuffer(curVal);
                                }
                                
                            }                            
                        }
                    }
                }
            }
            // An application name must be in the registered application table before xdata can be
            // attached under it. The table is upgraded to write only when a new record has to be
            // added.
            RegAppTable acRegAppTbl = (RegAppTable)acTrans.GetObject(ent.Database.RegAppTableId, OpenMode.ForRead);
            foreach (string FieldName in data.Keys)
            {
                string resultString = data[FieldName];
                string AppName = "SKAITOP2_" + FieldName;
                if (!acRegAppTbl.Has(AppName))
                {
                    var regAppTblRec = new RegAppTableRecord();
                    regAppTblRec.Name = AppName;
                    if (!acRegAppTbl.IsWriteEnabled) acRegAppTbl.UpgradeOpen();
                    acRegAppTbl.Add(regAppTblRec);
                    acTrans.AddNewlyCreatedDBObject(regAppTblRec, true);
                }
                // Clears any previous value for this field first, so an empty string in data
                // leaves the field removed rather than unchanged.
                ent.XData = new ResultBuffer(new TypedValue(1001, AppName));
                rb = new ResultBuffer();
                // Example: data {"ABC": "12"} stores application "SKAITOP2_ABC" with the string
                // "12". data {"ABC": ""} stops after the clearing step above.
                if (resultString.Length > 0)
                {
                    rb.Add(new TypedValue(1001, AppName));
                    rb.Add(new TypedValue(1000, resultString));
                    ent.XData = rb;
                }
            }
        }

        /// <summary>
        /// Reads the link GUID from the "SKAITOP2_GUID" Xrecord in the entity's extension
        /// dictionary, taking the first item's value. Returns an empty string when there is no
        /// extension dictionary, no such entry or no data.
        /// </summary>
        public static string GetLinkGuidGKTR2020(this Entity ent, Transaction acTrans)
        {
            string resultString = "";
            if (!ent.ExtensionDictionary.IsNull)
            {
                DBDictionary extDict = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForRead);
                if (extDict.Contains("SKAITOP2_GUID"))
                {
                    Xrecord xRec = (Xrecord)acTrans.GetObject(extDict.GetAt("SKAITOP2_GUID"), OpenMode.ForRead);
                    if (xRec.Data != null)
                    {
                        TypedValue[] curValues = xRec.Data.AsArray();
                        resultString = (string)curValues[0].Value;
                    }
                }
            }
            return resultString;
        }

        /// <summary>
        /// Same lookup as GetLinkGuidGKTR2020, but for the "SKAITOP2_DIRPOINTPIPEGUID" entry.
        /// </summary>
        public static string GetDirPointPipeLinkGuidGKTR2020(this Entity ent, Transaction acTrans)
        {
            string resultString = "";
            if (!ent.ExtensionDictionary.IsNull)
            {
                DBDictionary extDict = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForRead);
                if (extDict.Contains("SKAITOP2_DIRPOINTPIPEGUID"))
                {
                    Xrecord xRec = (Xrecord)acTrans.GetObject(extDict.GetAt("SKAITOP2_DIRPOINTPIPEGUID"), OpenMode.ForRead);
                    if (xRec.Data != null)
                    {
                        TypedValue[] curValues = xRec.Data.AsArray();
                        resultString = (string)curValues[0].Value;
                    }
                }
            }
            return resultString;
        }

        /// <summary>
        /// Older-format lookup that reads the "SKAITOP_GUID" entry instead of "SKAITOP2_GUID".
        /// </summary>
        public static string GetLinkGuidGKTR2014(this Entity ent, Transaction acTrans)
        {
            string resultString = "";
            if (!ent.ExtensionDictionary.IsNull)
            {
                DBDictionary extDict = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForRead);
                if (extDict.Contains("SKAITOP_GUID"))
                {
                    Xrecord xRec = (Xrecord)acTrans.GetObject(extDict.GetAt("SKAITOP_GUID"), OpenMode.ForRead);
                    if (xRec.Data != null)
                    {
                        TypedValue[] curValues = xRec.Data.AsArray();
                        resultString = (string)curValues[0].Value;
                    }
                }
            }
            return resultString;
        }

        /// <summary>
        /// Stores UID as a single group code 1 value in the "SKAITOP2_GUID" Xrecord, creating the
        /// extension dictionary and the Xrecord when they are missing. An empty UID removes the
        /// entry instead. GetLinkGuidGKTR2020 reads back the value written here.
        /// </summary>
        public static void SaveLinkGuidGKTR2020(this Entity ent, Transaction acTrans, string UID)
        {
            if(UID.Length > 0)
            {
                // The entity's write state on entry is remembered. If it was write-enabled, it is
                // downgraded while the dictionary is edited and upgraded again at the end.
                bool EntIsWriteEnabled = ent.IsWriteEnabled;
                if (ent.ExtensionDictionary.IsNull)
                {
                    if (!ent.IsWriteEnabled) ent.UpgradeOpen();
                    // Creating the extension dictionary needs the entity open for write, hence the
                    // upgrade just before.
                    ent.CreateExtensionDictionary();
                }
                if (EntIsWriteEnabled) ent.DowngradeOpen();
                DBDictionary extDict = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForWrite, false);
                if (extDict.Contains("SKAITOP2_GUID"))
                {
                    Xrecord xRec = (Xrecord)acTrans.GetObject(extDict.GetAt("SKAITOP2_GUID"), OpenMode.ForWrite);
                    xRec.Data = new ResultBuffer(new TypedValue(1, UID));
                }
                else
                {
                    Xrecord xRec = new Xrecord();
                    xRec.Data = new ResultBuffer(new TypedValue(1, UID));
                    extDict.SetAt("SKAITOP2_GUID", xRec);
                    // A new Xrecord must be added to the transaction after SetAt so that it is
                    // committed or aborted with the rest.
                    acTrans.AddNewlyCreatedDBObject(xRec, true);
                }
                if (EntIsWriteEnabled) ent.UpgradeOpen();
            }
            else
            {
                // An empty UID deletes the stored GUID. If there is no dictionary or no entry,
                // nothing changes.
                if (!ent.ExtensionDictionary.IsNull)
                {
                    DBDictionary extDict = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForRead);
                    if (extDict.Contains("SKAITOP2_GUID"))
                    {
                        extDict.UpgradeOpen();
                        extDict.Remove("SKAITOP2_GUID");
                    }
                }
            }
        }

        /// <summary>
        /// Same store-or-remove logic as SaveLinkGuidGKTR2020, applied to the
        /// "SKAITOP2_DIRPOINTPIPEGUID" entry read by GetDirPointPipeLinkGuidGKTR2020.
        /// </summary>
        public static void SaveDirPointPipeLinkGuidGKTR2020(this Entity ent, Transaction acTrans, string UID)
        {
            if (UID.Length > 0)
            {
                bool EntIsWriteEnabled = ent.IsWriteEnabled;
                if (ent.ExtensionDictionary.IsNull)
                {
                    if (!ent.IsWriteEnabled) ent.UpgradeOpen();
                    ent.CreateExtensionDictionary();
                }
                if (EntIsWriteEnabled) ent.DowngradeOpen();
                DBDictionary extDict = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForWrite, false);
                if (extDict.Contains("SKAITOP2_DIRPOINTPIPEGUID"))
                {
                    Xrecord xRec = (Xrecord)acTrans.GetObject(extDict.GetAt("SKAITOP2_DIRPOINTPIPEGUID"), OpenMode.ForWrite);
                    xRec.Data = new ResultBuffer(new TypedValue(1, UID));
                }
                else
                {
                    Xrecord xRec = new Xrecord();
                    xRec.Data = new ResultBuffer(new TypedValue(1, UID));
                    extDict.SetAt("SKAITOP2_DIRPOINTPIPEGUID", xRec);
                    acTrans.AddNewlyCreatedDBObject(xRec, true);
                }
                if (EntIsWriteEnabled) ent.UpgradeOpen();
            }
            else
            {
                if (!ent.ExtensionDictionary.IsNull)
                {
                    DBDictionary extDict = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForRead);
                    if (extDict.Contains("SKAITOP2_DIRPOINTPIPEGUID"))
                    {
                        extDict.UpgradeOpen();
                        extDict.Remove("SKAITOP2_DIRPOINTPIPEGUID");
                    }
                }
            }
        }

        /// <summary>
        /// Removes the xdata of every registered application whose name, with "SKAITOP2_" stripped,
        /// is not in retainedFieldsGKTR2020. Example: "SKAITOP2_ABC" is kept only if "ABC" is
        /// listed. An application without that prefix is compared by its full name, so it is
        /// removed unless that name is listed. Entities with no xdata are left unopened.
        /// </summary>
        public static void EraseUnnecessaryXDATA(this Entity ent, List<string> retainedFieldsGKTR2020)
        {
            ResultBuffer resBuf = ent.XData;
            if(resBuf != null)
            {
                ent.UpgradeOpen();
                ResultBufferEnumerator rbe = resBuf.GetEnumerator();
                while (rbe.MoveNext())
                {
                    var curVal = rbe.Current;
                    if(curVal.TypeCode == 1001)
                    {
                        string val = curVal.Value.ToString();
                        string AppName = val.Replace("SKAITOP2_", "");
                        if (!retainedFieldsGKTR2020.Contains(AppName))
                        {
                            // As in AttachXDataGKTR2020, a buffer holding only the application
                            // name clears that application's data.
                            ent.XData = new ResultBuffer(new TypedValue(1001, val));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies a TIO row to the entity. Layer and linetype are both set to the row's Kodas, so
        /// a layer and a linetype with that name are expected to exist. Lineweight and color index
        /// come from Storis and Spalva unless ChangeColorLineWeight is false.
        /// </summary>
        public static void SetPropertiesByGKTR2020(this Entity ent, Transaction acTrans, SkaiTopasDataSet.TIO_Row TIOrow, bool ChangeColorLineWeight = true)
        {
            ent.UpgradeOpen();
            string TIOkodas = TIOrow.Kodas;
            ent.Layer = TIOkodas;
            ent.Linetype = TIOkodas;
            if (ChangeColorLineWeight)
            {
                ent.LineWeight = (LineWeight)TIOrow.Storis;
                ent.ColorIndex = (int)TIOrow.Spalva;
            }
            // Hatches also get the same code as a custom-defined pattern name, scaled by the
            // database's global linetype scale (Ltscale).
            if(ent.ObjectId.ObjectClass.DxfName == "HATCH")
            {
                Hatch hatch = (Hatch)ent;
                hatch.SetHatchPattern(HatchPatternType.CustomDefined, TIOkodas);
                hatch.PatternScale = ent.Database.Ltscale;
            }
        }

        /// <summary>
        /// Convenience overload that resolves the row from the entity's ObjectId via the ObjectId
        /// overload below, so the entity is reopened for read through acTrans.
        /// </summary>
        public static SkaiTopasDataSet.TIO_Row GetTIOrow(this Entity ent, Transaction acTrans)
        {
            return GetTIOrow(ent.ObjectId, acTrans);
        }

        /// <summary>
        /// Returns the angle for a label block placed at pickPoint on a lightweight polyline or
        /// multiline (converted with ToPolyline). insPoint is set to the closest point on the
        /// curve, using extended segments. The rotation comes from GetAnnotationRotation of the
        /// first arc or line segment that contains that point within 0.0001. Other entity types, or
        /// no matching segment, give 0 and leave insPoint equal to pickPoint.
        /// </summary>
        public static double GetIdBlockRefRotation(this Entity ent, Point3d pickPoint, out Point3d insPoint)
        {
            insPoint = pickPoint;
            double IdBlockRefRotation = 0;
            Polyline polyline = null;
            if (ent.ObjectId.ObjectClass.DxfName == "MLINE")
            {
                polyline = ((Mline)ent).ToPolyline();
            }
            else if (ent.ObjectId.ObjectClass.DxfName == "LWPOLYLINE")
            {
                polyline = (Polyline)ent;
            }
            if(polyline != null)
            {
                insPoint = polyline.GetClosestPointTo(pickPoint, true);
                // Segments that are neither arc nor line (for example the index past the last
                // vertex of an open polyline) produce no segment and are skipped.
                for (int i = 0; i <= polyline.NumberOfVertices - 1; i++)
                {
                    Curve3d segment = null;
                    if (polyline.GetSegmentType(i) == SegmentType.Arc)
                    {
                        segment = polyline.GetArcSegmentAt(i);
                    }
                    else if (polyline.GetSegmentType(i) == SegmentType.Line)
                    {
                        segment = polyline.GetLineSegmentAt(i);
                    }
                    if ((segment != null))
                    {
                        if (segment.IsOn(insPoint, new Tolerance(0.0001,0.0001)))
                        {
                            IdBlockRefRotation = segment.GetAnnotationRotation();
                            break;
                        }
                    }
                }
            }
            return IdBlockRefRotation;
        }

        /// <summary>
        /// Projects pickPoint onto a lightweight polyline, or onto the polyline made from a
        /// multiline, using extended segments. For any other entity type pickPoint is returned
        /// unchanged.
        /// </summary>
        public static Point3d GetIdBlockRefPosition(this Entity ent, Point3d pickPoint)
        {
            Point3d insertionPoint = pickPoint;
            if (ent.ObjectId.ObjectClass.DxfName == "LWPOLYLINE")
            {
                Polyline polyLine = (Polyline)ent;
                insertionPoint = polyLine.GetClosestPointTo(pickPoint, true);
            }
            else if (ent.ObjectId.ObjectClass.DxfName == "MLINE")
            {
                Polyline polyLine = ((Mline)ent).ToPolyline();
                insertionPoint = insertionPoint = polyLine.GetClosestPointTo(pickPoint, true);
            }
            return insertionPoint;
        }

        /// <summary>
        /// Picks a default label position without a pick point: the midpoint along the length for
        /// polylines and multilines, otherwise the centre of the geometric extents. For hatches the
        /// centre is moved next to an inner loop when it does not lie on the hatch.
        /// </summary>
        public static Point3d GetIdBlockRefPosition(this Entity ent)
        {
            Extents3d BoundingBox = ent.GeometricExtents;
            // Halving the vector from MaxPoint to MinPoint and adding it to MaxPoint gives the box
            // centre. Example: Max (10,4), Min (0,0) gives vector (-5,-2) and centre (5,2).
            var pDirectionIns = BoundingBox.MaxPoint.GetVectorTo(BoundingBox.MinPoint).DivideBy(2);
            Point3d insertionPoint = BoundingBox.MaxPoint.Add(pDirectionIns);
            if (ent.ObjectId.ObjectClass.DxfName == "LWPOLYLINE")
            {
                Polyline polyLine = (Polyline)ent;
                insertionPoint = polyLine.GetPointAtParameter(polyLine.GetParameterAtDistance(polyLine.Length / 2));
            }
            else if (ent.ObjectId.ObjectClass.DxfName == "MLINE")
            {
                Polyline polyLine = ((Mline)ent).ToPolyline();
                insertionPoint = polyLine.GetPointAtParameter(polyLine.GetParameterAtDistance(polyLine.Length / 2));
            }
            else if (ent.ObjectId.ObjectClass.DxfName == "HATCH")
            {
                Hatch hatch = (Hatch)ent;
                // A centre that is not on the hatch, for example inside a hole, is moved next to
                // the first non-outermost loop. If the hatch has no such loop, the box centre is
                // kept.
                if (!IsOnHatch(insertionPoint, hatch, MyConstants.IDpointTolerance))
                {
                    for (int i = 0; i < hatch.NumberOfLoops; i++)
                    {
                        HatchLoop loop = hatch.GetLoopAt(i);
                        if (!loop.IsOutermost())
                        {
                            // The loop is approximated by points (0.01 passed to ToPoints2d) and
                            // rebuilt as a zero-width lightweight polyline so that
                            // GetClosestPointTo can be used on it.
                            List<Point2d> points = loop.ToPoints2d(0.01);
                            
                            Polyline polyline = new Polyline();
                            int n = -1;
                            foreach (var p in points)
                            {
                                n++;
                                polyline.AddVertexAt(n, p, 0, 0, 0);
                            }
                            Point3d curvePnt;
                            Vector3d dVec;
                            curvePnt = polyline.GetClosestPointTo(insertionPoint, false);
                            dVec = curvePnt.GetVectorTo(insertionPoint);
                            // Unit vector from the nearest loop point toward the centre, scaled to
                            // 0.05 drawing units. The candidate is first tried 0.05 toward the
                            // centre.
                            Vector3d vec = dVec.DivideBy(dVec.Length).MultiplyBy(0.05);
                            Point3d closestPoint = curvePnt.Add(vec);
                            // If the candidate toward the centre is not on the hatch, the point
                            // 0.05 on the other side of the loop is used without a further check.
                            // Both branches break, so only the first inner loop is ever tried.
                            if (!IsOnHatch(closestPoint, hatch, MyConstants.IDpointTolerance))
                            {
                                closestPoint = curvePnt.Subtract(vec);
                                insertionPoint = closestPoint;
                                break;
                            }
                            else
                            {
                                insertionPoint = closestPoint;
                                break;
                            }
                        }
                    }
                }
            }
            return insertionPoint;
        }

        /// <summary>
        /// Copies layer, linetype, color, linetype scale, lineweight and transparency from
        /// CopyEntity to PasteEntity. Type-specific properties are copied only when both entities
        /// share the DXF type INSERT, LWPOLYLINE or HATCH. Block scale, polyline
        /// elevation/thickness/linetype generation/width, and hatch pattern settings are handled
        /// this way; other combinations get just the common properties.
        /// </summary>
        public static void CopyProperties(this Entity CopyEntity, ref Entity PasteEntity, bool SetOrigin = false)
        {
            if (!PasteEntity.IsWriteEnabled) PasteEntity.UpgradeOpen();

            PasteEntity.Layer = CopyEntity.Layer;
            PasteEntity.Linetype = CopyEntity.Linetype;
            PasteEntity.Color = CopyEntity.Color;
            PasteEntity.LinetypeScale = CopyEntity.LinetypeScale;
            PasteEntity.LineWeight = CopyEntity.LineWeight;
            PasteEntity.Transparency = CopyEntity.Transparency;
            string dxfNameOriginEnt = CopyEntity.ObjectId.ObjectClass.DxfName;
            string dxfNamePasteEnt = PasteEntity.ObjectId.ObjectClass.DxfName;
            if (dxfNameOriginEnt == "INSERT" && dxfNamePasteEnt == "INSERT")
            {
                BlockReference originReference = (BlockReference)CopyEntity;
                BlockReference modifiedReference = (BlockReference)PasteEntity;
                modifiedReference.ScaleFactors = originReference.ScaleFactors;
            }
            else if (dxfNameOriginEnt == "LWPOLYLINE" && dxfNamePasteEnt == "LWPOLYLINE")
            {
                Polyline originPline = (Polyline)CopyEntity;
                Polyline modifiedPline = (Polyline)PasteEntity;
                modifiedPline.Elevation = originPline.Elevation;
                modifiedPline.Thickness = originPline.Thickness;
                modifiedPline.Plinegen = originPline.Plinegen;
                modifiedPline.ConstantWidth = originPline.ConstantWidth;
            }
            else if (dxfNameOriginEnt == "HATCH" && dxfNamePasteEnt == "HATCH")
            {
                Hatch originHatch = (Hatch)CopyEntity;
                Hatch modifiedHatch = (Hatch)PasteEntity;
                if (SetOrigin)
                {
                    // When SetOrigin is true, the pattern origin is moved to the target hatch's
                    // own default label position from GetIdBlockRefPosition(), flattened to 2D.
                    modifiedHatch.Origin = PasteEntity.GetIdBlockRefPosition().ToPoint2d();
                }
                modifiedHatch.SetHatchPattern(originHatch.PatternType, originHatch.PatternName);
                // Scale, spacing and angle are copied only for non-solid patterns.
                if (!modifiedHatch.IsSolidFill)
                {
                    modifiedHatch.PatternScale = originHatch.PatternScale;
                    modifiedHatch.PatternSpace = originHatch.PatternSpace;
                    modifiedHatch.PatternAngle = originHatch.PatternAngle;
                }
                modifiedHatch.Elevation = originHatch.Elevation;
                modifiedHatch.BackgroundColor = originHatch.BackgroundColor;
            }
        }

        /// <summary>
        /// Resets the entity to layer "0" with lineweight (-1), linetype and color index 256 all
        /// set to ByLayer, and linetype scale 1.
        /// </summary>
        public static void SetPropertiesToZero(this Entity ent)
        {
            if (!ent.IsWriteEnabled) ent.UpgradeOpen();
            ent.Layer = "0";
            ent.LineWeight = (LineWeight)(-1);
            ent.LinetypeScale = 1;
            ent.Linetype = "ByLayer";
            ent.ColorIndex = 256;
        }

        /// <summary>
        /// Looks up the TIO row by Kodas using type-specific fallbacks. A block reference uses its
        /// OriginName. A hatch tries its pattern name, then its layer. A multiline tries its style
        /// name, then its layer. Other DXF types return null, as does any entity where no candidate
        /// matches.
        /// </summary>
        public static SkaiTopasDataSet.TIO_Row GetTIOrow(this ObjectId EntId, Transaction acTrans)
        {
            SkaiTopasDataSet.TIO_Row result = null;
            string DxfName = EntId.ObjectClass.DxfName;

            if (DxfName == "INSERT") 
            {
                BlockReference ent = (BlockReference)acTrans.GetObject(EntId, OpenMode.ForRead);
                result = MyCommands.DataSet.TIO.FindByKodas(ent.OriginName());
            }

            else if (DxfName == "HATCH")
            {
                Hatch ent = (Hatch)acTrans.GetObject(EntId, OpenMode.ForRead);
                result = MyCommands.DataSet.TIO.FindByKodas(ent.PatternName);
                if (result == null) result = MyCommands.DataSet.TIO.FindByKodas(ent.Layer);
            }

            else if (DxfName == "MLINE")
            {
                Mline ent = (Mline)acTrans.GetObject(EntId, OpenMode.ForRead);
                MlineStyle mlineStyle = (MlineStyle)acTrans.GetObject(ent.Style, OpenMode.ForRead);
                result = MyCommands.DataSet.TIO.FindByKodas(mlineStyle.Name);
                if (result == null) result = MyCommands.DataSet.TIO.FindByKodas(ent.Layer);
            }

            else if (DxfName == "LWPOLYLINE")
            {
                Polyline lwPolylineEnt = (Polyline)acTrans.GetObject(EntId, OpenMode.ForRead);
                result = MyCommands.DataSet.TIO.FindByKodas(lwPolylineEnt.Linetype);

                // A lightweight polyline tries its linetype first and then its layer, except that
                // the layer is skipped when it is "2801".
                if (result == null && lwPolylineEnt.Layer != "2801")
                {
                    result = MyCommands.DataSet.TIO.FindByKodas(lwPolylineEnt.Layer);
                }
                if (result == null)
                {
                    // As a last resort, two specific linetype names are mapped to fixed codes.
                    if (lwPolylineEnt.Linetype == "__XY_13") result = MyCommands.DataSet.TIO.FindByKodas("_XY");
                    if (lwPolylineEnt.Linetype == "2801_14") result = MyCommands.DataSet.TIO.FindByKodas("0001");
                }
            }

            else if (DxfName == "TEXT")
            {
                // Text tries its linetype, then its layer, then one fixed linetype-to-code
                // mapping.
                DBText ent = (DBText)acTrans.GetObject(EntId, OpenMode.ForRead);
                result = MyCommands.DataSet.TIO.FindByKodas(ent.Linetype);
                if (result == null)
                {
                    result = MyCommands.DataSet.TIO.FindByKodas(ent.Layer);
                }
                if (result == null && ent.Linetype == "__XY_12")
                {
                    result = MyCommands.DataSet.TIO.FindByKodas("_XY");
                }
            }

            return result;
        }

        /// <summary>
        /// Finds the model-space entity that a label block reference belongs to. The candidate is a
        /// lightweight polyline, hatch or multiline whose linetype or layer equals the block's
        /// OriginName and whose "SKAITOP2_GUID" link matches the block's own. Returns ObjectId.Null
        /// when the block has no GUID or no candidate matches, and the first match when several do.
        /// </summary>
        public static ObjectId GetEntityIdByIdBlockRefId(this ObjectId IdBlockRefId, Transaction acTrans)
        {
            ObjectId resultId = ObjectId.Null;
            BlockReference IdBlockRef = (BlockReference)acTrans.GetObject(IdBlockRefId, OpenMode.ForRead);
            string IdName = IdBlockRef.OriginName();
            string IdBlockRefGuid = IdBlockRef.GetLinkGuidGKTR2020(acTrans);
            if(IdBlockRefGuid.Length > 0)
            {
                BlockTable blockTable = (BlockTable)acTrans.GetObject(IdBlockRef.Database.BlockTableId, OpenMode.ForRead);
                BlockTableRecord bltRec = (BlockTableRecord)acTrans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                foreach (ObjectId entId in bltRec)
                {
                    // The check uses runtime class names (ObjectClass.Name) rather than the DXF
                    // names used elsewhere, so no entity outside these three classes is opened.
                    if (entId.ObjectClass.Name == "AcDbPolyline" ||
                        entId.ObjectClass.Name == "AcDbHatch" ||
                        entId.ObjectClass.Name == "AcDbMline")
                    {
                        Entity ent = (Entity)acTrans.GetObject(entId, OpenMode.ForRead);
                        if (ent.Linetype == IdName || ent.Layer == IdName)
                        {
                            string entGuid = ent.GetLinkGuidGKTR2020(acTrans);
                            if (IdBlockRefGuid == entGuid)
                            {
                                resultId = ent.ObjectId;
                                break;
                            }
                        }
                    }
                }
            }
            return resultId;
        }

    }
}
