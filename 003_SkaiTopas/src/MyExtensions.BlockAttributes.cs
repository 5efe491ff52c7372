/*
 * Extension helpers that tie drawing entities to rows of the TIO table and keep block references,
 * their attributes and their block definitions in step with stored parameters. GetTIOrow picks a
 * TIO row for an entity by trying its block name, pattern, style, linetype or layer in a fixed
 * order. GetEntityIdByIdBlockRefId pairs a block reference with the model-space polyline, hatch or
 * multiline that carries the same link GUID. SetByParameters, NewBlockRefAppendAttribFromBlockDef
 * and RenewByTemplate rebuild or refresh blocks, and the attribute-reading helpers return
 * tag-keyed dictionaries. Every method works inside the caller's Transaction, which must stay open
 * while the returned objects are used.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static ZwSoft.ZwCAD.DatabaseServices.SymbolUtilityServices;
using static SkaiTopas.MyCommands;
using static SkaiTopas.stdFunctions;
using static SkaiTopas.saugumas;
using System;

namespace SkaiTopas
{
    /* PAGALBINIS
     * */
    public static partial class MyExtensions
    {
        /// <summary>
        /// Finds the TIO row for an entity by trying its name-like properties one after another
        /// until FindByKodas gives a non-null row. Entity types other than the five handled here
        /// leave the result null, as does a chain where every lookup misses.
        /// </summary>
        public static SkaiTopasDataSet.TIO_Row GetTIOrow(this ObjectId EntId, Transaction acTrans)
        {
            SkaiTopasDataSet.TIO_Row TIOrow = null;

            string dxfName = EntId.ObjectClass.DxfName;
            switch (dxfName)
            {
                // A block reference is looked up by OriginName, so a dynamic block matches by its
                // master definition name rather than its anonymous instance name.
                case "INSERT":
                    var blk = (BlockReference)acTrans.GetObject(EntId, OpenMode.ForRead);
                    TIOrow = DataSet.TIO.FindByKodas(blk.OriginName());
                    break;
                // The hatch pattern name is tried first, and the layer is the fallback, e.g.
                // pattern "SOLID" with no row, then layer "X" with a row, gives the row for "X".
                case "HATCH":
                    var hat = (Hatch)acTrans.GetObject(EntId, OpenMode.ForRead);
                    TIOrow = DataSet.TIO.FindByKodas(hat.PatternName);
                    if (TIOrow == null) TIOrow = DataSet.TIO.FindByKodas(hat.Layer);
                    break;
                // The multiline style must be opened separately through the same transaction to
                // read its name, which is tried before the layer.
                case "MLINE":
                    var mline = (Mline)acTrans.GetObject(EntId, OpenMode.ForRead);
                    var style = (MlineStyle)acTrans.GetObject(mline.Style, OpenMode.ForRead);
                    TIOrow = DataSet.TIO.FindByKodas(style.Name);
                    if (TIOrow == null) TIOrow = DataSet.TIO.FindByKodas(mline.Layer);
                    break;
                case "LWPOLYLINE":
                    var pline = (Polyline)acTrans.GetObject(EntId, OpenMode.ForRead);
                    TIOrow = DataSet.TIO.FindByKodas(pline.Linetype);
                    // The layer fallback is skipped for polylines on layer "2801", so such a
                    // polyline only matches through its linetype or the two fixed linetype
                    // mappings below.
                    if (TIOrow == null && pline.Layer != "2801") TIOrow = DataSet.TIO.FindByKodas(pline.Layer);
                    // These two linetype names are mapped to fixed codes only when both the
                    // linetype and the layer lookups found nothing.
                    if (TIOrow == null)
                    {
                        if (pline.Linetype == "__XY_13") TIOrow = DataSet.TIO.FindByKodas(@"_XY");
                        if (pline.Linetype == "2801_14") TIOrow = DataSet.TIO.FindByKodas(@"0001");
                    }
                    break;
                // Text is matched by linetype, then layer, then one fixed linetype mapping, in the
                // same style as polylines but with no excluded layer.
                case "TEXT":
                    var txt = (DBText)acTrans.GetObject(EntId, OpenMode.ForRead);
                    TIOrow = DataSet.TIO.FindByKodas(txt.Linetype);
                    if (TIOrow == null)
                        TIOrow = DataSet.TIO.FindByKodas(txt.Layer);
                    if (TIOrow == null && txt.Linetype == "__XY_12")
                        TIOrow = DataSet.TIO.FindByKodas(@"_XY");
                    break;
            }
            return TIOrow;

        }

        /// <summary>
        /// Finds the entity linked to a block reference: a model-space lightweight polyline, hatch
        /// or multiline whose linetype or layer equals the block's OriginName and whose link GUID
        /// equals the block's. The first match stops the search, and ObjectId.Null is returned when
        /// nothing matches.
        /// </summary>
        public static ObjectId GetEntityIdByIdBlockRefId(this ObjectId IdBlockRefId, Transaction acTrans)
        {
            ObjectId EntityId = ObjectId.Null;
            var blocRef = (BlockReference)acTrans.GetObject(IdBlockRefId, OpenMode.ForRead);
            string LinetypeOrLayerName = blocRef.OriginName();
            string blocRefGuid = blocRef.GetLinkGuidGKTR2020(acTrans);
            // An empty GUID on the block means there is nothing to pair with, so model space is
            // not scanned at all.
            if (blocRefGuid.Length > 0)
            {
                var bt = (BlockTable)acTrans.GetObject(blocRef.Database.BlockTableId, OpenMode.ForRead);
                var btr = (BlockTableRecord)acTrans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                foreach (ObjectId EntId in btr)
                {
                    // The class check comes first so only these three kinds are opened, keeping
                    // the scan cheap on large drawings.
                    if (EntId.ObjectClass.Name == "AcDbPolyline" || EntId.ObjectClass.Name == "AcDbHatch" || EntId.ObjectClass.Name == "AcDbMline")
                    {
                        var Ent = (Entity)acTrans.GetObject(EntId, OpenMode.ForRead);
                        // Either property may carry the name, e.g. a polyline with linetype "ABC"
                        // on layer "0" matches a block named "ABC".
                        if (Ent.Linetype == LinetypeOrLayerName || Ent.Layer == LinetypeOrLayerName)
                        {
                            string entGuid = Ent.GetLinkGuidGKTR2020(acTrans);
                            if (blocRefGuid == entGuid)
                            {
                                EntityId = Ent.ObjectId;
                                break; //su sutapimu pakanka rasti viena, nes tiekus buti tik vienas
                            }
                        }
                    }
                }
            }
            return EntityId;
        }
        /// <summary>
        /// Groups closed polylines into polygons of one outer boundary and its holes. A first pass
        /// marks each polyline that lies in some other one and records the first such container in
        /// collection order; a second pass makes one polygon per unmarked polyline and adds every
        /// marked polyline whose recorded container is that one. An empty collection gives an empty
        /// list.
        /// </summary>
        public static List<PolylinesPolygon> GetPolylinesPolygon(this ObjectIdCollection ClosedPolylines, Transaction acTrans)
        {
            List<PolylinesPolygon> PolygonList = new List<PolylinesPolygon>();
            if (ClosedPolylines.Count > 0)
            {
                //isin. polilinijos
                bool[] InnerPolylines = new bool[ClosedPolylines.Count];
                //isor. polilinijos id
                ObjectId[] OuterPolylines = new ObjectId[ClosedPolylines.Count];
                // For each i the inner loop tests it against every other polyline j, using
                // IsInClosedPolyline(pline, otherpline) as the containment test.
                for (int i = 0; i <= ClosedPolylines.Count - 1; i++)
                {
                    var pline = (Polyline)acTrans.GetObject(ClosedPolylines[i], OpenMode.ForRead);
                    bool lastisInside = false;
                    for (int j = 0; j <= ClosedPolylines.Count - 1; j++)
                    {
                        if (i != j)
                        {
                            var otherpline = (Polyline)acTrans.GetObject(ClosedPolylines[j], OpenMode.ForRead);
                            lastisInside = IsInClosedPolyline(pline, otherpline);
                            InnerPolylines[i] = lastisInside;
                            // Both slots are overwritten on each test, so after the loop they hold
                            // the result of the last test made: the first true one because of the
                            // break, or false and default when no test returned true.
                            OuterPolylines[i] = default;
                            if (lastisInside)
                            {
                                OuterPolylines[i] = ClosedPolylines[j];
                                // Only the first containing polyline in collection order is
                                // recorded, e.g. for A in B and B in C with order B, C, A, A is
                                // recorded under B.
                                break;  //tik pirmas
                            }
                        }
                    }
                }

                //kiekveienam isorinej poilinijai sudedame vid. poilinijas
                for (int i = 0; i <= ClosedPolylines.Count - 1; i++)
                {
                    var pline = (Polyline)acTrans.GetObject(ClosedPolylines[i], OpenMode.ForRead);
                    // Only polylines not marked as inside another become outer boundaries, each in
                    // its own PolylinesPolygon.
                    if (!InnerPolylines[i])
                    {
                        PolylinesPolygon polygon = new PolylinesPolygon();
                        //kai randam isorine
                        polygon.OuterPolyline = ClosedPolylines[i];
                        polygon.InnerPolylines = new ObjectIdCollection();
                        for (int j = 0; j <= ClosedPolylines.Count - 1; j++)
                        {
                            if (i != j)
                            {
                                // A hole joins this polygon only when its recorded container is
                                // exactly this outer polyline's id.
                                if (InnerPolylines[j] && OuterPolylines[j] == ClosedPolylines[i])
                                {
                                    polygon.InnerPolylines.Add(ClosedPolylines[j]);
                                }
                            }
                        }
                        PolygonList.Add(polygon);
                    }

                }

            }
            return PolygonList;
        }
        /// <summary>
        /// Returns a Polyline that is not added to any database, so the caller must append it or
        /// dispose of it. An LWPOLYLINE is copied vertex by vertex, an MLINE goes through
        /// ToPolyline, and any other type yields an empty new polyline.
        /// </summary>
        public static Polyline GetAsNewPolyline(this ObjectId PlineOrMlineId, Transaction acTrans)
        {
            Polyline pline = new Polyline();

            string dxfName = PlineOrMlineId.ObjectClass.DxfName;
            switch (dxfName)
            {
                case "LWPOLYLINE":
                    var pline0 = (Polyline)acTrans.GetObject(PlineOrMlineId, OpenMode.ForRead);
                    //nukopijuojam pline
                    for (int i = 0; i < pline0.NumberOfVertices; i++)
                    {
                        // Each vertex keeps its bulge and start and end widths, so arcs and
                        // tapered segments survive the copy; only closure, colour index,
                        // lineweight, linetype scale and layer are carried over besides the
                        // geometry.
                        pline.AddVertexAt(i, pline0.GetPoint2dAt(i), pline0.GetBulgeAt(i),
                            pline0.GetStartWidthAt(i), pline0.GetEndWidthAt(i));
                    }
                    pline.Closed = pline0.Closed;
                    pline.ColorIndex = pline0.ColorIndex;
                    pline.LineWeight = pline0.LineWeight;
                    pline.LinetypeScale = pline0.LinetypeScale;
                    pline.Layer = pline0.Layer;
                    break;
                case "MLINE":
                    var mline0 = (Mline)acTrans.GetObject(PlineOrMlineId, OpenMode.ForRead);

                    // For multilines the result of ToPolyline replaces the freshly created
                    // polyline.
                    pline = mline0.ToPolyline();

                    break;

            }

            // The returned polyline has no ObjectId yet because it was never appended.
            return pline;
        }
        /// <summary>
        /// Adds ids from the second collection that the first lacks, so the target becomes a union
        /// without duplicates, e.g. {1,2} plus {2,3} gives {1,2,3}.
        /// </summary>
        public static void AddObjectIdCollection(this ObjectIdCollection ObjIdColl, ObjectIdCollection ObjIdCollToAdd)
        {
            foreach (ObjectId acObjId in ObjIdCollToAdd)
            {
                if (!ObjIdColl.Contains(acObjId))
                    ObjIdColl.Add(acObjId);
            }
        }

        /// <summary>
        /// Returns the first attribute reference whose tag equals Tag exactly and case-sensitively,
        /// opened in the requested mode, or null when no attribute has that tag.
        /// </summary>
        public static AttributeReference GetAttributeReference(this BlockReference BlockRef, Transaction acTrans, string Tag, OpenMode mode)
        {
            AttributeReference AttribRef = null;
            //iesko atributo pagal tag
            foreach (ObjectId AttId in BlockRef.AttributeCollection)
            {
                var AttcurRef = (AttributeReference)acTrans.GetObject(AttId, mode);
                if (AttcurRef.Tag == Tag)
                {
                    return AttcurRef;
                }
            }
            return AttribRef;
        }

        /// <summary>
        /// Maps each tag to its text, opening every attribute for read. A block with two attributes
        /// sharing a tag makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, string> GetAllAttribRefValues(this BlockReference BlockRef, Transaction acTrans)
        {
            var AttDict = new System.Collections.Generic.Dictionary<string, string>();
            foreach (ObjectId AttId in BlockRef.AttributeCollection)
            {
                var AttcurRef = (AttributeReference)acTrans.GetObject(AttId, OpenMode.ForRead);
                AttDict.Add(AttcurRef.Tag, AttcurRef.TextString);
            }
            return AttDict;
        }

        /// <summary>
        /// Unlike GetAllAttribRefValues, duplicate tags are grouped: each tag maps to a collection
        /// holding every attribute id with that tag, in attribute order.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, ObjectIdCollection> GetAllAttribRefs(this BlockReference BlockRef, Transaction acTrans)
        {
            var AttDict = new System.Collections.Generic.Dictionary<string, ObjectIdCollection>();
            foreach (ObjectId AttId in BlockRef.AttributeCollection)
            {
                var AttcurRef = (AttributeReference)acTrans.GetObject(AttId, OpenMode.ForRead);
                string currentTag = AttcurRef.Tag;
                if (!AttDict.ContainsKey(currentTag))
                {
                    AttDict.Add(AttcurRef.Tag, new ObjectIdCollection());
                }
                AttDict[currentTag].Add(AttId);
            }
            return AttDict;
        }
        /// <summary>
        /// Applies stored BlockRefParameters to a block reference that the caller has opened for
        /// read: dynamic properties first, then each attribute's placement, visibility and text.
        /// This overload always syncs attribute visibility.
        /// </summary>
        public static void SetByParameters(this BlockReference BlockRef, Transaction acTrans, BlockRefParameters BlockRefParam, SkaiTopasDataSet.TIO_Row TIOrow = null)
        {
            // Upgrading to write is needed because dynamic property values and attributes are
            // changed below.
            BlockRef.UpgradeOpen();
            if (BlockRef.IsDynamicBlock)
            {
                DynamicBlockReferencePropertyCollection dynProp = BlockRef.DynamicBlockReferencePropertyCollection;
                // When both sides are dynamic, each property takes the value of the stored
                // property with the same name, except Origin, which is never copied.
                if (BlockRefParam.IsDynamicBlock)
                {
                    foreach (DynamicBlockReferenceProperty prop in dynProp)
                    {
                        foreach (DynamicBlockReferenceProperty prop2 in BlockRefParam.BlockRefDynPropColl)
                        {
                            if (prop.PropertyName != "Origin")
                            {
                                if (prop.PropertyName == prop2.PropertyName)
                                {
                                    prop.Value = prop2.Value;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // When the stored parameters are not dynamic, an ATSKAITA or Atskaita
                    // attribute position drives the block's Position1 offset; the upper-case key
                    // wins when both exist.
                    if (BlockRefParam.AttribRefParams.ContainsKey("ATSKAITA") || BlockRefParam.AttribRefParams.ContainsKey("Atskaita"))
                    {
                        Point3d aPos;
                        if (BlockRefParam.AttribRefParams.ContainsKey("ATSKAITA"))
                        {
                            aPos = BlockRefParam.AttribRefParams["ATSKAITA"].Position;
                        }
                        else
                        {
                            aPos = BlockRefParam.AttribRefParams["Atskaita"].Position;
                        }
                        Point3d bPos = BlockRef.Position;
                        // The offset is the attribute position relative to the insertion point,
                        // e.g. attribute at (105,210) and block at (100,200) give Position1 X = 5
                        // and Position1 Y = 10.
                        foreach (DynamicBlockReferenceProperty prop in dynProp)
                        {
                            if (prop.PropertyName == "Position1 X")
                            {
                                prop.Value = aPos.X - bPos.X;
                            }
                            if (prop.PropertyName == "Position1 Y")
                            {
                                prop.Value = aPos.Y - bPos.Y;
                            }
                        }
                    }

                }
            }

            foreach (ObjectId AttId in BlockRef.AttributeCollection)
            {
                var AttcurRef = (AttributeReference)acTrans.GetObject(AttId, OpenMode.ForRead);
                string currentTag = AttcurRef.Tag;
                // A tag absent from the parameters is renamed through the TIO row's
                // Savybes2020_2014 map, with "Kort_nr" becoming "NUMERIS" for card rows, so
                // attributes named in one naming scheme can take values stored under the other.
                if (!BlockRefParam.AttribRefParams.ContainsKey(currentTag) && TIOrow != null)
                {
                    if (TIOrow.Savybes2020_2014.Keys.Contains(currentTag))
                    {
                        if (TIOrow.IsKortele && currentTag == "Kort_nr")
                        {
                            currentTag = "NUMERIS";
                        }
                        else
                        {
                            currentTag = TIOrow.Savybes2020_2014[currentTag];
                        }
                    }
                }
                // Attributes with no matching parameter, even after renaming, are left untouched.
                if (BlockRefParam.AttribRefParams.ContainsKey(currentTag))
                {
                    var btparam = BlockRefParam.AttribRefParams[currentTag];
                    AttcurRef.UpgradeOpen();
                    // A locked attribute keeps its placement, since its position is fixed relative
                    // to the block; only its visibility and text may change.
                    if (!AttcurRef.LockPositionInBlock)
                    {
                        AttcurRef.Rotation = btparam.Rotation;
                        AttcurRef.Height = btparam.Height;
                        AttcurRef.Position = btparam.Position;
                        AttcurRef.Justify = btparam.Justify;
                        // The alignment point is set only for non-BaseLeft justifications, because
                        // BaseLeft text is placed by its position alone.
                        if (AttcurRef.Justify != AttachmentPoint.BaseLeft)
                        {
                            AttcurRef.AlignmentPoint = btparam.AlignmentPoint;
                        }
                    }
                    if (AttcurRef.Invisible != btparam.Invisible)
                    {
                        AttcurRef.Invisible = btparam.Invisible;
                    }
                    // The KODAS attribute ignores the stored text and takes TIOrow.Kodas instead;
                    // with no TIO row it is not changed.
                    if (currentTag != "KODAS")
                    {
                        if (AttcurRef.TextString != btparam.TextString)
                        {
                            AttcurRef.TextString = btparam.TextString;
                        }
                    }
                    else
                    {
                        //kodo nerasim nuo bloko atributo, o imsim is Kodu saraso
                        if (TIOrow != null && AttcurRef.TextString != TIOrow.Kodas)
                        {
                            AttcurRef.TextString = TIOrow.Kodas;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Same as the other overload except that attribute visibility is copied from the
        /// parameters only when changeAttribVisibility is true.
        /// </summary>
        public static void SetByParameters(this BlockReference BlockRef, Transaction acTrans, BlockRefParameters BlockRefParam, bool changeAttribVisibility, SkaiTopasDataSet.TIO_Row TIOrow = null)
        {
            BlockRef.UpgradeOpen();
            if (BlockRef.IsDynamicBlock)
            {
                DynamicBlockReferencePropertyCollection dynProp = BlockRef.DynamicBlockReferencePropertyCollection;
                if (BlockRefParam.IsDynamicBlock)
                {
                    foreach (DynamicBlockReferenceProperty prop in dynProp)
                    {
                        foreach (DynamicBlockReferenceProperty prop2 in BlockRefParam.BlockRefDynPropColl)
                        {
                            if (prop.PropertyName != "Origin")
                            {
                                if (prop.PropertyName == prop2.PropertyName)
                                {
                                    prop.Value = prop2.Value;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (BlockRefParam.AttribRefParams.ContainsKey("ATSKAITA") || BlockRefParam.AttribRefParams.ContainsKey("Atskaita"))
                    {
                        Point3d aPos;
                        if (BlockRefParam.AttribRefParams.ContainsKey("ATSKAITA"))
                        {
                            aPos = BlockRefParam.AttribRefParams["ATSKAITA"].Position;
                        }
                        else
                        {
                            aPos = BlockRefParam.AttribRefParams["Atskaita"].Position;
                        }
                        Point3d bPos = BlockRef.Position;
                        foreach (DynamicBlockReferenceProperty prop in dynProp)
                        {
                            if (prop.PropertyName == "Position1 X")
                            {
                                prop.Value = aPos.X - bPos.X;
                            }
                            if (prop.PropertyName == "Position1 Y")
                            {
                                prop.Value = aPos.Y - bPos.Y;
                            }
                        }
                    }

                }
            }

            foreach (ObjectId AttId in BlockRef.AttributeCollection)
            {
                var AttcurRef = (AttributeReference)acTrans.GetObject(AttId, OpenMode.ForRead);
                string currentTag = AttcurRef.Tag;
                if (!BlockRefParam.AttribRefParams.ContainsKey(currentTag) && TIOrow != null)
                {
                    if (TIOrow.Savybes2020_2014.Keys.Contains(currentTag))
                    {
                        if (TIOrow.IsKortele && currentTag == "Kort_nr")
                        {
                            currentTag = "NUMERIS";
                        }
                        else
                        {
                            currentTag = TIOrow.Savybes2020_2014[currentTag];
                        }
                    }
                }
                if (BlockRefParam.AttribRefParams.ContainsKey(currentTag))
                {
                    var btparam = BlockRefParam.AttribRefParams[currentTag];
                    AttcurRef.UpgradeOpen();
                    if (!AttcurRef.LockPositionInBlock)
                    {
                        AttcurRef.Rotation = btparam.Rotation;
                        AttcurRef.Height = btparam.Height;
                        AttcurRef.Position = btparam.Position;
                        AttcurRef.Justify = btparam.Justify;
                        if (AttcurRef.Justify != AttachmentPoint.BaseLeft)
                        {
                            AttcurRef.AlignmentPoint = btparam.AlignmentPoint;
                        }
                    }
                    // With the flag false, each attribute keeps its current Invisible state while
                    // placement and text are still applied.
                    if (changeAttribVisibility)
                    {
                        if (AttcurRef.Invisible != btparam.Invisible)
                        {
                            AttcurRef.Invisible = btparam.Invisible;
                        }
                    }
                    if (currentTag != "KODAS")
                    {
                        if (AttcurRef.TextString != btparam.TextString)
                        {
                            AttcurRef.TextString = btparam.TextString;
                        }
                    }
                    else
                    {
                        //kodo nerasim nuo bloko atributo, o imsim is Kodu saraso
                        if (TIOrow != null && AttcurRef.TextString != TIOrow.Kodas)
                        {
                            AttcurRef.TextString = TIOrow.Kodas;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Creates one attribute reference for each attribute definition in BlockDef and attaches
        /// it to the block reference. NewBlockRef must already be in the database and open for
        /// write, because AppendAttribute and AddNewlyCreatedDBObject both attach the new attribute
        /// to it.
        /// </summary>
        public static void NewBlockRefAppendAttribFromBlockDef(this BlockReference NewBlockRef, Transaction acTrans, BlockTableRecord BlockDef)
        {
            foreach (ObjectId AttDefId in BlockDef)
            {
                if (AttDefId.ObjectClass.DxfName == "ATTDEF")
                {
                    var ATTDEF = (AttributeDefinition)acTrans.GetObject(AttDefId, OpenMode.ForRead);
                    //bloko atributas
                    var AttRef = new AttributeReference();
                    // BlockTransform moves each definition from block space into the reference's
                    // position, scale and rotation.
                    AttRef.SetAttributeFromBlock(ATTDEF, NewBlockRef.BlockTransform);
                    NewBlockRef.AttributeCollection.AppendAttribute(AttRef);
                    acTrans.AddNewlyCreatedDBObject(AttRef, true);
                }
            }
        }
        /// <summary>
        /// Checks whether the block definition's attribute tags match TIOrow.SavybiuSarasas and, if
        /// not, replaces the block from the template database. It then returns the record named
        /// TIOrow.Kodas from BT, opened for read.
        /// </summary>
        public static BlockTableRecord RenewByTemplate(this BlockTableRecord BlockDef, SkaiTopasDataSet.TIO_Row TIOrow, Transaction acTrans, BlockTable BT)
        {
            bool needToRenew = false;
            var currAtts = new List<string>();
            currAtts.AddRange(TIOrow.SavybiuSarasas);
            foreach (ObjectId AttDefId in BlockDef)
            {
                if (AttDefId.ObjectClass.DxfName == "ATTDEF")
                {
                    var ATTDEF = (AttributeDefinition)acTrans.GetObject(AttDefId, OpenMode.ForRead);
                    string tag = ATTDEF.Tag;
                    // currAtts starts as the full property list and loses each tag found, so what
                    // remains are properties the definition lacks, e.g. list {A,B} with
                    // definitions {A} leaves {B}.
                    if (currAtts.Contains(tag)) currAtts.Remove(tag);
                    if (!TIOrow.SavybiuSarasas.Contains(tag))
                    {
                        needToRenew = true;
                        break;
                    }
                }
            }
            // Renewal happens on either mismatch: an extra tag such as C with list {A,B}, or a
            // missing one such as B with definitions {A}.
            if (needToRenew || currAtts.Count > 0)
            {
                CopyReplaceBlockFromTemplateDatabase(BlockDef.Database, acTrans, TIOrow.Kodas);
            }
            // The record is looked up again by name so the caller gets whatever record holds
            // TIOrow.Kodas after any replacement, not the one passed in.
            BlockDef = (BlockTableRecord)acTrans.GetObject(BT[TIOrow.Kodas], OpenMode.ForRead);
            return BlockDef;
        }
        /// <summary>
        /// Collects the tags of all attribute definitions; duplicate tags appear once.
        /// </summary>
        public static HashSet<string> GetAttributeTags(this BlockTableRecord BlockDef, Transaction acTrans)
        {
            HashSet<string> BlockDefAttributeTags = new HashSet<string>();
            foreach (ObjectId attId in BlockDef)
            {

                if (attId.ObjectClass.DxfName == "ATTDEF")
                {
                    var att = (AttributeDefinition)acTrans.GetObject(attId, OpenMode.ForRead);
                    BlockDefAttributeTags.Add(att.Tag);
                }
            }
            return BlockDefAttributeTags;
        }

        /// <summary>
        /// Maps each definition tag to true when the attribute is visible, i.e. not Invisible; for
        /// duplicate tags the first definition wins.
        /// </summary>
        public static Dictionary<string, bool> GetBlockAttribDefsVisibility(this BlockTableRecord BlockDef, Transaction acTrans)
        {
            var idProps = new Dictionary<string, bool>();
            foreach (ObjectId attId in BlockDef)
            {

                if (attId.ObjectClass.DxfName == "ATTDEF")
                {
                    var att = (AttributeDefinition)acTrans.GetObject(attId, OpenMode.ForRead);
                    string key = att.Tag;
                    if (!idProps.ContainsKey(key))
                    {
                        idProps.Add(att.Tag, !att.Invisible);
                    }
                }
            }
            return idProps;
        }
        /// <summary>
        /// Same visibility map as for definitions, but read from the reference's own attributes, so
        /// overrides on this instance are reflected.
        /// </summary>
        public static Dictionary<string, bool> GetBlockRefAttribRefsVisibility(this BlockReference BlockRef, Transaction acTrans)
        {
            var idProps = new Dictionary<string, bool>();
            foreach (ObjectId attId in BlockRef.AttributeCollection)
            {
                var att = (AttributeReference)acTrans.GetObject(attId, OpenMode.ForRead);
                string key = att.Tag;
                if (!idProps.ContainsKey(key))
                {
                    idProps.Add(att.Tag, !att.Invisible);
                }
            }
            return idProps;
        }
        /// <summary>
        /// Returns the block name the reference was made from: for a dynamic block that is the
        /// master definition's name instead of the anonymous name it is drawn with.
        /// </summary>
        public static string OriginName(this BlockReference BlockRef)
        {
            string originName;
            if (BlockRef.IsDynamicBlock)
            {
                // ObjectId.GetObject is used without the transaction argument, so it relies on a
                // top transaction being active.
                originName = ((BlockTableRecord)BlockRef.DynamicBlockTableRecord.GetObject(OpenMode.ForRead)).Name;
            }
            else
            {
                originName = BlockRef.Name;
            }
            return originName;
        }
        /// <summary>
        /// Returns the elevation of a block: the number in its "Altitude" attribute when that
        /// attribute exists and parses, otherwise the insertion point's Z.
        /// </summary>
        public static double GetZ(this BlockReference BlockRef, Transaction acTrans)
        {
            double bZ = BlockRef.Position.Z;
            //patikrinam ar blokas turi altitude
            var att2 = BlockRef.GetAttributeReference(acTrans, "Altitude", OpenMode.ForRead);
            // A missing attribute or unparsable text keeps Position.Z, e.g. Z = 0 with Altitude
            // "12.5" gives 12.5 when ToMyDouble parses it, and 0 when it does not.
            if (att2 != null)
            {
                bool parsed;
                double val = att2.TextString.ToMyDouble(out parsed);
                if (parsed)
                {
                    bZ = val;
                }
            }
            return bZ;
        }
    }
}
