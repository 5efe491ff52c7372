/*
 * Extension methods for ZwCAD block references and drawing databases. They bring block references
 * in line with template definitions, fill attribute values and move point blocks onto their owner
 * entity. They also keep a string list and an integer scale in the named objects dictionary, and
 * clone blocks, linetypes, multiline styles and layouts from a template database. Every method
 * works through the caller's open transaction; only the short transactions on the source template
 * database are started and committed here. RenewByTemplate may erase the reference it was given,
 * so callers must keep using the reference it returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Drawing2D;
using System.Linq;
using DataTable = System.Data.DataTable;
using MyTransaction = ZwSoft.ZwCAD.DatabaseServices.Transaction;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.ApplicationServices;
using static SkaiTopas.MyExtensions;

#pragma warning disable Accessibility, RCS1213s

namespace SkaiTopas
{
    public static partial class MyExtensions
    {
        // New block scale rename: get correct attributes and values from template, rewrites block insert point as it was in original block
        public static BlockReference RenewByTemplate(this BlockReference BlockRef,
            SkaiTopasDataSet.TIO_Row TIOrow, MyTransaction acTrans, BlockTable BT, BlockTableRecord CurSpace)
        {
            // Set when the reference carries any tag that is not in TIOrow.SavybiuSarasas; such a
            // reference is rebuilt rather than patched.
            var WrongBlockAttributes = false;

            // Starts as a copy of the expected tag list; each tag found on the reference is
            // removed, so what is left is the missing tags. Example: expected {A,B,C}, reference
            // has {A,X} gives newAttribList {B,C} and WrongBlockAttributes true.
            var newAttribList = new List<string>();
            newAttribList.AddRange(TIOrow.SavybiuSarasas);

            foreach (ObjectId id in BlockRef.AttributeCollection)
            {
                var att = (AttributeReference) acTrans.GetObject(id, OpenMode.ForRead);
                var aTag = att.Tag;
                if (newAttribList.Contains(aTag))
                    newAttribList.Remove(aTag);
                if (!WrongBlockAttributes &&
                    !TIOrow.SavybiuSarasas.Contains(aTag)) WrongBlockAttributes = true;
            }

            // The reference is returned untouched only when it has no unknown tag and no expected
            // tag is missing.
            if (WrongBlockAttributes || newAttribList.Count > 0)
            {
                // Geting Block Template
                var BlockTemplateName = TIOrow.Kodas;
                // The template definition is looked up in the block table by TIOrow.Kodas.
                var BTRofBlockTemplateID = BT[BlockTemplateName];
                var BTRofBlockTemplate =
                    (BlockTableRecord) acTrans.GetObject(BTRofBlockTemplateID, OpenMode.ForRead);
                // The definition itself goes through the block table record overload of
                // RenewByTemplate first, and the returned record is the one used from here on.
                BTRofBlockTemplate = RenewByTemplate(BTRofBlockTemplate, TIOrow, acTrans, BT);
                // The definition's scaling mode decides below whether the original transform can
                // be copied as it is.
                var Btype = BTRofBlockTemplate.BlockScaling;
                if (WrongBlockAttributes)
                {
                    // Inserting block by template
                    var newBlock = new BlockReference(Point3d.Origin, BTRofBlockTemplate.ObjectId);

                    //Saving Block Transform Parameters as on original block
                    var BRP = new BlockRefParameters(BlockRef, acTrans);

                    // A uniformly scaled definition cannot take a non-uniform transform, so the
                    // reference is rebuilt from rotation, position and the smaller of the X and Y
                    // factors. Example: X = 2, Y = 0.5 gives Scale3d(0.5).
                    if (Btype == BlockScaling.Uniform && !IsUniformlyScaled(BRP.BlockTransform))
                    {
                        newBlock.Rotation = BlockRef.Rotation;
                        var s = BlockRef.ScaleFactors.X;
                        if (s > BlockRef.ScaleFactors.Y) s = BlockRef.ScaleFactors.Y;
                        newBlock.ScaleFactors = new Scale3d(s);
                        newBlock.Position = BlockRef.Position;
                    }
                    else
                    {
                        // The new reference sits at the origin with no rotation or scale, so
                        // applying the original's full transform places it exactly where the
                        // original was.
                        newBlock.TransformBy(BRP.BlockTransform);
                    }

                    // The reference is added to the current space and the transaction before
                    // attributes, properties and data are copied onto it.
                    var BlkOID = CurSpace.AppendEntity(newBlock);
                    acTrans.AddNewlyCreatedDBObject(newBlock, true);

                    // Layer, LType, LWeight, COlor
                    newBlock.Layer = BlockRef.Layer;
                    newBlock.Linetype = BlockRef.Linetype;
                    newBlock.LineWeight = BlockRef.LineWeight;
                    newBlock.Color = BlockRef.Color;

                    // acTrans add new objects:
                    NewBlockRefAppendAttribFromBlockDef(newBlock, acTrans, BTRofBlockTemplate);

                    // Take of BlockReference parameters from previous Block with old template
                    SetByParameters(newBlock, acTrans, BRP, TIOrow);

                    // Adding Original XData
                    var dict = GetXDataValuesGKTR2020(BlockRef, TIOrow.SavybiuSarasas);
                    AttachXDataGKTR2020(newBlock, acTrans, dict, false);

                    // Adding Original Link GUID
                    var GUID = GetLinkGuidGKTR2020(BlockRef, acTrans);
                    // An empty GUID means the original had no link, so nothing is saved.
                    if (GUID.Length > 0) SaveLinkGuidGKTR2020(newBlock, acTrans, GUID);

                    // Erasing original block
                    BlockRef.UpgradeOpen();
                    BlockRef.Erase();

                    return newBlock;
                }
                // This branch is reached only when every tag is recognised but some are missing;
                // the existing reference gets the missing attributes in place.
                BlockRef.UpgradeOpen();
                foreach (ObjectId id in BTRofBlockTemplate)
                {
                    // Filters the definition's entities down to attribute definitions before the
                    // cast.
                    if (id.ObjectClass.DxfName != "ATTDEF") continue;
                    var at = (AttributeDefinition) acTrans.GetObject(id, OpenMode.ForRead);
                    var aTag = at.Tag;
                    if (!newAttribList.Contains(aTag)) continue;
                    // Add attribute to Block Ref
                    var ATref = new AttributeReference();
                    // Passing the reference's own transform places and orients the new attribute
                    // to match the reference, taking its defaults from the definition.
                    ATref.SetAttributeFromBlock(at, BlockRef.BlockTransform);
                    BlockRef.AttributeCollection.AppendAttribute(ATref);
                    acTrans.AddNewlyCreatedDBObject(ATref, true);
                }
            }

            // Return old/renewed Block unchanged
            return BlockRef;
        }

        /// <summary>
        /// Sets text and visibility only on attributes whose tag is a key in data, and opens an
        /// attribute for write only when something changes. A Visibility value of true means
        /// visible. When Visibility is given it must contain every tag that is both in data and on
        /// the block, or its indexer throws KeyNotFoundException.
        /// </summary>
        public static void FillAttribRefValues2020(this BlockReference BlockRef, MyTransaction acTrans,
            Dictionary<string, string> data, Dictionary<string, bool> Visibility = null)
        {
            foreach (ObjectId id in BlockRef.AttributeCollection)
            {
                var ent = (AttributeReference) acTrans.GetObject(id, OpenMode.ForRead);
                var text = ent.Tag;
                if (!data.ContainsKey(text)) continue;
                var textFlag = data[text] != ent.TextString;
                // A mismatch exists when Invisible equals the wanted visibility. Example: wanted
                // true and Invisible true, so Invisible is set to false.
                var visibleFlag = Visibility != null && ent.Invisible == Visibility[text];
                if (!(textFlag || visibleFlag)) continue;
                ent.UpgradeOpen();
                if (textFlag) ent.TextString = data[text];
                if (visibleFlag) ent.Invisible = !Visibility[text];
            }
        }

        /// <summary>
        /// Returns null when the reference has no extension dictionary or no such entry; otherwise
        /// it returns the values read from that Xrecord. Callers must handle null separately from
        /// an empty list.
        /// </summary>
        public static List<string> ReadKortele2014(this BlockReference BlockRef, MyTransaction acTrans)
        {
            List<string> data = null;
            if (!BlockRef.ExtensionDictionary.IsNull)
            {
                var extDict = (DBDictionary) acTrans.GetObject(BlockRef.ExtensionDictionary, OpenMode.ForRead);
                if (extDict.Contains("1_STK_kortele1"))
                {
                    var koid = extDict.GetAt("1_STK_kortele1");
                    if (!koid.IsNull)
                    {
                        var myOldTABLESRecord = (Xrecord) acTrans.GetObject(koid, OpenMode.ForRead);
                        data = ReadXrecordDataValues(myOldTABLESRecord);
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// Reads the "Imones_nr" attribute as an integer. A missing attribute or unparsable text
        /// gives 0, which cannot be told apart from a stored zero.
        /// </summary>
        public static int GetDirPointNumber(this BlockReference BlockRef, MyTransaction acTrans)
        {
            var att = GetAttributeReference(BlockRef, acTrans, "Imones_nr");
            if (att != null)
            {
                var text = att.TextString;
                var numbRr = ToMyInteger(text, out var b);
                return b ? numbRr : 0;
            }

            return 0;
        }

        /// <summary>
        /// Moves the point block onto the given entity when it lies outside the tolerance.
        /// Polylines and mlines use the closest point on the line, and hatches use
        /// GetIdBlockRefPosition. Other entity types are left alone. The block is opened for write
        /// only when it actually moves.
        /// </summary>
        public static void MoveIdPoint2020OnEntity(this BlockReference IdPoint2020, Entity ent)
        {
            var p = IdPoint2020.Position;
            var entID = ent.ObjectId;
            switch (entID.ObjectClass.DxfName)
            {
                case "LWPOLYLINE":
                    var lwp = (Polyline) ent;

                    if (!IsOnPolyline(p, lwp, MyConstants.TopologyTolerance)) MoveIdPointOffPolyline(lwp);
                    break;

                case "MLINE":
                    // The mline is converted to a polyline so the same closest-point logic
                    // applies.
                    var lwpfromMline = ToPolyline((Mline) ent);

                    if (!IsOnPolyline(p, lwpfromMline, MyConstants.TopologyTolerance))
                        MoveIdPointOffPolyline(lwpfromMline);
                    break;

                case "HATCH":

                    var hatch = (Hatch) ent;
                    if (!IsOnHatch(p, hatch, MyConstants.IDpointTolerance))
                    {
                        var oldCRP = GetIdBlockRefPosition(hatch);
                        // moving point
                        IdPoint2020.UpgradeOpen();
                        // The displacement is the vector from the current position to the target,
                        // so the block moves by exactly that offset.
                        IdPoint2020.TransformBy(Matrix3d.Displacement(p.GetVectorTo(oldCRP)));
                    }

                    break;
            }

            // A local function that captures p and IdPoint2020 from the enclosing method.
            void MoveIdPointOffPolyline(Polyline pline)
            {
                // With extend set to true, the closest point on an open polyline may lie on the
                // extension past its ends.
                var pointOnPline = pline.GetClosestPointTo(p, true);
                IdPoint2020.UpgradeOpen();
                IdPoint2020.TransformBy(Matrix3d.Displacement(p.GetVectorTo(pointOnPline)));
            }
        }

        /// <summary>
        /// Stores the list as text values under dicName in the named objects dictionary, keeping
        /// the list order. An existing record has its data replaced as a whole.
        /// </summary>
        public static void WriteDataToNOD(this Database db, MyTransaction acTrans, string dicName, List<string> data)
        {
            Xrecord nXr;
            var Nod = (DBDictionary) acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);
            var values = new TypedValue[data.Count];
            // Starts at -1 because the loop increments before writing, so the first item goes to
            // index 0.
            var i = -1;
            foreach (var item in data)
            {
                i++;
                values.SetValue(new TypedValue((int) DxfCode.Text, item), i);
            }

            if (Nod.Contains(dicName))
            {
                nXr = (Xrecord) acTrans.GetObject(Nod.GetAt(dicName), OpenMode.ForWrite);
                nXr.Data = new ResultBuffer(values);
            }
            else
            {
                nXr = new Xrecord {Data = new ResultBuffer(values)};

                // The record is added to the dictionary before it is registered with the
                // transaction as a new object.
                Nod.SetAt(dicName, nXr);
                acTrans.AddNewlyCreatedDBObject(nXr, true);
            }
        }

        /// <summary>
        /// Returns an empty list when the key is missing or the record has no data. Each value is
        /// turned into a string whatever its type code is.
        /// </summary>
        public static List<string> ReadDataFromNOD(this Database db, MyTransaction acTrans, string dicName)
        {
            var newList = new List<string>();

            var Nod = (DBDictionary) acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);

            if (Nod.Contains(dicName))
            {
                var nXr = (Xrecord) acTrans.GetObject(Nod.GetAt(dicName), OpenMode.ForRead);
                if (nXr.Data != null)
                {
                    var xData = nXr.Data.AsArray();


                    foreach (var mTtvItem in xData)
                    {
                        newList.Add(mTtvItem.Value.ToString());
                    }
                }
            }

            return newList;
        }

        /// <summary>
        /// Sets application-wide snap variables rather than anything stored in db. Snap base goes
        /// to the origin, with standard style and rectangular type, and spacing is square: Spacing
        /// by Spacing. On turns SNAPMODE to 1.
        /// </summary>
        public static void SetSnap(this Database db, double Spacing, bool On)
        {
            var snapmod = 0;
            if (On) snapmod = 1;
            Application.SetSystemVariable("SNAPBASE", new Point2d(0, 0));
            Application.SetSystemVariable("SNAPMODE", snapmod);
            Application.SetSystemVariable("SNAPSTYL", 0);
            Application.SetSystemVariable("SNAPTYPE", 0);
            Application.SetSystemVariable("SNAPUNIT", new Point2d(Spacing, Spacing));
        }

        /// <summary>
        /// Returns the stored scale, or 100 by default. When the key is missing, it also writes 100
        /// into a new record, so a call made only to read can change the drawing. A record with
        /// null data returns 100 without any write.
        /// </summary>
        public static int GetIdBlockRefScale(this Database db, MyTransaction acTrans)
        {
            var scale = 100;
            Xrecord nXr;
            var Nod = (DBDictionary) acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
            if (Nod.Contains("SKAITOP2_IDBLKREFSCALE"))
            {
                nXr = (Xrecord) acTrans.GetObject(Nod.GetAt("SKAITOP2_IDBLKREFSCALE"), OpenMode.ForRead);
                if (nXr.Data != null)
                {
                    var xData = nXr.Data.AsArray();


                    // The cast needs the first value to be an Int32 entry, which both this method
                    // and SaveIdBlockRefScale write.
                    scale = (int) xData[0].Value;
                }
            }
            else
            {
                // The dictionary was opened for read, so it must be upgraded before the new entry
                // is added.
                Nod.UpgradeOpen();

                nXr = new Xrecord {Data = new ResultBuffer(new TypedValue((int) DxfCode.Int32, scale))};

                Nod.SetAt("SKAITOP2_IDBLKREFSCALE", nXr);
                acTrans.AddNewlyCreatedDBObject(nXr, true);
            }

            return scale;
        }

        /// <summary>
        /// Writes the scale under the same key and type code that GetIdBlockRefScale reads,
        /// replacing any existing data with a single Int32 value.
        /// </summary>
        public static void SaveIdBlockRefScale(this Database db, MyTransaction acTrans, int value)
        {
            // Get the dictionary as usual
            var maybeDict = (DBDictionary) acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);
            Xrecord idBlockRefScaleXrecord;
            if (maybeDict.Contains("SKAITOP2_IDBLKREFSCALE"))
            {
                idBlockRefScaleXrecord =
                    (Xrecord) acTrans.GetObject(maybeDict.GetAt("SKAITOP2_IDBLKREFSCALE"), OpenMode.ForWrite);
                idBlockRefScaleXrecord.Data =
                    new ResultBuffer(new TypedValue((int) DxfCode.Int32, value));
            }
            else
            {
                idBlockRefScaleXrecord = new Xrecord
                    {Data = new ResultBuffer(new TypedValue((int) DxfCode.Int32, value))};

                maybeDict.SetAt("SKAITOP2_IDBLKREFSCALE", idBlockRefScaleXrecord);
                acTrans.AddNewlyCreatedDBObject(idBlockRefScaleXrecord, true);
            }
        }

        /// <summary>
        /// Clones the named block definition from MyCommands.TemplateDatabase into db's block
        /// table. A definition of the same name is replaced. A name missing from the template
        /// leaves db unchanged. acTrans is used only to reach the target block table.
        /// </summary>
        public static void CopyReplaceBlockFromTemplateDatabase(this Database db, MyTransaction acTrans, string BlockName)
        {
            var acBlkTbl = (BlockTable) acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);
            var sourceDb = MyCommands.TemplateDatabase;
            using (var sourceTrans = sourceDb.TransactionManager.StartTransaction())
            {
                var acBlkTbl1 = (BlockTable) sourceTrans.GetObject(sourceDb.BlockTableId, OpenMode.ForRead);
                if (acBlkTbl1.Has(BlockName))
                {
                    var aci = new ObjectIdCollection {acBlkTbl1[BlockName]};
                    var mapping = new IdMapping();
                    // The last argument passes false for deferred translation.
                    sourceDb.WblockCloneObjects(aci, acBlkTbl.ObjectId, mapping, DuplicateRecordCloning.Replace,
                        false);
                }

                sourceTrans.Commit();
            }
        }

        /// <summary>
        /// Works the same as the overload above, but takes the source template database as an
        /// argument.
        /// </summary>
        public static void CopyReplaceBlockFromTemplateDatabase(this Database db, MyTransaction acTrans,
            string BlockName,
            Database TemplateDatabase)
        {
            var acBlkTbl = (BlockTable) acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);
            var sourceDb = TemplateDatabase;
            using (var sourceTrans = sourceDb.TransactionManager.StartTransaction())
            {
                var acBlkTbl1 = (BlockTable) sourceTrans.GetObject(sourceDb.BlockTableId, OpenMode.ForRead);
                if (acBlkTbl1.Has(BlockName))
                {
                    var aci = new ObjectIdCollection {acBlkTbl1[BlockName]};
                    var mapping = new IdMapping();
                    sourceDb.WblockCloneObjects(aci, acBlkTbl.ObjectId, mapping, DuplicateRecordCloning.Replace,
                        false);
                }

                sourceTrans.Commit();
            }
        }

        /// <summary>
        /// Clones the named linetype from MyCommands.TemplateDatabase into db's linetype table,
        /// replacing a linetype of the same name. Nothing happens when the template lacks the
        /// linetype.
        /// </summary>
        public static void CopyReplaceLinetypeFromTemplateDatabase(this Database db, MyTransaction acTrans,
            string LinetypeName)
        {
            var acLTbl = (LinetypeTable) acTrans.GetObject(db.LinetypeTableId, OpenMode.ForRead);
            var sourceDb = MyCommands.TemplateDatabase;
            using (var sourceTrans = sourceDb.TransactionManager.StartTransaction())
            {
                var acLTbl1 = (LinetypeTable) sourceTrans.GetObject(sourceDb.LinetypeTableId, OpenMode.ForRead);
                if (acLTbl1.Has(LinetypeName))
                {
                    var aci = new ObjectIdCollection {acLTbl1[LinetypeName]};
                    var mapping = new IdMapping();
                    sourceDb.WblockCloneObjects(aci, acLTbl.ObjectId, mapping, DuplicateRecordCloning.Replace,
                        false);
                }

                sourceTrans.Commit();
            }
        }

        /// <summary>
        /// Returns the style's id from the drawing's ACAD_MLINESTYLE dictionary, or ObjectId.Null
        /// when no style of that name exists.
        /// </summary>
        public static ObjectId GetMlineStyle(this Database db, MyTransaction acTrans, string MultiLineStyle)
        {
            var NOD = (DBDictionary) acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
            var MLSnod = (DBDictionary) acTrans.GetObject(NOD.GetAt("ACAD_MLINESTYLE"), OpenMode.ForRead);

            if (MLSnod.Contains(MultiLineStyle)) return MLSnod.GetAt(MultiLineStyle);
            return ObjectId.Null;
        }

        /// <summary>
        /// Clones the named multiline style from the template into db's ACAD_MLINESTYLE dictionary,
        /// replacing any style of that name, and then makes it current.
        /// </summary>
        public static void
            CopyReplaceSetCurrentMultiLineStyleFromTemplateDatabase(this Database db, MyTransaction acTrans,
                string MultiLineStyle)
        {
            var NOD = (DBDictionary) acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
            var MLSnod = (DBDictionary) acTrans.GetObject(NOD.GetAt("ACAD_MLINESTYLE"), OpenMode.ForRead);
            var sourceDb = MyCommands.TemplateDatabase;
            using (var sourceTrans = sourceDb.TransactionManager.StartTransaction())
            {
                var SourceNOD =
                    (DBDictionary) sourceTrans.GetObject(sourceDb.NamedObjectsDictionaryId, OpenMode.ForRead);
                var SourceMLSnod =
                    (DBDictionary) sourceTrans.GetObject(SourceNOD.GetAt("ACAD_MLINESTYLE"), OpenMode.ForRead);
                if (SourceMLSnod.Contains(MultiLineStyle))
                {
                    var aci = new ObjectIdCollection {SourceMLSnod.GetAt(MultiLineStyle)};
                    var mapping = new IdMapping();
                    sourceDb.WblockCloneObjects(aci, MLSnod.ObjectId, mapping, DuplicateRecordCloning.Replace,
                        false);
                }

                sourceTrans.Commit();
            }

            // The id is read from the destination dictionary after cloning, so the style must be
            // there, either from before or from the clone.
            db.CmlstyleID = MLSnod.GetAt(MultiLineStyle);
        }

        /// <summary>
        /// Clones a layout from the template only when db has none of that name. It returns the new
        /// layout's id, or ObjectId.Null when the layout already exists or is missing from the
        /// template.
        /// </summary>
        public static ObjectId
            CopyLayoutFromTemplateDatabase(this Database db, MyTransaction acTrans, string LayoutName)
        {
            var lOid = ObjectId.Null;
            var LayoutNOD = (DBDictionary) acTrans.GetObject(db.LayoutDictionaryId, OpenMode.ForRead);
            var sourceDb = MyCommands.TemplateDatabase;
            if (!LayoutNOD.Contains(LayoutName))
                using (var sourceTrans = sourceDb.TransactionManager.StartTransaction())
                {
                    var SourceLayoutNOD =
                        (DBDictionary) sourceTrans.GetObject(sourceDb.LayoutDictionaryId, OpenMode.ForRead);
                    if (SourceLayoutNOD.Contains(LayoutName))
                    {
                        var aci = new ObjectIdCollection {SourceLayoutNOD.GetAt(LayoutName)};
                        var mapping = new IdMapping();
                        sourceDb.WblockCloneObjects(aci, LayoutNOD.ObjectId, mapping,
                            DuplicateRecordCloning.Ignore, false);
                        // The id mapping gives the destination id that the cloned layout received.
                        lOid = mapping[aci[0]].Value;
                    }

                    sourceTrans.Commit();
                }

            return lOid;
        }
    }
}
