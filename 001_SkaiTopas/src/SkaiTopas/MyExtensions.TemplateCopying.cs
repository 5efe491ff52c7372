/*
 * Extension methods that keep block references, drawing data and named objects in line with a
 * template. RenewByTemplate compares a reference's attribute tags with a row's tag list
 * (SavybiuSarasas). If the reference carries a tag outside that list, it is rebuilt from the
 * refreshed definition, keeping placement, display properties, XData and link GUID. If only tags
 * are missing, those attributes are appended in place. The other methods store string lists and an
 * integer scale in Xrecords of the named objects dictionary, move ID point blocks onto their host
 * entity, set snap system variables, and clone blocks, linetypes, mline styles and layouts from a
 * template database inside their own source transaction.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
namespace SkaiTopas
{
    public static partial class MyExtensions
    {
        /// <summary>
        /// Returns the reference to use afterwards: either the same one, possibly with attributes
        /// appended, or a new reference, in which case the passed one is erased. Example: the row
        /// lists A, B and C and the reference has A and D. That leaves B and C to add, and D sets
        /// changed, so the reference is replaced. If the reference had A and B, only C would be
        /// appended in place.
        /// </summary>
        public static BlockReference RenewByTemplate(this BlockReference BlockRef, SkaiTopasDataSet.TIO_Row TIOrow, Transaction acTrans, BlockTable BT, BlockTableRecord CurSpace)
        {
            // Becomes true only when the reference holds a tag absent from the row's list; missing
            // tags alone never set it.
            bool changed = false;
            // A copy of the row's tags from which each tag found on the reference is removed,
            // leaving the ones still to add; a tag listed twice in the row survives one removal
            // and still counts as missing.
            List<string> tags_to_add = new List<string>();
            tags_to_add.AddRange(TIOrow.SavybiuSarasas);

            foreach (ObjectId objectId in BlockRef.AttributeCollection)
            {
                AttributeReference ar = (AttributeReference)acTrans.GetObject(objectId, OpenMode.ForRead);
                string tag = ar.Tag;
                if (tags_to_add.Contains(tag))
                {
                    tags_to_add.Remove(tag);
                }

                if (!changed)
                {
                    if (!TIOrow.SavybiuSarasas.Contains(tag))
                    {
                        changed = true;
                    }
                }
            }
            // When every tag on the reference is in the list and none is missing, in any order,
            // the reference is returned untouched and nothing is opened for write.
            if (changed || tags_to_add.Count > 0)
            {
                string BlockName = TIOrow.Kodas;
                // The block definition named by the row's Kodas is expected to already exist in
                // BT.
                ObjectId maybetemplate = BT[BlockName];
                BlockTableRecord templateBT = (BlockTableRecord)acTrans.GetObject(maybetemplate, OpenMode.ForRead);
                // The definition is refreshed through the BlockTableRecord overload before its
                // scaling mode is read, so both the rebuilt reference and any appended attributes
                // follow the refreshed definition.
                templateBT = RenewByTemplate(templateBT, TIOrow, acTrans, BT);
                BlockScaling BlockScaling = templateBT.BlockScaling;
                if (changed)
                {
                    BlockReference BlockRefNEW = new BlockReference(Point3d.Origin, templateBT.ObjectId);
                    BlockRefParameters parameters = new BlockRefParameters(BlockRef, acTrans);
                    // Copying a non-uniform transform onto a definition that requires uniform
                    // scaling would break that rule, so only rotation, position and a single scale
                    // are carried over in that case.
                    if (BlockScaling == BlockScaling.Uniform && !parameters.BlockTransform.IsUniformlyScaled())
                    {
                        //If block is being changed to proportional from anisotropical, then it is tries to calculate matrix. This code will prevent messing elements to differ from new blocks
                        BlockRefNEW.Rotation = BlockRef.Rotation;
                        // Example: old scale factors X = 2 and Y = 0.5 give a uniform scale of 0.5
                        // on the new reference.
                        double ScaleFactors = BlockRef.ScaleFactors.X;
                        if (ScaleFactors > BlockRef.ScaleFactors.Y) ScaleFactors = BlockRef.ScaleFactors.Y;//choose less size of anisotropical block 
                        BlockRefNEW.ScaleFactors = new Scale3d(ScaleFactors);
                        BlockRefNEW.Position = BlockRef.Position;
                    }
                    else
                    {
                        // The new reference starts at the origin with no rotation or scale, so
                        // applying the old transform reproduces the old placement exactly.
                        BlockRefNEW.TransformBy(parameters.BlockTransform);
                    }
                    // The new reference is added to the current space and the transaction before
                    // its properties, attributes and XData are set.
                    ObjectId id = CurSpace.AppendEntity(BlockRefNEW);
                    acTrans.AddNewlyCreatedDBObject(BlockRefNEW, true);

                    BlockRefNEW.Layer = BlockRef.Layer;
                    BlockRefNEW.Linetype = BlockRef.Linetype;
                    BlockRefNEW.LineWeight = BlockRef.LineWeight;
                    BlockRefNEW.Color = BlockRef.Color;
                    //populate by block template not by original block
                    NewBlockRefAppendAttribFromBlockDef(BlockRefNEW, acTrans, templateBT);
                    // Values captured from the old reference in parameters are applied after the
                    // attributes from the template exist on the new reference.
                    SetByParameters(BlockRefNEW, acTrans, parameters, TIOrow);
                    //XData------------------------------------------------------
                    Dictionary<string, string> xdata = BlockRef.GetXDataValuesGKTR2020(TIOrow.SavybiuSarasas);//XData
                    BlockRefNEW.AttachXDataGKTR2020(acTrans, xdata, false);
                    //LinkGuid------------------------------------------------------
                    string linkGuid = BlockRef.GetLinkGuidGKTR2020(acTrans);
                    // The link GUID is copied only when the old reference had a non-empty one.
                    if (linkGuid.Length > 0)
                    {
                        BlockRefNEW.SaveLinkGuidGKTR2020(acTrans, linkGuid);
                    }
                    //--------------------------------------------------------- 
                    BlockRef.UpgradeOpen();
                    // Erasing comes last because every value above is read from the old reference;
                    // callers must switch to the returned reference.
                    BlockRef.Erase();
                    return BlockRefNEW;
                }

                //adding missing tags
                BlockRef.UpgradeOpen();
                // Walks the refreshed definition and adds an attribute for each definition whose
                // tag is still missing, placed through the reference's own transform.
                foreach (ObjectId objectId in templateBT)
                {
                    // Checking the DXF class name first avoids opening entities that are not
                    // attribute definitions.
                    if (objectId.ObjectClass.DxfName == "ATTDEF")
                    {
                        AttributeDefinition attDef = (AttributeDefinition)acTrans.GetObject(objectId, OpenMode.ForRead);
                        string tag = attDef.Tag;
                        if (tags_to_add.Contains(tag))
                        {
                            AttributeReference attRef = new AttributeReference();
                            attRef.SetAttributeFromBlock(attDef, BlockRef.BlockTransform);
                            BlockRef.AttributeCollection.AppendAttribute(attRef);
                            acTrans.AddNewlyCreatedDBObject(attRef, true);
                        }
                    }

                }
            }

            return BlockRef;
        }
        /// <summary>
        /// Updates only the attributes whose tag is a key in data, opening each one for write only
        /// when its text or visibility really differs. Visibility values mean shown, so Invisible
        /// is stored as their negation. Example: Visibility[tag] true with Invisible true is a
        /// mismatch and sets Invisible to false. When Visibility is given, it needs an entry for
        /// each tag of data found on the block, or the dictionary indexer throws.
        /// </summary>
        public static void FillAttribRefValues2020(this BlockReference BlockRef, Transaction acTrans, Dictionary<string, string> data, Dictionary<string, bool> Visibility = null)
        {
            foreach (ObjectId objectId in BlockRef.AttributeCollection)
            {
                AttributeReference ar = (AttributeReference)acTrans.GetObject(objectId, OpenMode.ForRead);
                string tag = ar.Tag;
                if (data.ContainsKey(tag))
                {
                    bool ItsTextString = (ar.TextString != data[tag]);
                    bool ItsVisibility = (Visibility != null && ar.Invisible == Visibility[tag]);//negation for inline assigned
                    if (ItsTextString || ItsVisibility)
                    {
                        ar.UpgradeOpen();
                        if (ItsTextString) ar.TextString = data[tag];
                        if (ItsVisibility) ar.Invisible = !Visibility[tag];
                    }
                }
            }
        }
        /// <summary>
        /// Returns null when the reference has no extension dictionary or no "1_STK_kortele1"
        /// entry, and otherwise the values read from that Xrecord, so callers must tell null from
        /// an empty list.
        /// </summary>
        public static List<string> ReadKortele2014(this BlockReference BlockRef, Transaction acTrans)
        {
            List<string> data = null;
            if (!BlockRef.ExtensionDictionary.IsNull)
            {
                DBDictionary extDict = (DBDictionary)acTrans.GetObject(BlockRef.ExtensionDictionary, OpenMode.ForRead);
                if (extDict.Contains("1_STK_kortele1"))
                {
                    ObjectId xrecId = extDict.GetAt("1_STK_kortele1");
                    if (!xrecId.IsNull)
                    {
                        Xrecord xrec = (Xrecord)acTrans.GetObject(xrecId, OpenMode.ForRead);
                        data = xrec.ReadXrecordDataValues();
                    }
                }
            }
            return data;
        }
        /// <summary>
        /// Reads the "Imones_nr" attribute as an integer; a missing attribute or text that
        /// ToMyInteger cannot parse both give 0, the same as a stored 0.
        /// </summary>
        public static int GetDirPointNumber(this BlockReference BlockRef, Transaction acTrans)
        {
            AttributeReference attref = BlockRef.GetAttributeReference(acTrans, "Imones_nr", OpenMode.ForRead);
            if (attref != null)
            {
                string StringValue = attref.TextString;
                int IntegerValue = ToMyInteger(StringValue, out bool success);
                if (success) return IntegerValue;
                else return 0;
            }
            else return 0;
        }
        /// <summary>
        /// Moves the block so that its insertion point lies on the given entity, and only when it
        /// is off by more than the tolerance. Polylines and mlines use the nearest point on the
        /// line, mlines first converted to a polyline. Hatches use the position from
        /// GetIdBlockRefPosition instead. Other entity types leave the block where it is, and the
        /// block is opened for write only when it actually moves.
        /// </summary>
        public static void MoveIdPoint2020OnEntity(this BlockReference IdPoint2020, Entity ent)
        {
            Point3d IdPoint = IdPoint2020.Position;
            ObjectId objId = ent.ObjectId;
            switch (objId.ObjectClass.DxfName)
            {
                case "LWPOLYLINE":
                    Polyline pl = (Polyline)ent;
                    if (!IsOnPolyline(IdPoint, pl, MyConstants.TopologyTolerance))
                    {
                        // The extend argument is true, so the nearest point may be taken on the
                        // curve extended beyond its ends.
                        Point3d FootPoint = pl.GetClosestPointTo(IdPoint, true);
                        IdPoint2020.UpgradeOpen();
                        IdPoint2020.TransformBy(Matrix3d.Displacement(IdPoint.GetVectorTo(FootPoint)));
                    }
                    break;
                case "MLINE":
                    Polyline pl2 = ((Mline)ent).ToPolyline();
                    if (!IsOnPolyline(IdPoint, pl2, MyConstants.TopologyTolerance))
                    {
                        Point3d FootPoint = pl2.GetClosestPointTo(IdPoint, true);
                        IdPoint2020.UpgradeOpen();
                        IdPoint2020.TransformBy(Matrix3d.Displacement(IdPoint.GetVectorTo(FootPoint)));
                    }
                    break;
                case "HATCH":
                    Hatch h = (Hatch)ent;
                    if (!IsOnHatch(IdPoint, h, MyConstants.IDpointTolerance))
                    {
                        Point3d TextPos = GetIdBlockRefPosition(h);
                        IdPoint2020.UpgradeOpen();
                        IdPoint2020.TransformBy(Matrix3d.Displacement(IdPoint.GetVectorTo(TextPos)));
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Stores each string as a Text value in an Xrecord named dicName in the named objects
        /// dictionary, replacing the data of an existing record or creating a new one; an empty
        /// list stores an empty buffer.
        /// </summary>
        public static void WriteDataToNOD(this Database db, Transaction acTrans, string dicName, List<string> data)
        {
            Xrecord xrec;
            DBDictionary dic = (DBDictionary)acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite, false);
            TypedValue[] xrecDataValues = new TypedValue[data.Count];
            // Starts at -1 because it is incremented before use, so the first value goes to index
            // 0.
            int i = -1;
            foreach (string value in data)
            {
                i++;
                xrecDataValues.SetValue(new TypedValue((int)DxfCode.Text, value), i);
            }
            if (dic.Contains(dicName))
            {
                ObjectId objId = dic.GetAt(dicName);
                xrec = (Xrecord)acTrans.GetObject(objId, OpenMode.ForWrite, false);
                xrec.Data = new ResultBuffer(xrecDataValues);
            }
            else
            {
                xrec = new Xrecord();
                xrec.Data = new ResultBuffer(xrecDataValues);
                dic.SetAt(dicName, xrec);
                acTrans.AddNewlyCreatedDBObject(xrec, true);
            }
        }
        /// <summary>
        /// Returns an empty list when the entry is absent or has no data; every stored value comes
        /// back through ToString. The dictionary is opened for write although it is only read here.
        /// </summary>
        public static List<string> ReadDataFromNOD(this Database db, Transaction acTrans, string dicName)
        {
            List<string> ret = new List<string>();
            DBDictionary dic = (DBDictionary)acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite, false);
            if (dic.Contains(dicName))
            {
                ObjectId objId = dic.GetAt(dicName);
                Xrecord xrec = (Xrecord)acTrans.GetObject(objId, OpenMode.ForRead, false);
                if (xrec.Data != null)
                {
                    TypedValue[] typedValues = xrec.Data.AsArray();
                    foreach (TypedValue tv in typedValues)
                    {
                        ret.Add(tv.Value.ToString());
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Sets application-wide snap variables, not anything in db: base at 0,0, standard
        /// rectangular grid snap, and equal X and Y spacing.
        /// </summary>
        public static void SetSnap(this Database db, double Spacing, bool On)
        {
            int setOn = 0;
            if (On) setOn = 1;
            Application.SetSystemVariable("SNAPBASE", new Point2d(0, 0));
            Application.SetSystemVariable("SNAPMODE", setOn);
            Application.SetSystemVariable("SNAPSTYL", 0);
            Application.SetSystemVariable("SNAPTYPE", 0);
            Application.SetSystemVariable("SNAPUNIT", new Point2d(Spacing, Spacing));
        }
        /// <summary>
        /// Returns the scale stored under "SKAITOP2_IDBLKREFSCALE", defaulting to 100. When the
        /// entry is absent, it is created with 100, so this read also writes to the drawing and
        /// needs the caller to commit. An existing record with null data also gives 100, and its
        /// first value must be stored as an Int32 for the cast to succeed.
        /// </summary>
        public static int GetIdBlockRefScale(this Database db, Transaction acTrans)
        {
            int scale = 100;
            DBDictionary dic = (DBDictionary)acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead, false);
            if (dic.Contains("SKAITOP2_IDBLKREFSCALE"))
            {
                ObjectId objId = dic.GetAt("SKAITOP2_IDBLKREFSCALE");
                Xrecord xrec = (Xrecord)acTrans.GetObject(objId, OpenMode.ForRead, false);
                if (xrec.Data != null)
                {
                    TypedValue[] typedValues = xrec.Data.AsArray();
                    scale = (int)typedValues[0].Value;
                }
            }
            else
            {
                dic.UpgradeOpen();
                Xrecord xrec = new Xrecord();
                xrec.Data = new ResultBuffer(new TypedValue[] { new TypedValue((int)DxfCode.Int32, scale) });
                dic.SetAt("SKAITOP2_IDBLKREFSCALE", xrec);
                acTrans.AddNewlyCreatedDBObject(xrec, true);

            }
            return scale;
        }
        /// <summary>
        /// Overwrites the stored scale, or creates the entry when absent, always as a single Int32
        /// value.
        /// </summary>
        public static void SaveIdBlockRefScale(this Database db, Transaction acTrans, int value)
        {
            Xrecord xrec;
            DBDictionary dic = (DBDictionary)acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite, false);
            if (dic.Contains("SKAITOP2_IDBLKREFSCALE"))
            {
                ObjectId objId = dic.GetAt("SKAITOP2_IDBLKREFSCALE");
                xrec = (Xrecord)acTrans.GetObject(objId, OpenMode.ForWrite, false);
                xrec.Data = new ResultBuffer(new TypedValue[] { new TypedValue((int)DxfCode.Int32, value) });
            }
            else
            {
                xrec = new Xrecord();
                xrec.Data = new ResultBuffer(new TypedValue[] { new TypedValue((int)DxfCode.Int32, value) });
                dic.SetAt("SKAITOP2_IDBLKREFSCALE", xrec);
                acTrans.AddNewlyCreatedDBObject(xrec, true);
            }
        }
        /// <summary>
        /// Clones the named block definition from MyCommands.TemplateDatabase into db's block
        /// table. Replace overwrites an existing definition of the same name. If the template lacks
        /// the block, nothing changes. The caller's transaction is only used to read the target
        /// table id.
        /// </summary>
        public static void CopyReplaceBlockFromTemplateDatabase(this Database db, Transaction acTrans, string BlockName)
        {
            BlockTable sqloc = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);
            Database sourceDb = MyCommands.TemplateDatabase;
            using (Transaction sourceTr = sourceDb.TransactionManager.StartTransaction())
            {
                BlockTable templ = (BlockTable)sourceTr.GetObject(sourceDb.BlockTableId, OpenMode.ForRead);
                if (templ.Has(BlockName))
                {
                    ObjectIdCollection templids = new ObjectIdCollection();
                    templids.Add(templ[BlockName]);
                    IdMapping map = new IdMapping();
                    sourceDb.WblockCloneObjects(templids, sqloc.ObjectId, map, DuplicateRecordCloning.Replace, false);//merges block condition for cloning is DuplicateRecordCloning.Replace
                }
                sourceTr.Commit();
            }
        }
        /// <summary>
        /// Same copy as the previous overload, but from the template database passed in rather than
        /// the shared one.
        /// </summary>
        public static void CopyReplaceBlockFromTemplateDatabase(this Database db, Transaction acTrans, string BlockName, Database TemplateDatabase)
        {
            BlockTable sqloc = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);
            using (Transaction sourceTr = TemplateDatabase.TransactionManager.StartTransaction())
            {
                BlockTable templ = (BlockTable)sourceTr.GetObject(TemplateDatabase.BlockTableId, OpenMode.ForRead);
                if (templ.Has(BlockName))
                {
                    ObjectIdCollection templids = new ObjectIdCollection();
                    templids.Add(templ[BlockName]);
                    IdMapping map = new IdMapping();
                    TemplateDatabase.WblockCloneObjects(templids, sqloc.ObjectId, map, DuplicateRecordCloning.Replace, false);//merges block condition for cloning is DuplicateRecordCloning.Replace
                }
                sourceTr.Commit();
            }
        }
        /// <summary>
        /// Clones the named linetype from the template into db's linetype table, overwriting one of
        /// the same name; nothing happens when the template lacks it.
        /// </summary>
        public static void CopyReplaceLinetypeFromTemplateDatabase(this Database db, Transaction acTrans, string LinetypeName)
        {
            LinetypeTable sqloc = (LinetypeTable)acTrans.GetObject(db.LinetypeTableId, OpenMode.ForRead);
            Database sourceDb = MyCommands.TemplateDatabase;
            using (Transaction sourceTr = sourceDb.TransactionManager.StartTransaction())
            {
                LinetypeTable templ = (LinetypeTable)sourceTr.GetObject(sourceDb.LinetypeTableId, OpenMode.ForRead);
                if (templ.Has(LinetypeName))
                {
                    ObjectIdCollection templids = new ObjectIdCollection();
                    templids.Add(templ[LinetypeName]);
                    IdMapping map = new IdMapping();
                    sourceDb.WblockCloneObjects(templids, sqloc.ObjectId, map, DuplicateRecordCloning.Replace, false);
                }
                sourceTr.Commit();
            }
        }
        /// <summary>
        /// Looks the style up in the ACAD_MLINESTYLE dictionary and returns ObjectId.Null when it
        /// is not there.
        /// </summary>
        public static ObjectId GetMlineStyle(this Database db, Transaction acTrans, string MultiLineStyle)
        {
            DBDictionary mydict = (DBDictionary)acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
            DBDictionary dict = (DBDictionary)acTrans.GetObject((ObjectId)mydict.GetAt("ACAD_MLINESTYLE"), OpenMode.ForRead);
            if (dict.Contains(MultiLineStyle))
            {
                return dict.GetAt(MultiLineStyle);
            }
            return ObjectId.Null;
        }
        /// <summary>
        /// Clones the named mline style from the template, replacing a same-named style, then makes
        /// it the current style of db.
        /// </summary>
        public static void CopyReplaceSetCurrentMultiLineStyleFromTemplateDatabase(this Database db, Transaction acTrans, string MultiLineStyle)
        {
            DBDictionary mydict = (DBDictionary)acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
            DBDictionary dict = (DBDictionary)acTrans.GetObject((ObjectId)mydict.GetAt("ACAD_MLINESTYLE"), OpenMode.ForRead);
            Database sourceDb = MyCommands.TemplateDatabase;
            using (Transaction sourceTr = sourceDb.TransactionManager.StartTransaction())
            {
                DBDictionary mytemplate = (DBDictionary)sourceTr.GetObject(sourceDb.NamedObjectsDictionaryId, OpenMode.ForRead);
                DBDictionary templ = (DBDictionary)sourceTr.GetObject((ObjectId)mytemplate.GetAt("ACAD_MLINESTYLE"), OpenMode.ForRead);

                if (templ.Contains(MultiLineStyle))
                {
                    ObjectIdCollection templids = new ObjectIdCollection();
                    templids.Add(templ.GetAt(MultiLineStyle));
                    IdMapping map = new IdMapping();
                    sourceDb.WblockCloneObjects(templids, dict.ObjectId, map, DuplicateRecordCloning.Replace, false);
                }
                sourceTr.Commit();
            }
            // The style is looked up after cloning, so it must be present either from the template
            // or already in the drawing.
            db.CmlstyleID = dict.GetAt(MultiLineStyle);
        }
        /// <summary>
        /// Copies a layout only when the drawing lacks one with that name. It returns the new
        /// layout's id, or ObjectId.Null when the drawing already has it or the template lacks it.
        /// </summary>
        public static ObjectId CopyLayoutFromTemplateDatabase(this Database db, Transaction acTrans, string LayoutName)
        {
            ObjectId newId = ObjectId.Null;
            DBDictionary sqloc = (DBDictionary)acTrans.GetObject(db.LayoutDictionaryId, OpenMode.ForRead);
            Database sourceDb = MyCommands.TemplateDatabase;
            if (!sqloc.Contains(LayoutName))
            {
                using (Transaction sourceTr = sourceDb.TransactionManager.StartTransaction())
                {
                    DBDictionary templ = (DBDictionary)sourceTr.GetObject(sourceDb.LayoutDictionaryId, OpenMode.ForRead);
                    if (templ.Contains(LayoutName))
                    {
                        ObjectIdCollection templids = new ObjectIdCollection();
                        templids.Add(templ.GetAt(LayoutName));
                        IdMapping map = new IdMapping();
                        sourceDb.WblockCloneObjects(templids, sqloc.ObjectId, map, DuplicateRecordCloning.Ignore, false);
                        // The id mapping translates the template's layout id into the id of its
                        // copy in db.
                        newId = map[templids[0]].Value;
                    }
                    sourceTr.Commit();
                }
            }
            return newId;
        }
    }
}
