/*
 * Extension methods on CAD entities that read and write the program's per-field data and
 * position-derived values. Each field is stored as extended data under its own registered
 * application named "SKAITOP2_" plus the field name, or "SKAITOP_" for the older layout, and holds
 * one string. Link identifiers are kept as Xrecords in the entity's extension dictionary. Other
 * methods apply layer, linetype, colour and hatch settings from a TIO_Row, find a label point and
 * angle on a polyline, multiline or hatch, and copy or reset display properties. Writing methods
 * upgrade the entity themselves, so callers pass objects opened within the given transaction.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;

namespace SkaiTopas
{
    public static partial class MyExtensions
    {

        // ****************** XDATA GKTR 2014 / 2020 UŽPILDYMAS ************

        public static string GetXDataValueGKTR2020(this Entity ent, string FieldName)
        {
            // An empty string is returned both when the field has no extended data and when its
            // data holds no string entry, so callers cannot tell those cases apart.
            string result = "";
            // Each field has its own registered application name, so this asks only for that
            // field's block of extended data; for example, field "A" is read from "SKAITOP2_A".
            ResultBuffer rb = ent.GetXDataForApplication("SKAITOP2_" + FieldName);
            if (rb != null)
            {
                ResultBufferEnumerator rbEnumerator = rb.GetEnumerator();
                // Only the first string (DXF code 1000) is taken; the leading application-name
                // entry and any later strings are passed over.
                while (rbEnumerator.MoveNext())
                {
                    TypedValue tval = rbEnumerator.Current;
                    if (tval.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                    {
                        result = (string)tval.Value;
                        break;
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Fields with no extended data or no string entry are left out of the dictionary rather
        /// than mapped to an empty string, so callers should use TryGetValue or ContainsKey.
        /// </summary>
        public static Dictionary<string, string> GetXDataValuesGKTR2020(this Entity ent, List<string> FieldNames)
        {
            //             Extended data index code Value(s)
            //          -3 Sentinel 
            //
            //           0 Elements are (in order): X, Y, Z.Multiple XYZ- triples may follow.
            //
            //        1000 String (up to 255 bytes long)
            //
            //        1010 Elements are (in order): X, Y, Z.Multiple XYZ triples may follow.
            //
            //        1040 Floating point value
            //
            //        1041 Distance value
            //
            //        1042 Scale factor
            //
            //        1070 16-bit signed integer
            //
            //        1071 32-bit signed integer

            Dictionary<string, string> result = new Dictionary<string, string>();
            // The same field name listed twice with a stored string makes Dictionary.Add throw on
            // the second copy.
            foreach (string fieldName in FieldNames)
            {
                ResultBuffer rb = ent.GetXDataForApplication("SKAITOP2_" + fieldName);
                if (rb != null)
                {
                    ResultBufferEnumerator rbEnumerator = rb.GetEnumerator();
                    while (rbEnumerator.MoveNext())
                    {
                        TypedValue tval = rbEnumerator.Current;
                        if (tval.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                        {
                            string value = (string)tval.Value;
                            // Values are stored under the name as given, without the "SKAITOP2_"
                            // prefix.
                            result.Add(fieldName, value);
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same lookup as GetXDataValueGKTR2020 but under the older "SKAITOP_" application prefix.
        /// </summary>
        public static string GetXDataValueGKTR2014(this Entity ent, string FieldName)
        {
            string result = "";
            ResultBuffer rb = ent.GetXDataForApplication("SKAITOP_" + FieldName);
            if (rb != null)
            {
                ResultBufferEnumerator rbEnumerator = rb.GetEnumerator();
                while (rbEnumerator.MoveNext())
                {
                    TypedValue tval = rbEnumerator.Current;
                    if (tval.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                    {
                        result = (string)tval.Value;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Writes each entry of data as its own "SKAITOP2_" application block. An empty value
        /// erases that field instead of storing an empty string: for {"A":"x","B":""}, SKAITOP2_A
        /// ends up holding "x" and SKAITOP2_B holds nothing.
        /// </summary>
        public static void AttachXDataGKTR2020(this Entity ent, Transaction acTrans, Dictionary<string, string> data, bool ClearFromIncompatible = false)
        {
            //             Extended data index code Value(s)
            //          -3 Sentinel 
            //
            //           0 Elements are (in order): X, Y, Z.Multiple XYZ- triples may follow.
            //
            //        1000 String (up to 255 bytes long)
            //
            //        1010 Elements are (in order): X, Y, Z.Multiple XYZ triples may follow.
            //
            //        1040 Floating point value
            //
            //        1041 Distance value
            //
            //        1042 Scale factor
            //
            //        1070 16-bit signed integer
            //
            //        1071 32-bit signed integer

            if (!ent.IsWriteEnabled) { ent.UpgradeOpen(); }

            // Cleanup only runs when asked, when the entity has any extended data and when a
            // TIO_Row can be found for it; without a row nothing is removed.
            if (ClearFromIncompatible && ent.XData != null)
            {
                SkaiTopasDataSet.TIO_Row TIOrow = ent.GetTIOrow(acTrans);
                if (TIOrow != null)
                {
                    ResultBufferEnumerator rbEnumerator = ent.XData.GetEnumerator();
                    while (rbEnumerator.MoveNext())
                    {
                        TypedValue tval = rbEnumerator.Current;
                        // Only application-name entries (code 1001) mark where a field's block
                        // starts; the string entries between them are skipped.
                        if (tval.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                        {

                            string FieldName = tval.Value.ToString();
                            if (FieldName.StartsWith("SKAITOP_"))
                            {
                                // Assigning a buffer that holds only an application name clears
                                // that application's data from the entity, so every legacy
                                // "SKAITOP_" field is dropped here.
                                ent.XData = new ResultBuffer(tval);
                            }
                            else if (FieldName.StartsWith("SKAITOP2_"))
                            {
                                // The prefix is stripped so the bare field name can be checked
                                // against the row's SavybiuSarasas list; fields on that list keep
                                // their data.
                                FieldName = FieldName.Substring("SKAITOP2_".Length);
                                if (!TIOrow.SavybiuSarasas.Contains(FieldName))
                                {
                                    ent.XData = new ResultBuffer(tval);
                                }
                            }

                        }
                    }
                }

            }

            RegAppTable acRegAppTbl;
            // Opened for read first and upgraded only when a new application name has to be added.
            acRegAppTbl = (RegAppTable)acTrans.GetObject(ent.Database.RegAppTableId, OpenMode.ForRead);

            foreach (string fieldName in data.Keys)
            {
                string value = data[fieldName];
                string FieldName = "SKAITOP2_" + fieldName;

                // XData may only name applications already in the RegApp table, so a missing name
                // is registered and handed to the transaction before it is used.
                if (!acRegAppTbl.Has(FieldName))
                {
                    RegAppTableRecord acRegAppTblRec = new RegAppTableRecord();
                    acRegAppTblRec.Name = FieldName;

                    if (!acRegAppTbl.IsWriteEnabled) { acRegAppTbl.UpgradeOpen(); }
                    acRegAppTbl.Add(acRegAppTblRec);
                    acTrans.AddNewlyCreatedDBObject(acRegAppTblRec, true);
                }

                // The field's old data is cleared first, so a field whose new value is empty ends
                // up with no data at all.
                ent.XData = new ResultBuffer(
                new TypedValue(
                    (int)DxfCode.ExtendedDataRegAppName, FieldName));

                ResultBuffer rb = new ResultBuffer();

                // The new buffer begins with the application name and then the string; assigning
                // it replaces only this application's block, and other fields stay as they are.
                if (value.Length > 0)
                {
                    rb.Add(new TypedValue(
                        (int)DxfCode.ExtendedDataRegAppName, FieldName));
                    rb.Add(new TypedValue(
                        (int)DxfCode.ExtendedDataAsciiString, value));
                    ent.XData = rb;
                }

            }

        }


        // ************* NUORODŲ Į DŽ LEDUS IR PK GKTR2020 UŽPILDYMO FUNKCIJOS *************

        public static string GetLinkGuidGKTR2020(this Entity ent, Transaction acTrans)
        {
            // Returns the first value of the "SKAITOP2_GUID" Xrecord. An empty string is returned
            // when there is no extension dictionary, no such key, or no data.
            string result = "";

            if (!ent.ExtensionDictionary.IsNull)
            {
                DBDictionary extDict = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForRead);
                if (extDict.Contains("SKAITOP2_GUID"))
                {
                    Xrecord xRec = (Xrecord)acTrans.GetObject(extDict.GetAt("SKAITOP2_GUID"), OpenMode.ForRead);

                    if (xRec.Data != null)
                    {
                        TypedValue[] values = xRec.Data.AsArray();
                        // Only the first entry is read, and it is cast to string;
                        // SaveLinkGuidGKTR2020 writes it as a single Text value.
                        result = (string)values[0].Value;
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Same lookup as GetLinkGuidGKTR2020 but under the "SKAITOP2_DIRPOINTPIPEGUID" key.
        /// </summary>
        public static string GetDirPointPipeLinkGuidGKTR2020(this Entity ent, Transaction acTrans)
        {
            string result = "";

            if (!ent.ExtensionDictionary.IsNull)
            {
                DBDictionary extDict = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForRead);
                if (extDict.Contains("SKAITOP2_DIRPOINTPIPEGUID"))
                {
                    Xrecord xRec = (Xrecord)acTrans.GetObject(extDict.GetAt("SKAITOP2_DIRPOINTPIPEGUID"), OpenMode.ForRead);

                    if (xRec.Data != null)
                    {
                        TypedValue[] values = xRec.Data.AsArray();
                        result = (string)values[0].Value;
                    }
                }
            }

            return result;
        }


        // ************* NUORODŲ Į DŽ LEDUS GKTR2014 UŽPILDYMO FUNKCIJOS *************

        public static string GetLinkGuidGKTR2014(this Entity ent, Transaction acTrans)
        {
            // Same lookup as GetLinkGuidGKTR2020 but under the older "SKAITOP_GUID" key.
            string result = "";

            if (!ent.ExtensionDictionary.IsNull)
            {
                DBDictionary extDict = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForRead);
                if (extDict.Contains("SKAITOP_GUID"))
                {
                    Xrecord xRec = (Xrecord)acTrans.GetObject(extDict.GetAt("SKAITOP_GUID"), OpenMode.ForRead);

                    if (xRec.Data != null)
                    {
                        TypedValue[] values = xRec.Data.AsArray();
                        result = (string)values[0].Value;
                    }
                }
            }
            return result;
        }




        /// <summary>
        /// A non-empty UID is stored as one Text value in the "SKAITOP2_GUID" Xrecord, creating the
        /// extension dictionary and the Xrecord when needed. An empty UID removes the key instead.
        /// </summary>
        public static void SaveLinkGuidGKTR2020(this Entity ent, Transaction acTrans, string UID)
        {
            if (UID.Length > 0)
            {
                // Records whether the caller had the entity open for write, so that state can be
                // put back after the dictionary has been edited.
                bool IsWriteEnabled = ent.IsWriteEnabled;

                if (ent.ExtensionDictionary.IsNull)
                {
                    // Creating an extension dictionary needs write access. If the entity started
                    // read-only, it is still write-open when this method returns.
                    if (!ent.IsWriteEnabled) { ent.UpgradeOpen(); }
                    ent.CreateExtensionDictionary();
                }

                // A caller's write-open entity is moved down to read while its dictionary is
                // opened for write, and it is raised back to write further down.
                if (IsWriteEnabled) { ent.DowngradeOpen(); }

                DBDictionary extDict = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForWrite, false);
                if (extDict.Contains("SKAITOP2_GUID"))
                {
                    Xrecord xRec = (Xrecord)acTrans.GetObject(extDict.GetAt("SKAITOP2_GUID"), OpenMode.ForWrite);
                    // Reusing the existing Xrecord replaces its whole data with the single new
                    // value.
                    xRec.Data = new ResultBuffer(new TypedValue((int)DxfCode.Text, UID));
                }
                else
                {
                    Xrecord xRec = new Xrecord();
                    xRec.Data = new ResultBuffer(new TypedValue((int)DxfCode.Text, UID));
                    // A new Xrecord has to be put into the dictionary and then registered with the
                    // transaction so it is committed with it.
                    extDict.SetAt("SKAITOP2_GUID", xRec);
                    acTrans.AddNewlyCreatedDBObject(xRec, true);
                }

                if (IsWriteEnabled) { ent.UpgradeOpen(); }
            }
            else
            {
                if (!ent.ExtensionDictionary.IsNull)
                {
                    // Opened for read and upgraded only when the key is actually there, so a
                    // missing key leaves the dictionary untouched.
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
        /// Same flow as SaveLinkGuidGKTR2020, applied to the "SKAITOP2_DIRPOINTPIPEGUID" key.
        /// </summary>
        public static void SaveDirPointPipeLinkGuidGKTR2020(this Entity ent, Transaction acTrans, string UID)
        {
            if (UID.Length > 0)
            {
                bool IsWriteEnabled = ent.IsWriteEnabled;

                if (ent.ExtensionDictionary.IsNull)
                {
                    if (!ent.IsWriteEnabled) { ent.UpgradeOpen(); }
                    ent.CreateExtensionDictionary();
                }

                if (IsWriteEnabled) { ent.DowngradeOpen(); }

                DBDictionary extDict = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForWrite, false);
                if (extDict.Contains("SKAITOP2_DIRPOINTPIPEGUID"))
                {
                    Xrecord xRec = (Xrecord)acTrans.GetObject(extDict.GetAt("SKAITOP2_DIRPOINTPIPEGUID"), OpenMode.ForWrite);
                    xRec.Data = new ResultBuffer(new TypedValue((int)DxfCode.Text, UID));
                }
                else
                {
                    Xrecord xRec = new Xrecord();
                    xRec.Data = new ResultBuffer(new TypedValue((int)DxfCode.Text, UID));
                    extDict.SetAt("SKAITOP2_DIRPOINTPIPEGUID", xRec);
                    acTrans.AddNewlyCreatedDBObject(xRec, true);
                }

                if (IsWriteEnabled) { ent.UpgradeOpen(); }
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
        /// Clears the data of every registered application on the entity whose name, after
        /// "SKAITOP2_" is removed, is not in retainedFieldsGKTR2020. Names without that prefix are
        /// compared whole, so "SKAITOP_X" or another program's application is cleared unless listed
        /// exactly.
        /// </summary>
        public static void EraseUnnecessaryXDATA(this Entity ent, List<string> retainedFieldsGKTR2020)
        {
            ResultBuffer rb = ent.XData;

            if (rb != null)
            {
                // Upgraded unconditionally, so the entity must be open in a state that allows
                // UpgradeOpen.
                ent.UpgradeOpen();

                ResultBufferEnumerator rbEnumerator = rb.GetEnumerator();

                while (rbEnumerator.MoveNext())
                {
                    TypedValue tval = rbEnumerator.Current;

                    if (tval.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                    {
                        string FieldName = tval.Value.ToString();
                        // Replace removes the prefix wherever it appears in the name, not only at
                        // the start; "SKAITOP2_Plotis" is compared as "Plotis".
                        string FieldNewName = FieldName.Replace("SKAITOP2_", "");
                        if (!retainedFieldsGKTR2020.Contains(FieldNewName))
                        {
                            // A buffer holding only the application name clears that application's
                            // data; the blocks of retained fields are kept.
                            ent.XData = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, FieldName));
                        }
                    }
                }
            }

        }




        /// <summary>
        /// Layer and linetype are both set to the row's Kodas, so a layer and a linetype with that
        /// name are expected in the drawing.
        /// </summary>
        public static void SetPropertiesByGKTR2020(this Entity ent, Transaction acTrans, SkaiTopasDataSet.TIO_Row TIOrow, bool ChangeColorLineWeight = true)
        {
            ent.UpgradeOpen();

            string kodas = TIOrow.Kodas;

            ent.Layer = kodas;
            ent.Linetype = kodas;

            if (ChangeColorLineWeight)
            {
                // Storis is cast directly to the LineWeight enum and Spalva to a colour index, so
                // their stored numbers must be valid values for those types.
                ent.LineWeight = (LineWeight)TIOrow.Storis;
                ent.ColorIndex = (int)TIOrow.Spalva;
            }

            // Hatches also take a custom pattern named after the code, scaled by the drawing's
            // LTSCALE so it matches the linetype scale.
            if (ent.ObjectId.ObjectClass.DxfName == "HATCH")
            {
                Hatch hat = (Hatch)ent;
                hat.SetHatchPattern(HatchPatternType.CustomDefined, kodas);
                hat.PatternScale = ent.Database.Ltscale;
            }
        }



        //  ********** IŠRANKOS *************

        public static SkaiTopasDataSet.TIO_Row GetTIOrow(this Entity ent, Transaction acTrans)
        {
            // Delegates to the ObjectId overload, which does the lookup.
            return ent.ObjectId.GetTIOrow(acTrans);
        }


        /// <summary>
        /// Returns the angle for a label placed on the polyline or multiline nearest pickPoint, and
        /// the snapped point through insPoint. Any other entity type returns 0 and leaves insPoint
        /// at pickPoint.
        /// </summary>
        public static double GetIdBlockRefRotation(this Entity ent, Point3d pickPoint, out Point3d insPoint)
        {
            insPoint = pickPoint;
            double result = 0;

            // find closest curve segment
            Polyline pline = null;
            if (ent.ObjectId.ObjectClass.DxfName == "MLINE")
            {
                // Multilines are turned into a polyline first so both types are handled by the
                // same segment search.
                pline = ((Mline)ent).ToPolyline();
            }
            else if (ent.ObjectId.ObjectClass.DxfName == "LWPOLYLINE")
                pline = (Polyline)ent;

            if (pline != null)
            {
                // Passing true extends the curve, so a pick beyond an end may snap to a point off
                // every segment; the angle then stays 0.
                insPoint = pline.GetClosestPointTo(pickPoint, true);

                for (int i = 0; i <= pline.NumberOfVertices - 1; i++)
                {
                    SegmentType st = pline.GetSegmentType(i);
                    Curve3d segCurve = null;
                    if (st == SegmentType.Arc)
                    {
                        segCurve = pline.GetArcSegmentAt(i);
                    }
                    else if (st == SegmentType.Line)
                    {
                        segCurve = pline.GetLineSegmentAt(i);
                    }

                    if (segCurve != null)
                    {
                        // The first segment that holds the snapped point within 0.0001 gives the
                        // angle; at a shared vertex the earlier segment wins.
                        if (segCurve.IsOn(insPoint, new Tolerance(0.0001, 0.0001)))
                        {
                            result = GetAnnotationRotation(segCurve);
                            break;
                        }
                    }
                }
            }
            return result;

        }

        /// <summary>
        /// Snaps pickPoint to the nearest point on a polyline or multiline, with the curve extended
        /// past its ends. Other types return pickPoint unchanged.
        /// </summary>
        public static Point3d GetIdBlockRefPosition(this Entity ent, Point3d pickPoint)
        {
            Point3d result = pickPoint;


            if (ent.ObjectId.ObjectClass.DxfName == "LWPOLYLINE")
            {
                Polyline pl = (Polyline)ent;
                result = pl.GetClosestPointTo(pickPoint, true);
            }
            else if (ent.ObjectId.ObjectClass.DxfName == "MLINE")
            {
                Polyline pl = ((Mline)ent).ToPolyline();
                result = result = pl.GetClosestPointTo(pickPoint, true);
            }

            return result;
        }


        /// <summary>
        /// Picks a default label point with no pick: the centre of the extents for most entities,
        /// the point at half length for polylines and multilines, and an adjusted point for
        /// hatches.
        /// </summary>
        public static Point3d GetIdBlockRefPosition(this Entity ent)
        {            
            Extents3d ext = ent.GeometricExtents;
            // Adding half of the Max-to-Min vector to MaxPoint gives the extents centre; for Min
            // (0,0) and Max (10,4), V is (-5,-2) and the result is (5,2).
            Vector3d V = ext.MaxPoint.GetVectorTo(ext.MinPoint).DivideBy(2);
            Point3d result = ext.MaxPoint.Add(V);
            if (ent.ObjectId.ObjectClass.DxfName == "LWPOLYLINE")
            {
                Polyline pl = (Polyline)ent;
                // Taken along the path by length, so on a curved polyline this point is the
                // midpoint of the route and not of the extents.
                result = pl.GetPointAtParameter(pl.GetParameterAtDistance(pl.Length / 2));
            }
            else if (ent.ObjectId.ObjectClass.DxfName == "MLINE")
            {
                Polyline pl = ((Mline)ent).ToPolyline();
                result = pl.GetPointAtParameter(pl.GetParameterAtDistance(pl.Length / 2));
            }
            else if (ent.ObjectId.ObjectClass.DxfName == "HATCH")
            {
                Hatch hat = (Hatch)ent;

                // A hatch with holes can have its extents centre inside a hole; in that case the
                // point is moved next to the first inner loop.
                if (!result.IsOnHatch(hat, MyConstants.IDpointTolerance))
                {

                    // get first inner loop 
                    for (int i = 0; i < hat.NumberOfLoops; i++)
                    {
                        HatchLoop loop = hat.GetLoopAt(i);
                        if (!loop.IsOutermost())
                        {
                            // The loop is turned into a temporary polyline through ToPoints2d, so
                            // the nearest point on its boundary can be found.
                            List<Point2d> vert = loop.ToPoints2d(0.01);
                            Polyline pl = new Polyline();
                            int index = -1;
                            foreach (Point2d p2d in vert)
                            {
                                index++;
                                pl.AddVertexAt(index, p2d, 0, 0, 0);
                            }
                            Point3d Pt = pl.GetClosestPointTo(result, false);

                            Vector3d U = Pt.GetVectorTo(result);
                            // A unit vector from the boundary point toward the centre, scaled to
                            // 0.05 drawing units, gives a small offset off the edge.
                            Vector3d Umin = U.DivideBy(U.Length).MultiplyBy(0.05);
                            Point3d Ptr = Pt.Add(Umin);
                            // The point 0.05 toward the centre is tried first; if it is not on the
                            // hatch, the point 0.05 on the other side is used without another
                            // check.
                            if (!Ptr.IsOnHatch(hat, MyConstants.IDpointTolerance))
                            {
                                Ptr = Pt.Subtract(Umin);
                                result = Ptr;
                            }
                            else result = Ptr;

                            // Only the first non-outermost loop is used. If the hatch has none,
                            // the extents centre is returned even though it is off the hatch.
                            break;
                        }
                    }
                }


            }

            return result;
        }




        //   *************** NUKOPIJUOJA SAVYBES TRĖS DIMENSIJOS ************** 
        public static void CopyProperties(this Entity CopyEntity, ref Entity PasteEntity, bool SetOrigin = false)
        {
            // Copies shared display properties from CopyEntity to PasteEntity and, when both have
            // the same DXF type, settings specific to that type. The paste entity is upgraded if
            // needed; the ref is never reassigned.
            if (!PasteEntity.IsWriteEnabled) PasteEntity.UpgradeOpen();

            PasteEntity.Layer = CopyEntity.Layer;
            PasteEntity.Linetype = CopyEntity.Linetype;
            PasteEntity.Color = CopyEntity.Color;
            PasteEntity.LinetypeScale = CopyEntity.LinetypeScale;
            PasteEntity.LineWeight = CopyEntity.LineWeight;
            PasteEntity.Transparency = CopyEntity.Transparency;

            string dxfCopy = CopyEntity.ObjectId.ObjectClass.DxfName;
            string dxfPaste = PasteEntity.ObjectId.ObjectClass.DxfName;

            // Type-specific settings are copied only when both DXF names match; a mixed pair gets
            // just the common properties.
            if (dxfCopy == "INSERT" && dxfPaste == "INSERT")
            {
                BlockReference br1 = (BlockReference)CopyEntity;
                BlockReference br2 = (BlockReference)PasteEntity;
                br2.ScaleFactors = br1.ScaleFactors;
            }
            else if (dxfCopy == "LWPOLYLINE" && dxfPaste == "LWPOLYLINE")
            {
                Polyline pl1 = (Polyline)CopyEntity;
                Polyline pl2 = (Polyline)PasteEntity;
                pl2.Elevation = pl1.Elevation;
                pl2.Thickness = pl1.Thickness;
                pl2.Plinegen = pl1.Plinegen;
                // ConstantWidth applies one width to every segment of the target polyline,
                // replacing any per-vertex widths it had.
                pl2.ConstantWidth = pl1.ConstantWidth;

            }
            else if (dxfCopy == "HATCH" && dxfPaste == "HATCH")
            {
                Hatch hat1 = (Hatch)CopyEntity;
                Hatch hat2 = (Hatch)PasteEntity;
                // With SetOrigin, the pattern origin is moved to the target's own default label
                // point from GetIdBlockRefPosition, not copied from the source.
                if (SetOrigin) hat2.Origin = PasteEntity.GetIdBlockRefPosition().ToPoint2d();

                // The pattern is set before scale, spacing and angle, which are then copied only
                // for non-solid fills.
                hat2.SetHatchPattern(hat1.PatternType, hat1.PatternName);

                if (!hat2.IsSolidFill)
                {
                    hat2.PatternScale = hat1.PatternScale;
                    hat2.PatternSpace = hat1.PatternSpace;
                    hat2.PatternAngle = hat1.PatternAngle;
                }
                hat2.Elevation = hat1.Elevation;
            }
        }


        //   *************** NUSTATO NULINES SAVYBES  ************** 
        public static void SetPropertiesToZero(this Entity ent)
        {
            // Resets the entity to layer "0" with linetype, lineweight and colour all following
            // the layer; colour index 256 means ByLayer.
            if (!ent.IsWriteEnabled) ent.UpgradeOpen();
            ent.Layer = "0";
            ent.LineWeight = LineWeight.ByLayer;
            ent.LinetypeScale = 1.0;
            ent.Linetype = "ByLayer";
            ent.ColorIndex = 256;
        }

    }

}
