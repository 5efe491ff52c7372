/*
 * Extension methods on AutoCAD entities that read and write SkaiTopas attributes, set an entity's
 * appearance, and place an id marker on its geometry. Attributes are stored as XDATA where each
 * field has its own registered application name: "SKAITOP2_" plus the field name for GKTR2020, and
 * "SKAITOP_" plus the field name for GKTR2014. Linked GUIDs are stored as single-value Xrecords in
 * the entity's extension dictionary. All methods work on an entity opened through the caller's
 * transaction, and the writing methods upgrade the open mode themselves. Styling methods take the
 * layer, linetype and hatch pattern names from a TIO row code. Placement methods project points
 * onto LWPOLYLINE and MLINE geometry (an MLINE is first converted to a polyline) or search inside
 * hatches.
 */
using SkaiTopas;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;

namespace SkaiTopas
{
    public static partial class MyExtensions
    {
        /// <summary>
        /// Gets value of specified field from XDATA.
        /// </summary>
        /// <param name="FieldName">Name of field without prefix of GKTR2020 SkaiTopas ('SKAITOP2_')</param>
        public static string GetXDataValueGKTR2020(this Entity ent, string FieldName)
        {
            // An empty string is returned both when the field is absent and when no ASCII string
            // is stored, so callers cannot tell the two apart.
            string value = "";
            // Each field lives under its own application name: FieldName "KODAS" is read from the
            // XDATA of "SKAITOP2_KODAS". The call yields null when the entity carries no data for
            // that name.
            ResultBuffer resBuff = ent.GetXDataForApplication("SKAITOP2_" + FieldName);
            if (resBuff != null)
            {
                ResultBufferEnumerator rbe = resBuff.GetEnumerator();
                while (rbe.MoveNext())
                {
                    TypedValue tVal = rbe.Current;
                    // The buffer starts with the 1001 application-name entry. Only the first 1000
                    // ASCII string after it is returned, and any later values are ignored.
                    if (tVal.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                    {
                        value = tVal.Value.ToString();
                        break;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// This is the batch form of GetXDataValueGKTR2020. A field with no XDATA or no ASCII
        /// string is left out of the result rather than mapped to "", so callers must check for the
        /// key. A name listed twice in FieldNames that has data makes the second Add throw.
        /// </summary>
        public static Dictionary<string, string> GetXDataValuesGKTR2020(this Entity ent, List<string> FieldNames)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            foreach (string fieldName in FieldNames)
            {
                ResultBuffer resBuff = ent.GetXDataForApplication("SKAITOP2_" + fieldName);
                if (resBuff != null)
                {
                    ResultBufferEnumerator rbe = resBuff.GetEnumerator();
                    while (rbe.MoveNext())
                    {
                        TypedValue tVal = rbe.Current;
                        if (tVal.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                        {
                            string value = tVal.Value.ToString();
                            dictionary.Add(fieldName, value);
                            break;
                        }
                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Gets value of specified field from XDATA.
        /// </summary>
        /// <param name="FieldName">Name of field without prefix of GKTR2014 SkaiTopas ('SKAITOP_')</param>
        public static string GetXDataValueGKTR2014(this Entity ent, string FieldName)
        {
            string value = "";
            // "SKAITOP2_..." names do not start with "SKAITOP_", so GKTR2014 and GKTR2020 fields
            // never share an application name.
            ResultBuffer resBuff = ent.GetXDataForApplication("SKAITOP_" + FieldName);
            if (resBuff != null)
            {
                ResultBufferEnumerator rbe = resBuff.GetEnumerator();
                while (rbe.MoveNext())
                {
                    TypedValue tVal = rbe.Current;
                    if (tVal.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                    {
                        value = tVal.Value.ToString();
                        break;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Writes each dictionary entry as the XDATA of its own "SKAITOP2_" application. An empty
        /// value removes the field, and a null value throws at the Length check.
        /// </summary>
        public static void AttachXDataGKTR2020(this Entity ent, Transaction acTrans, Dictionary<string, string> data, bool ClearFromIncompatible = false)
        {
            // Assigning XData requires the entity to be open for write.
            if (!ent.IsWriteEnabled)
                ent.UpgradeOpen();

            #region Clear XData from incompatible versions

            if (ClearFromIncompatible)
            {
                if (ent.XData != null)
                {
                    // Cleanup runs only when a TIO row is found for the entity, because the list
                    // of kept GKTR2020 fields comes from that row. Without a row, nothing is
                    // erased.
                    SkaiTopasDataSet.TIO_Row curRow = GetTIOrow(ent, acTrans);
                    if (curRow != null)
                    {
                        // The enumeration walks the buffer read once here, while each erase
                        // assigns a new buffer to the entity.
                        ResultBufferEnumerator rbe0 = ent.XData.GetEnumerator();
                        while (rbe0.MoveNext())
                        {
                            TypedValue tVal0 = rbe0.Current;
                            if (tVal0.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                            {
                                string regAppName = tVal0.Value.ToString();
                                // This branch catches only GKTR2014 names, since GKTR2020 names do
                                // not begin with "SKAITOP_".
                                if (regAppName.StartsWith("SKAITOP_"))
                                {
                                    // A buffer holding only the application name removes that
                                    // application's XDATA from the entity and leaves the other
                                    // applications' data in place.
                                    ent.XData = new ResultBuffer(tVal0);
                                    continue; // erase all GKTR2014 XData
                                }
                                else if (regAppName.StartsWith("SKAITOP2_"))
                                {
                                    regAppName = regAppName.Substring("SKAITOP2_".Length); // erase GKTR2020 XData which don't exist in current schema
                                    // For example, if the row's list contains "KODAS", then
                                    // SKAITOP2_KODAS stays and SKAITOP2_PLOTAS is erased.
                                    // Applications that are not SkaiTopas are never touched here.
                                    if (!curRow.SavybiuSarasas.Contains(regAppName))
                                    {
                                        ent.XData = new ResultBuffer(tVal0);
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            #endregion

            #region Save XData

            // The table is opened for read and upgraded only when a new name has to be registered.
            RegAppTable rat = (RegAppTable)acTrans.GetObject(ent.Database.RegAppTableId, OpenMode.ForRead);
            foreach (string fieldName in data.Keys)
            {
                string value = data[fieldName];
                string regAppName = "SKAITOP2_" + fieldName;

                #region has this xdata such field been registered in RegAppTable

                // An application name must exist in the drawing's RegAppTable before XDATA can be
                // attached under it. The new record is added to the transaction so it commits or
                // rolls back with the rest.
                if (!rat.Has(regAppName))
                {
                    RegAppTableRecord ratr = new RegAppTableRecord();
                    ratr.Name = regAppName;

                    if (!rat.IsWriteEnabled) rat.UpgradeOpen();
                    rat.Add(ratr);
                    acTrans.AddNewlyCreatedDBObject(ratr, true);
                }

                #endregion

                #region save XDATA

                // The field's old data is erased first, so an empty value leaves the field removed
                // instead of keeping a stale value.
                ent.XData = new ResultBuffer(new TypedValue[] { new TypedValue((int)DxfCode.ExtendedDataRegAppName, regAppName) });
                ResultBuffer resBuff = new ResultBuffer();
                // For example, {"KODAS": "ABC"} ends as [1001 SKAITOP2_KODAS, 1000 ABC], while
                // {"KODAS": ""} stops after the erase above.
                if (value.Length > 0)
                {
                    resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, regAppName));
                    resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, value));
                    ent.XData = resBuff;
                }

                #endregion
            }

            #endregion
        }

        /// <summary>
        /// Gets linked guid from '.SKAITOP2_GUID'.
        /// </summary>
        public static string GetLinkGuidGKTR2020(this Entity ent, Transaction acTrans)
        {
            // Returns "" when there is no extension dictionary, no "SKAITOP2_GUID" entry, or an
            // Xrecord without data. Otherwise it returns the text of the first value, which is the
            // single Text value that SaveLinkGuidGKTR2020 writes.
            string value = "";
            if (!ent.ExtensionDictionary.IsNull)
            {
                DBDictionary dbDict = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForRead);
                if (dbDict.Contains("SKAITOP2_GUID"))
                {
                    Xrecord record = (Xrecord)acTrans.GetObject(dbDict.GetAt("SKAITOP2_GUID"), OpenMode.ForRead);
                    if (record.Data != (ResultBuffer)null)
                    {
                        TypedValue[] data = record.Data.AsArray();
                        value = data[0].Value.ToString();
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Gets dirpoint pipe linked guid from '.SKAITOP2_DIRPOINTPIPEGUID'.
        /// </summary>
        public static string GetDirPointPipeLinkGuidGKTR2020(this Entity ent, Transaction acTrans)
        {
            // Reads the same way as GetLinkGuidGKTR2020, but from the "SKAITOP2_DIRPOINTPIPEGUID"
            // entry written by SaveDirPointPipeLinkGuidGKTR2020.
            string value = "";
            if (!ent.ExtensionDictionary.IsNull)
            {
                DBDictionary dbDict = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForRead);
                if (dbDict.Contains("SKAITOP2_DIRPOINTPIPEGUID"))
                {
                    Xrecord record = (Xrecord)acTrans.GetObject(dbDict.GetAt("SKAITOP2_DIRPOINTPIPEGUID"), OpenMode.ForRead);
                    if (record.Data != (ResultBuffer)null)
                    {
                        TypedValue[] data = record.Data.AsArray();
                        value = data[0].Value.ToString();
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Gets linked guid from '.SKAITOP_GUID'.
        /// </summary>
        public static string GetLinkGuidGKTR2014(this Entity ent, Transaction acTrans)
        {
            // Reads the same way as the GKTR2020 reader, but from the GKTR2014 key "SKAITOP_GUID".
            // None of these methods writes this key.
            string value = "";
            if (!ent.ExtensionDictionary.IsNull)
            {
                DBDictionary dbDict = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForRead);
                if (dbDict.Contains("SKAITOP_GUID"))
                {
                    Xrecord record = (Xrecord)acTrans.GetObject(dbDict.GetAt("SKAITOP_GUID"), OpenMode.ForRead);
                    if (record.Data != (ResultBuffer)null)
                    {
                        TypedValue[] data = record.Data.AsArray();
                        value = data[0].Value.ToString();
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Save linked guid to '.SKAITOP2_GUID'. If guid is empty erase xrecord from '.dict'. 
        /// </summary>
        public static void SaveLinkGuidGKTR2020(this Entity ent, Transaction acTrans, string UID)
        {
            // UID must not be null. An empty string selects deletion of the entry instead of a
            // write.
            if (UID.Length > 0)
            {
                // The open mode the caller passed in is recorded so it can be restored after the
                // dictionary is written.
                bool isWriteEnabled = ent.IsWriteEnabled;

                #region CreateExtensionDictionary

                // Creating the extension dictionary needs the entity open for write. An entity
                // that arrived open for read and took this path is still write-enabled on return.
                if (ent.ExtensionDictionary.IsNull)
                {
                    if (!ent.IsWriteEnabled) ent.UpgradeOpen();
                    ent.CreateExtensionDictionary();
                }

                #endregion

                // An entity that arrived open for write is downgraded while the dictionary and
                // Xrecord are written, and upgraded again at the end. The caller therefore gets it
                // back in the same mode.
                if (isWriteEnabled)
                    ent.DowngradeOpen();

                DBDictionary dbDict = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForWrite);
                if (dbDict.Contains("SKAITOP2_GUID"))
                {
                    Xrecord record = (Xrecord)acTrans.GetObject(dbDict.GetAt("SKAITOP2_GUID"), OpenMode.ForWrite);
                    // The whole Xrecord content is replaced by one DxfCode.Text value, which the
                    // reader picks up as its first element.
                    record.Data = new ResultBuffer(new TypedValue((int)DxfCode.Text, UID));
                }
                else
                {
                    Xrecord xrecord = new Xrecord();
                    xrecord.Data = new ResultBuffer(new TypedValue((int)DxfCode.Text, UID));
                    // SetAt hands ownership of the Xrecord to the dictionary, and
                    // AddNewlyCreatedDBObject ties it to the transaction's commit or abort.
                    dbDict.SetAt("SKAITOP2_GUID", xrecord);
                    acTrans.AddNewlyCreatedDBObject(xrecord, true);
                }
                if (isWriteEnabled)
                    ent.UpgradeOpen();
            }
            else
            {
                if (!ent.ExtensionDictionary.IsNull)
                {
                    // The dictionary is opened for read and upgraded only when there is an entry
                    // to remove. A missing dictionary or entry is a no-op.
                    DBDictionary dbDict = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForRead);
                    if (dbDict.Contains("SKAITOP2_GUID"))
                    {
                        dbDict.UpgradeOpen();
                        dbDict.Remove("SKAITOP2_GUID");
                    }
                }
            }
        }

        /// <summary>
        /// Save dirpoint pipe linked guid to '.SKAITOP2_DIRPOINTPIPEGUID'. If guid is empty erase xrecord from '.dict'.
        /// </summary>
        public static void SaveDirPointPipeLinkGuidGKTR2020(this Entity ent, Transaction acTrans, string UID)
        {
            // Follows the same steps as SaveLinkGuidGKTR2020, including the open-mode handling,
            // but under the key "SKAITOP2_DIRPOINTPIPEGUID".
            if (UID.Length > 0)
            {
                bool isWriteEnabled = ent.IsWriteEnabled;

                #region CreateExtensionDictionary

                if (ent.ExtensionDictionary.IsNull)
                {
                    if (!ent.IsWriteEnabled) ent.UpgradeOpen();
                    ent.CreateExtensionDictionary();
                }

                #endregion

                if (isWriteEnabled)
                    ent.DowngradeOpen();

                DBDictionary dbDict = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForWrite);
                if (dbDict.Contains("SKAITOP2_DIRPOINTPIPEGUID"))
                {
                    Xrecord record = (Xrecord)acTrans.GetObject(dbDict.GetAt("SKAITOP2_DIRPOINTPIPEGUID"), OpenMode.ForWrite);
                    record.Data = new ResultBuffer(new TypedValue((int)DxfCode.Text, UID));
                }
                else
                {
                    Xrecord xrecord = new Xrecord();
                    xrecord.Data = new ResultBuffer(new TypedValue((int)DxfCode.Text, UID));
                    dbDict.SetAt("SKAITOP2_DIRPOINTPIPEGUID", xrecord);
                    acTrans.AddNewlyCreatedDBObject(xrecord, true);
                }
                if (isWriteEnabled)
                    ent.UpgradeOpen();
            }
            else
            {
                if (!ent.ExtensionDictionary.IsNull)
                {
                    DBDictionary dbDict = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForRead);
                    if (dbDict.Contains("SKAITOP2_DIRPOINTPIPEGUID"))
                    {
                        dbDict.UpgradeOpen();
                        dbDict.Remove("SKAITOP2_DIRPOINTPIPEGUID");
                    }
                }
            }
        }

        /// <summary>
        /// Erase unnecessary xdata values
        /// </summary>
        /// <param name="retainedFieldsGKTR2020"></param>
        public static void EraseUnnecessaryXDATA(this Entity ent, List<string> retainedFieldsGKTR2020)
        {
            // retainedFieldsGKTR2020 holds field names without the "SKAITOP2_" prefix. Every other
            // application's XDATA is erased.
            ResultBuffer rb = ent.XData;
            if (rb != null)
            {
                // Erasing is done by assigning XData, which requires write access.
                ent.UpgradeOpen();

                ResultBufferEnumerator rbe = rb.GetEnumerator();
                while (rbe.MoveNext())
                {
                    TypedValue tVal = rbe.Current;
                    if (tVal.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                    {
                        string fullValue = tVal.Value.ToString();
                        // Replace strips the prefix wherever it occurs. Names of other
                        // applications, including GKTR2014 "SKAITOP_" ones, pass through unchanged
                        // and are erased unless their full name is in the list. For example, with
                        // the list ["KODAS"], SKAITOP2_KODAS stays, while SKAITOP2_PLOTAS and
                        // SKAITOP_KODAS go.
                        string value = fullValue.Replace("SKAITOP2_", "");
                        if (!retainedFieldsGKTR2020.Contains(value))
                        {
                            // A buffer holding only the application name removes that
                            // application's data from the entity.
                            ent.XData = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, fullValue));
                            continue;
                        }
                    }
                }
            }
        }

        public static void SetPropertiesByGKTR2020(this Entity ent, Transaction acTrans, SkaiTopasDataSet.TIO_Row TIOrow, bool ChangeColorLineWeight = true)
        {
            ent.UpgradeOpen();
            // The row code serves as the layer name, the linetype name and, for hatches, the
            // custom pattern name, so the drawing needs a layer and a linetype under that code.
            string Kodas = TIOrow.Kodas;

            ent.Layer = Kodas;
            ent.Linetype = Kodas;
            if (ChangeColorLineWeight)
            {
                // Storis is cast directly to the LineWeight enum, whose values are hundredths of a
                // millimetre (for example, 30 means 0.30 mm). Spalva is used as an AutoCAD color
                // index.
                ent.LineWeight = (LineWeight)TIOrow.Storis;
                ent.ColorIndex = (int)TIOrow.Spalva;
            }

            // The DXF class name is checked before casting, so only true hatches get the pattern
            // and scale.
            if (ent.ObjectId.ObjectClass.DxfName == "HATCH")
            {
                Hatch hatch = (Hatch)ent;
                hatch.SetHatchPattern(HatchPatternType.CustomDefined, Kodas);
                hatch.PatternScale = ent.Database.Ltscale; // ltype scale should be the same (for publishing) as hatch pattern scale
            }
        }

        /// <summary>
        /// Gets TIO row from property '.SKAITOP2_KODAS'. Returns null if couldn't find row.
        /// </summary>
        public static SkaiTopasDataSet.TIO_Row GetTIOrow(this Entity ent, Transaction acTrans)
        {
            // Delegates to the ObjectId overload, so entity and id callers resolve the row the
            // same way.
            return GetTIOrow(ent.ObjectId, acTrans);
        }

        /// <summary>
        /// Gets id block ref rotation using lwpolyline or mline. Method for polyline id columns.
        /// </summary>
        public static double GetIdBlockRefRotation(this Entity ent, Point3d pickPoint, out Point3d insPoint)
        {
            // For entity types other than MLINE and LWPOLYLINE, the pick point is returned
            // unchanged with rotation 0.
            insPoint = pickPoint;
            double rotation = 0;
            Polyline polyline = null;

            if (ent.ObjectId.ObjectClass.DxfName == "MLINE")
            {
                // The MLINE is converted to a polyline so the same segment search below applies to
                // it.
                polyline = ToPolyline((Mline)ent);
            }
            else if (ent.ObjectId.ObjectClass.DxfName == "LWPOLYLINE")
            {
                polyline = (Polyline)ent;
            }

            if (polyline != null)
            {
                // Passing true extends the curve, so a pick beyond an end projects onto the
                // extension. That point lies on no segment, and the rotation then stays 0.
                insPoint = polyline.GetClosestPointTo(pickPoint, true);
                // Segments are tested in order and the first one within 0.0001 wins, so at a
                // vertex shared by two segments the earlier segment sets the rotation. Segment
                // types other than arc or line leave curve3d null and are skipped.
                for (int i = 0; i <= polyline.NumberOfVertices - 1; i++)
                {
                    Curve3d curve3d = null;
                    SegmentType segmentType = polyline.GetSegmentType(i);
                    if (segmentType == SegmentType.Arc)
                        curve3d = polyline.GetArcSegmentAt(i);
                    else if (segmentType == SegmentType.Line)
                        curve3d = polyline.GetLineSegmentAt(i);

                    if (curve3d != null && curve3d.IsOn(insPoint, new Tolerance(0.0001, 0.0001)))
                    {
                        rotation = curve3d.GetAnnotationRotation();
                        break;
                    }
                }
            }

            return rotation;
        }

        /// <summary>
        /// Gets id block ref position using lwpolyline or mline. Pick point itself for other entities.
        /// </summary>
        public static Point3d GetIdBlockRefPosition(this Entity ent, Point3d pickPoint)
        {
            // For entity types other than LWPOLYLINE and MLINE, the pick point is returned as the
            // position.
            Point3d insPoint = pickPoint; // save position as is
            if (ent.ObjectId.ObjectClass.DxfName == "LWPOLYLINE")
            {
                Polyline polyline = (Polyline)ent;
                insPoint = polyline.GetClosestPointTo(pickPoint, true);
            }
            else if (ent.ObjectId.ObjectClass.DxfName == "MLINE")
            {
                Polyline polyline = ToPolyline((Mline)ent);
                // The pick is projected onto the polyline made from the MLINE, with the curve
                // extended past its ends as in the LWPOLYLINE case.
                insPoint = insPoint = polyline.GetClosestPointTo(pickPoint, true);
            }
            return insPoint;
        }

        /// <summary>
        /// Gets id block ref position using lwpolyline or mline. Middle of entity.
        /// </summary>
        public static Point3d GetIdBlockRefPosition(this Entity ent)
        {
            Extents3d ext = ent.GeometricExtents;
            // The default is the centre of the extents: with max (10,4,0) and min (0,0,0), v =
            // (-5,-2,0) and the point is (5,2,0).
            Vector3d v = ext.MaxPoint.GetVectorTo(ext.MinPoint).DivideBy(2);
            Point3d insPoint = ext.MaxPoint.Add(v);

            if (ent.ObjectId.ObjectClass.DxfName == "LWPOLYLINE")
            {
                Polyline polyline = (Polyline)ent;
                // For curves, the point half-way along the length is used, which always lies on
                // the curve, unlike the extents centre of a bent line.
                insPoint = polyline.GetPointAtParameter(polyline.GetParameterAtDistance(polyline.Length / 2));
            }
            else if (ent.ObjectId.ObjectClass.DxfName == "MLINE")
            {
                Polyline polyline = ToPolyline((Mline)ent);
                insPoint = polyline.GetPointAtParameter(polyline.GetParameterAtDistance(polyline.Length / 2));
            }
            else if (ent.ObjectId.ObjectClass.DxfName == "HATCH")
            {
                // many holes and borders on hatch can interfere placing id
                Hatch hatch = (Hatch)ent;
                // A hatch is adjusted only when the extents centre falls outside its filled area,
                // for example inside a hole.
                if (!insPoint.IsOnHatch(hatch, MyConstants.IDpointTolerance))
                {
                    // Only the first non-outermost loop is used, and the loop ends after it. A
                    // hatch with outer loops only keeps the extents centre, even when that point
                    // is not on the hatch.
                    for (int j = 0; j < hatch.NumberOfLoops; j++)
                    {
                        HatchLoop loop = hatch.GetLoopAt(j);
                        if (loop.IsOutermost())
                            continue;

                        // The loop is approximated by points spaced 0.01 apart and joined with
                        // straight vertices in a temporary polyline that is never added to the
                        // database.
                        List<Point2d> loopPoints = loop.ToPoints2d(0.01);
                        Polyline loopPolyline = new Polyline();
                        int vertexID = -1;
                        foreach (Point2d p2d in loopPoints)
                            loopPolyline.AddVertexAt(++vertexID, p2d, 0, 0, 0);

                        // Passing false keeps the nearest point on the loop itself rather than on
                        // an extension of it.
                        Point3d perpPoint = loopPolyline.GetClosestPointTo(insPoint, false);
                        Vector3d vectorBack = perpPoint.GetVectorTo(insPoint);
                        // The step is fixed at 0.05 drawing units. For example, with perpPoint
                        // (3,2) and centre (5,2), vectorBack is (2,0), the step is (0.05,0) and
                        // pos is (3.05,2).
                        Vector3d vectorBackUnit = vectorBack.DivideBy(vectorBack.Length).MultiplyBy(0.05); // making sure id ends up on hatch
                        Point3d pos = perpPoint.Add(vectorBackUnit);
                        if (!pos.IsOnHatch(hatch, MyConstants.IDpointTolerance))
                        {
                            // When the step toward the centre does not land on the hatch, the same
                            // step is taken to the other side of the loop, for example (2.95,2).
                            // This result is used without checking it again.
                            pos = perpPoint.Subtract(vectorBackUnit);
                            insPoint = pos;
                            break;
                        }

                        insPoint = pos;
                        break;
                    }
                }
            }

            return insPoint;
        }

        /// <summary>
        /// Copies properties from local entity to attached entity. Keep in mind that method can only copy certain dxf codes.
        /// </summary>
        /// <param name="CopyEntity">Entity to copy dxf codes from</param>
        /// <param name="PasteEntity">Entity to paste dxf codes in</param>
        public static void CopyProperties(this Entity CopyEntity, ref Entity PasteEntity, bool SetOrigin = false)
        {
            // Only the target is written, so only it is upgraded. The source can stay open for
            // read.
            if (!PasteEntity.IsWriteEnabled)
            {
                PasteEntity.UpgradeOpen();
            }

            // base properties
            PasteEntity.Layer = CopyEntity.Layer;
            PasteEntity.Linetype = CopyEntity.Linetype;
            PasteEntity.Color = CopyEntity.Color;
            PasteEntity.LinetypeScale = CopyEntity.LinetypeScale;
            PasteEntity.LineWeight = CopyEntity.LineWeight;
            PasteEntity.Transparency = CopyEntity.Transparency;

            // The DXF names decide which type-specific properties are copied. Pairs of different
            // types, or of other types, get only the base properties above.
            string CopyEntityType = CopyEntity.ObjectId.ObjectClass.DxfName;
            string PasteEntityType = PasteEntity.ObjectId.ObjectClass.DxfName;

            #region same entity type

            // block refs
            if (CopyEntityType == "INSERT" && PasteEntityType == "INSERT")
            {
                BlockReference CopyBlockRef = (BlockReference)CopyEntity;
                BlockReference PasteBlockRef = (BlockReference)PasteEntity;
                // Only the scale factors are taken from the source block reference. Position,
                // rotation and block definition stay as they are.
                PasteBlockRef.ScaleFactors = CopyBlockRef.ScaleFactors;

                return;
            }

            // polylines
            if (CopyEntityType == "LWPOLYLINE" && PasteEntityType == "LWPOLYLINE")
            {
                Polyline CopyPolyline = (Polyline)CopyEntity;
                Polyline PastePolyline = (Polyline)PasteEntity;

                PastePolyline.Elevation = CopyPolyline.Elevation;
                PastePolyline.Thickness = CopyPolyline.Thickness;
                PastePolyline.Plinegen = CopyPolyline.Plinegen;
                PastePolyline.ConstantWidth = CopyPolyline.ConstantWidth;

                return;
            }

            // hatches
            if (CopyEntityType == "HATCH" && PasteEntityType == "HATCH")
            {
                Hatch CopyHatch = (Hatch)CopyEntity;
                Hatch PasteHatch = (Hatch)PasteEntity;

                if (SetOrigin)
                    PasteHatch.Origin = PasteEntity.GetIdBlockRefPosition().ToPoint2d();

                PasteHatch.SetHatchPattern(CopyHatch.PatternType, CopyHatch.PatternName);
                // This is checked after SetHatchPattern, so it reflects the newly applied pattern.
                // Scale, spacing, double and angle are skipped for a solid fill.
                if (!PasteHatch.IsSolidFill)
                {
                    PasteHatch.PatternScale = CopyHatch.PatternScale;
                    PasteHatch.PatternSpace = CopyHatch.PatternSpace;
                    PasteHatch.PatternDouble = CopyHatch.PatternDouble;
                    PasteHatch.PatternAngle = CopyHatch.PatternAngle;
                }
                PasteHatch.Elevation = CopyHatch.Elevation;
                // Elevation and background color are copied for solid and patterned hatches alike.
                PasteHatch.BackgroundColor = CopyHatch.BackgroundColor;
            }

            #endregion
        }

        /// <summary>
        /// Sets color, lineweight etc to 'ByLayer'
        /// </summary>
        public static void SetPropertiesToZero(this Entity ent)
        {
            if (!ent.IsWriteEnabled)
            {
                ent.UpgradeOpen();
            }

            // Layer "0" is present in every drawing, so this assignment does not depend on the
            // drawing's own layers.
            ent.Layer = "0";
            ent.LineWeight = LineWeight.ByLayer;
            ent.LinetypeScale = 1.0; // if we don't reset ltscale, then ltscale may not apply to linetype and layer
            ent.Linetype = "ByLayer";
            ent.ColorIndex = 256; // color by layer
        }
    }
}
