/*
 * Extension methods for a Teigha drawing database that group closed polylines into outer and inner
 * polygons, copy polylines and multilines into new polylines, read and write block attribute
 * references, and keep block definitions and references in step with a template row (TIO_Row).
 * Every method works through the caller's Transaction, and methods that change objects call
 * UpgradeOpen first. The main path is RenewByTemplate on a reference. It calls RenewByTemplate on
 * the definition, builds a replacement reference, fills its attributes with
 * NewBlockRefAppendAttribFromBlockDef and then SetByParameters, copies xdata and the link Guid,
 * and erases the old reference. MoveIdPoint2020OnEntity snaps an ID point block onto a polyline,
 * multiline or hatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace SkaiTopas
{
    public static partial class MyExtensions
    {
        /// <summary>
        ///  Susodina polilinijas kolekcijoje pagal uždarų polilinijų topologiją
        /// </summary>
        /// <param name="ClosedPolylines">Tik uždarų polilinijų objektų identifikatorių kolekcija</param>
        /// <param name="acTrans"></param>
        /// <returns></returns>
        public static List<PolylinesPolygon> GetPolylinesPolygon(this ObjectIdCollection ClosedPolylines, Transaction acTrans)
        {
            //
            // Sustato poligonus pagal polilinijų topoligiją
            //
            List<PolylinesPolygon> polylinesPolygons = new List<PolylinesPolygon>();
            // An empty collection skips all work, and the method returns an empty list.
            if (ClosedPolylines.Count > 0)
            {
                // patikriname kurios vidinės uždaros 
                bool[] inclosed = new bool[ClosedPolylines.Count];
                // For each index, this holds the first polyline found to contain it. It stays a
                // default ObjectId when no other polyline contains it.
                ObjectId[] outerPolylineIds = new ObjectId[ClosedPolylines.Count];
                // Each polyline is tested against every other one, so the cost grows with the
                // square of the count.
                for (int i = 0; i <= ClosedPolylines.Count - 1; i++)
                {
                    Polyline Pline = (Polyline)acTrans.GetObject(ClosedPolylines[i], OpenMode.ForRead);
                    bool inclosedPl = false;
                    for (int j = 0; j <= ClosedPolylines.Count - 1; j++)
                    {
                        if (i != j)
                        {
                            Polyline outerPolyline = (Polyline)acTrans.GetObject(ClosedPolylines[j], OpenMode.ForRead);
                            // Both arrays are overwritten for each j until a container is found.
                            // After the loop they reflect either the first container in index
                            // order or "not contained". For example, with A (index 0) around B
                            // (index 1) around C (index 2), C is tested against A first and is
                            // recorded under A.
                            inclosedPl = IsInClosedPolyline(Pline, outerPolyline);
                            inclosed[i] = inclosedPl;
                            // This resets the container on each pass, so a stale id from an
                            // earlier j never survives a later non-containing test.
                            outerPolylineIds[i] = new ObjectId();
                            if (inclosedPl)
                            {
                                outerPolylineIds[i] = ClosedPolylines[j];
                                break;
                            }
                        }
                    }
                }
                // sudedame į poligonus ir polilines turinčias iš vidaus
                for (int i = 0; i <= ClosedPolylines.Count - 1; i++)
                {
                    Polyline Pl = (Polyline)acTrans.GetObject(ClosedPolylines[i], OpenMode.ForRead);
                    // Only polylines inside no other polyline start a polygon. A polyline nested
                    // two levels deep is never the outer polyline of a polygon.
                    if (inclosed[i] == false)
                    {
                        PolylinesPolygon polylinesPolygon = new PolylinesPolygon();
                        polylinesPolygon.OuterPolyline = ClosedPolylines[i];
                        polylinesPolygon.InnerPolylines = new ObjectIdCollection();
                        for (int j = 0; j <= ClosedPolylines.Count - 1; j++)
                        {
                            if (i != j)
                            {
                                if (inclosed[j])
                                {
                                    // This collects the polylines whose recorded first container
                                    // is this outer polyline. Those become its holes.
                                    if (outerPolylineIds[j] == ClosedPolylines[i])
                                    {
                                        polylinesPolygon.InnerPolylines.Add(ClosedPolylines[j]);
                                    }
                                }
                            }
                        }
                        // Polygons are added in the order of their outer polylines in the input
                        // collection.
                        polylinesPolygons.Add(polylinesPolygon);
                    }
                }
            }
            return polylinesPolygons;
        }
        /// <summary>
        /// Returns a polyline that is not in the database, so the caller must append or dispose it.
        /// Object classes other than LWPOLYLINE and MLINE yield an empty polyline.
        /// </summary>
        public static Polyline GetAsNewPolyline(this ObjectId PlineOrMlineId, Transaction acTrans)
        {
            //
            // Sukuria naują pjliniją arba mlinijos nukopiją
            //
            Polyline newPolyline = new Polyline();

            // The DXF class name picks the branch, so no object is opened just to test its type.
            string objClass = PlineOrMlineId.ObjectClass.DxfName;
            switch (objClass)
            {
                case "LWPOLYLINE":
                    Polyline ObjectPolyline = (Polyline)acTrans.GetObject(PlineOrMlineId, OpenMode.ForRead);
                    // Polylinijos kopija
                    for (int i = 0; i < ObjectPolyline.NumberOfVertices; i++)
                    {
                        // Copying vertex by vertex keeps each bulge and width, so arc segments and
                        // tapered widths survive in the copy.
                        newPolyline.AddVertexAt(i, ObjectPolyline.GetPoint2dAt(i), ObjectPolyline.GetBulgeAt(i), ObjectPolyline.GetStartWidthAt(i), ObjectPolyline.GetEndWidthAt(i));
                    }
                    // Closed and the display properties are copied only in the LWPOLYLINE branch.
                    // Linetype and color other than ColorIndex are not carried over.
                    newPolyline.Closed = ObjectPolyline.Closed;
                    newPolyline.ColorIndex = ObjectPolyline.ColorIndex;
                    newPolyline.LineWeight = ObjectPolyline.LineWeight;
                    newPolyline.LinetypeScale = ObjectPolyline.LinetypeScale;
                    newPolyline.Layer = ObjectPolyline.Layer;
                    break;
                case "MLINE":
                    Mline ObjectMline = (Mline)acTrans.GetObject(PlineOrMlineId, OpenMode.ForRead);
                    // This replaces the empty polyline with the one returned by ToPolyline. No
                    // layer or display properties are copied in this branch.
                    newPolyline = ObjectMline.ToPolyline();
                    break;
                default:
                    break;
            }
            return newPolyline;
        }
        /// <summary>
        /// Adds ids that are not already present, keeping the order of ObjIdCollToAdd. Duplicates
        /// inside ObjIdCollToAdd are added once, because each Contains check sees earlier
        /// additions. Each Contains scans the whole collection.
        /// </summary>
        public static void AddObjectIdCollection(this ObjectIdCollection ObjIdColl, ObjectIdCollection ObjIdCollToAdd)
        {
            foreach (ObjectId id in ObjIdCollToAdd)
            {
                if (ObjIdColl.Contains(id) == false)
                {
                    ObjIdColl.Add(id);
                }
            }
        }
        /// <summary>
        /// Returns the first attribute whose Tag equals Tag by ordinal, case-sensitive string
        /// comparison, or null when none matches. Each attribute scanned before the match is also
        /// opened in the given mode.
        /// </summary>
        public static AttributeReference GetAttributeReference(this BlockReference BlockRef, Transaction acTrans, string Tag, OpenMode mode)
        {
            //
            // grąžina atributą pagal Tag
            //
            AttributeReference ret = null;
            foreach(ObjectId id in BlockRef.AttributeCollection)
            {
                AttributeReference attrRef = (AttributeReference)acTrans.GetObject(id, mode);
                if (attrRef.Tag == Tag)
                {
                    return attrRef;
                }
            }
            return ret;
        }
        /// <summary>
        /// Maps each attribute tag to its text. Dictionary.Add throws ArgumentException when two
        /// attributes share a tag; GetAllAttribRefs is the form that tolerates repeated tags.
        /// </summary>
        public static Dictionary<string, string> GetAllAttribRefValues(this BlockReference BlockRef, Transaction acTrans)
        {
            Dictionary<string, string> attrValues = new Dictionary<string, string>();
            foreach (ObjectId id in BlockRef.AttributeCollection)
            {
                AttributeReference attrRef = (AttributeReference)acTrans.GetObject(id, OpenMode.ForRead);
                attrValues.Add(attrRef.Tag, attrRef.TextString);
            }
            return attrValues;
        }
        /// <summary>
        /// Sąrašas atributų su vienodu tag Kortele1, Kortele2, ir t.t.
        /// </summary>
        /// <param name="BlockRef"></param>
        /// <param name="acTrans"></param>
        /// <returns></returns>
        public static Dictionary<string, ObjectIdCollection> GetAllAttribRefs(this BlockReference BlockRef, Transaction acTrans)
        {
            //
            // Gauna kolekciją atributų ir jų numerius su tag - Kortele1, Kortele2, ...
            //
            Dictionary<string, ObjectIdCollection> ret = new Dictionary<string, ObjectIdCollection>();
            foreach (ObjectId id in BlockRef.AttributeCollection)
            {
                AttributeReference AttrRef = (AttributeReference)acTrans.GetObject(id, OpenMode.ForRead);
                string tag = AttrRef.Tag;
                if (!ret.ContainsKey(tag))
                {
                    ret.Add(AttrRef.Tag, new ObjectIdCollection());
                }
                // The key exists at this point, either from an earlier attribute or from the line
                // just above.
                ret[tag].Add(id);
            }
            return ret;
        }
        /// <summary>
        /// Nustato objekto ir jo avribruto parametrus pagal nurodytus BlockRefParam atributus.
        /// </summary>
        /// <param name="BlockRef"></param>
        /// <param name="acTrans"></param>
        /// <param name="BlockRefParam">Bloko atributų parametrai</param>
        /// <param name="TIOrow">Turi būti tik su SAVYBES2020</param>
        public static void SetByParameters(this BlockReference BlockRef, Transaction acTrans, BlockRefParameters BlockRefParam, SkaiTopasDataSet.TIO_Row TIOrow = null)
        {
            // Dynamic property values and attribute edits below require write access on the
            // reference.
            BlockRef.UpgradeOpen();
            if (BlockRef.IsDynamicBlock) //dinaminis blokas
            {
                DynamicBlockReferencePropertyCollection dynPropColl = BlockRef.DynamicBlockReferencePropertyCollection;
                // When both sides are dynamic, each target property takes the value of the source
                // property with the same name. "Origin" is skipped, and properties with no source
                // match keep their values.
                if (BlockRefParam.IsDynamicBlock)
                {
                    foreach (DynamicBlockReferenceProperty dynProp in dynPropColl)
                    {
                        if(dynProp.PropertyName != "Origin")
                        foreach (DynamicBlockReferenceProperty paramDynProp in BlockRefParam.BlockRefDynPropColl)
                        {
                            //Atribuojame bloko savybę
                            if (dynProp.PropertyName == paramDynProp.PropertyName)
                            {
                                // The break stops at the first source property with a matching
                                // name.
                                dynProp.Value = paramDynProp.Value;
                                break;
                            }
                        }
                    }
                }
                else //Trinamė atskaitos tasko poslinkis
                {
                    // When the source is not dynamic, the ATSKAITA attribute position (the
                    // uppercase key wins) becomes the Position1 offset from the insertion point.
                    // For example, attribute (105,210) and insertion (100,200) give X = 5 and Y =
                    // 10, measured in world axes.
                    if (BlockRefParam.AttribRefParams.ContainsKey("ATSKAITA") || BlockRefParam.AttribRefParams.ContainsKey("Atskaita")) 
                    {
                        Point3d atskPos;
                        if (BlockRefParam.AttribRefParams.ContainsKey("ATSKAITA"))
                            atskPos = BlockRefParam.AttribRefParams["ATSKAITA"].Position;
                        else
                            atskPos = BlockRefParam.AttribRefParams["Atskaita"].Position;
                        Point3d blkRefPos = BlockRef.Position;
                        foreach (DynamicBlockReferenceProperty dynProp in dynPropColl)
                        {
                            if (dynProp.PropertyName == "Position1 X")
                            {
                                dynProp.Value = atskPos.X - blkRefPos.X;
                            }
                            if (dynProp.PropertyName == "Position1 Y")
                            {
                                dynProp.Value = atskPos.Y - blkRefPos.Y;
                            }
                        }
                    }
                }
            }
            // Each attribute is opened for read and is upgraded only when a parameter exists for
            // its tag.
            foreach (ObjectId id in BlockRef.AttributeCollection)
            {
                AttributeReference attrRef = (AttributeReference)acTrans.GetObject(id, OpenMode.ForRead);
                string tag = attrRef.Tag;
                //tik 2020
                if (!BlockRefParam.AttribRefParams.ContainsKey(tag) && TIOrow != null && TIOrow.Savybes2020_2014.Keys.Contains(tag))
                {
                    if (TIOrow.IsKortele && tag == "Kort_nr")
                    {
                        tag = "NUMERIS";
                    }
                    else
                    {
                        tag = TIOrow.Savybes2020_2014[tag];
                    }
                }
                //end
                if (BlockRefParam.AttribRefParams.ContainsKey(tag))
                {
                    AttribRefParameters paramAttrRef = BlockRefParam.AttribRefParams[tag];
                    attrRef.UpgradeOpen();
                    //Nekeičiame tekstinės poziciją jei atribitų parametrų blokas nusakytas kaip nepriklausomas
                    if (!attrRef.LockPositionInBlock)
                    {
                        attrRef.Rotation = paramAttrRef.Rotation;
                        attrRef.Height = paramAttrRef.Height;
                        attrRef.Position = paramAttrRef.Position;
                        attrRef.Justify = paramAttrRef.Justify;
                        // AlignmentPoint is set only for non-BaseLeft justification, because
                        // base-left text is placed by Position alone.
                        if (attrRef.Justify != AttachmentPoint.BaseLeft)
                        {
                            attrRef.AlignmentPoint = paramAttrRef.AlignmentPoint;
                        }
                    }
                    // In this overload, visibility is always copied from the parameters.
                    if (attrRef.Invisible != paramAttrRef.Invisible)    //Atributo matomumas nustatomas pagal bloko atributo matomumą
                    {
                        attrRef.Invisible = paramAttrRef.Invisible;
                    }

                    // KODAS takes its text from the row's Kodas rather than the parameters.
                    // Without a row, KODAS is left unchanged.
                    if (tag != "KODAS")
                    {
                        if (attrRef.TextString != paramAttrRef.TextString)
                        {
                            attrRef.TextString = paramAttrRef.TextString;
                        }
                    }
                    else if (TIOrow != null && attrRef.TextString != TIOrow.Kodas)
                        attrRef.TextString = TIOrow.Kodas;
                }
            }
        }
        /// <summary>
        /// Nustato objekto ir jo avribruto parametrus pagal nurodytus BlockRefParam atributus.
        /// </summary>
        /// <param name="BlockRef"></param>
        /// <param name="acTrans"></param>
        /// <param name="BlockRefParam">Bloko atributų parametrai</param>
        /// <param name="changeAttribVisibility">Keičiamas atributo matomumas</param>
        /// <param name="TIOrow">Turi būti tik su SAVYBES2020</param>
        public static void SetByParameters(this BlockReference BlockRef, Transaction acTrans, BlockRefParameters BlockRefParam, bool changeAttribVisibility,SkaiTopasDataSet.TIO_Row TIOrow = null)
        {
            // This overload matches the one above, except that attribute visibility changes only
            // when changeAttribVisibility is true.
            BlockRef.UpgradeOpen();
            if (BlockRef.IsDynamicBlock) //dinaminis blokas
            {
                DynamicBlockReferencePropertyCollection dynPropColl = BlockRef.DynamicBlockReferencePropertyCollection;
                // This is the same dynamic-property copy as the first overload, skipping "Origin"
                // and taking the first name match.
                if (BlockRefParam.IsDynamicBlock)
                {
                    foreach (DynamicBlockReferenceProperty dynProp in dynPropColl)
                    {
                        if (dynProp.PropertyName != "Origin")
                            foreach (DynamicBlockReferenceProperty paramDynProp in BlockRefParam.BlockRefDynPropColl)
                            {
                                //Atribuojame bloko savybę
                                if (dynProp.PropertyName == paramDynProp.PropertyName)
                                {
                                    dynProp.Value = paramDynProp.Value;
                                    break;
                                }
                            }
                    }
                }
                else //Trinamė atskaitos tasko poslinkis
                {
                    //jei yra blokas tipo atskaitos tašką bloke
                    if (BlockRefParam.AttribRefParams.ContainsKey("ATSKAITA") || BlockRefParam.AttribRefParams.ContainsKey("Atskaita"))
                    {
                        // ATSKAITA is preferred over Atskaita when both keys exist. The offset is
                        // atskPos minus the insertion point per axis.
                        Point3d atskPos;
                        if (BlockRefParam.AttribRefParams.ContainsKey("ATSKAITA"))
                            atskPos = BlockRefParam.AttribRefParams["ATSKAITA"].Position;
                        else
                            atskPos = BlockRefParam.AttribRefParams["Atskaita"].Position;
                        Point3d blkRefPos = BlockRef.Position;
                        foreach (DynamicBlockReferenceProperty dynProp in dynPropColl)
                        {
                            if (dynProp.PropertyName == "Position1 X")
                            {
                                dynProp.Value = atskPos.X - blkRefPos.X;
                            }
                            if (dynProp.PropertyName == "Position1 Y")
                            {
                                dynProp.Value = atskPos.Y - blkRefPos.Y;
                            }
                        }
                    }
                }
            }
            foreach (ObjectId id in BlockRef.AttributeCollection)
            {
                AttributeReference attrRef = (AttributeReference)acTrans.GetObject(id, OpenMode.ForRead);
                string tag = attrRef.Tag;
                //tik 2020
                if (!BlockRefParam.AttribRefParams.ContainsKey(tag) && TIOrow != null && TIOrow.Savybes2020_2014.Keys.Contains(tag))
                {
                    if(TIOrow.IsKortele && tag== "Kort_nr")
                    {
                        tag = "NUMERIS";
                    }
                    else
                    {
                        tag = TIOrow.Savybes2020_2014[tag];
                    }
                }
                //end

                if (BlockRefParam.AttribRefParams.ContainsKey(tag))
                {
                    AttribRefParameters paramAttrRef = BlockRefParam.AttribRefParams[tag];
                    attrRef.UpgradeOpen();
                    //Nekeičiame tekstinės poziciją jei atribitų parametrų blokas nusakytas kaip nepriklausomas
                    if (!attrRef.LockPositionInBlock)
                    {
                        attrRef.Rotation = paramAttrRef.Rotation;
                        attrRef.Height = paramAttrRef.Height;
                        attrRef.Position = paramAttrRef.Position;
                        attrRef.Justify = paramAttrRef.Justify;
                        if (attrRef.Justify != AttachmentPoint.BaseLeft)
                        {
                            attrRef.AlignmentPoint = paramAttrRef.AlignmentPoint;
                        }
                    }
                    // With changeAttribVisibility false, an attribute keeps its current visibility
                    // even when the parameters differ.
                    if (changeAttribVisibility && attrRef.Invisible != paramAttrRef.Invisible)    //Atributo matomumas nustatomas pagal bloko atributo matomumą
                    {
                        attrRef.Invisible = paramAttrRef.Invisible;
                    }

                    // KODAS again follows the row's Kodas. Other tags take the parameter text only
                    // when it differs.
                    if (tag != "KODAS")
                    {
                        if (attrRef.TextString != paramAttrRef.TextString)
                        {
                            attrRef.TextString = paramAttrRef.TextString;
                        }
                    }
                    else if(TIOrow != null && attrRef.TextString != TIOrow.Kodas)
                        attrRef.TextString = TIOrow.Kodas;
                }
            }
        }
        /// <summary>
        /// Prideda atributą į naują bloko atvaizdą panaudojant bloko aprašo atrtibutą.
        /// </summary>
        /// <param name="NewBlockRef"></param>
        /// <param name="acTrans"></param>
        /// <param name="BlockDef"></param>
        public static void NewBlockRefAppendAttribFromBlockDef(this BlockReference NewBlockRef, Transaction acTrans, BlockTableRecord BlockDef)
        {
            //
            // pridedamas atributas į sukurtą naują bloką panaudojant bloko aprašo atributų šabloną
            //
            foreach (ObjectId id in BlockDef)
            {
                // Only attribute definitions produce attribute references. Other entities in the
                // definition are skipped.
                if (id.ObjectClass.DxfName == "ATTDEF")
                {
                    AttributeDefinition attrDef = (AttributeDefinition)acTrans.GetObject(id, OpenMode.ForRead);
                    AttributeReference attrRef = new AttributeReference();
                    // SetAttributeFromBlock with BlockTransform places the attribute using the
                    // reference's position, rotation and scale. RenewByTemplate calls this after
                    // the reference is appended to a space and registered with the transaction.
                    attrRef.SetAttributeFromBlock(attrDef, NewBlockRef.BlockTransform);
                    NewBlockRef.AttributeCollection.AppendAttribute(attrRef);
                    // Each new attribute is registered with the transaction, so it commits or
                    // rolls back together with the reference.
                    acTrans.AddNewlyCreatedDBObject(attrRef, true);
                }
            }
        }
        /// <summary>
        /// Padaro bloką iš naujo pagal šabloną 
        /// </summary>
        /// <param name="BlockDef">apibrėžimas, kuris bus atnaujintas pagal šabloną</param>
        /// <param name="TIOrow"></param>
        /// <param name="acTrans"></param>
        /// <param name="BT"></param>
        /// <returns></returns>
        public static BlockTableRecord RenewByTemplate(this BlockTableRecord BlockDef, SkaiTopasDataSet.TIO_Row TIOrow, Transaction acTrans, BlockTable BT)
        {
            // This is set when the definition holds a tag that the template does not list.
            bool mustchanged = false;

            // This is a working copy of the template tags. Tags found in the definition are
            // removed, so what remains is the template tags missing from the definition.
            List<string> TIOrowAtts = new List<string>();
            TIOrowAtts.AddRange(TIOrow.SavybiuSarasas);

            foreach (ObjectId id in BlockDef)
            {
                if (id.ObjectClass.DxfName == "ATTDEF")
                {
                    AttributeDefinition attrDef = (AttributeDefinition)acTrans.GetObject(id, OpenMode.ForRead);
                    string tag = attrDef.Tag;
                    if (TIOrowAtts.Contains(tag))
                    {
                        TIOrowAtts.Remove(tag);
                    }
                    // The loop stops at the first tag missing from the template, because that
                    // alone forces a replacement. The working copy is then left unfinished, which
                    // no longer matters.
                    if (!TIOrow.SavybiuSarasas.Contains(tag)) //Caution nėra tokio atributo šablone
                    {
                        mustchanged = true;
                        break;
                    }
                }
            }
            // The definition is replaced when it has an extra tag or lacks one. Template {A,B,C}
            // against definition {A,B} leaves {C} and replaces. Against {A,B,C}, nothing is
            // replaced.
            if (mustchanged || TIOrowAtts.Count > 0)
            {
                CopyReplaceBlockFromTemplateDatabase(BlockDef.Database, acTrans, TIOrow.Kodas);
            }
            // Returns the block named by Kodas from BT, looked up again after any replacement. The
            // result is not necessarily BlockDef.
            return (BlockTableRecord)acTrans.GetObject(BT[TIOrow.Kodas], OpenMode.ForRead);
        }
        public static HashSet<string> GetAttributeTags(this BlockTableRecord BlockDef, Transaction acTrans)
        {
            // A HashSet keeps each tag once even if several definitions share it.
            HashSet<string> attribTags = new HashSet<string>();
            foreach (ObjectId id in BlockDef)
            {
                if (id.ObjectClass.DxfName == "ATTDEF")
                {
                    AttributeDefinition attrDef = (AttributeDefinition)acTrans.GetObject(id, OpenMode.ForRead);
                    attribTags.Add(attrDef.Tag);
                }
            }
            return attribTags;
        }
        /// <summary>
        /// Maps each tag to true when visible, which is the inverse of Invisible. For repeated
        /// tags, the first definition wins.
        /// </summary>
        public static Dictionary<string, bool> GetBlockAttribDefsVisibility(this BlockTableRecord BlockDef, Transaction acTrans)
        {
            Dictionary<string, bool> ret = new Dictionary<string, bool>();
            foreach (ObjectId id in BlockDef)
            {
                if (id.ObjectClass.DxfName == "ATTDEF")
                {
                    AttributeDefinition attrDef = (AttributeDefinition)acTrans.GetObject(id, OpenMode.ForRead);
                    string tag = attrDef.Tag;
                    if (!ret.ContainsKey(tag))
                    {
                        ret.Add(attrDef.Tag, !attrDef.Invisible);
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Uses the same visible-is-true convention for a reference's attributes. The first
        /// attribute per tag wins.
        /// </summary>
        public static Dictionary<string, bool> GetBlockRefAttribRefsVisibility(this BlockReference BlockRef, Transaction acTrans)
        {
            Dictionary<string, bool> ret = new Dictionary<string, bool>();
            foreach (ObjectId id in BlockRef.AttributeCollection)
            {
                AttributeReference AttrRef = (AttributeReference)acTrans.GetObject(id, OpenMode.ForRead);
                string tag = AttrRef.Tag;
                if (!ret.ContainsKey(tag))
                {
                    ret.Add(AttrRef.Tag, !AttrRef.Invisible);
                }
            }
            return ret;
        }
        /// <summary>
        /// Grąžina origin bloko pavadinimą net jei objektas dinaminis blokas
        /// </summary>
        /// <param name="BlockRef"></param>
        /// <returns></returns>
        public static string OriginName(this BlockReference BlockRef)
        {
            string ret;
            if (!BlockRef.IsDynamicBlock)
            {
                ret = BlockRef.Name;
            }
            else
            {
                // This opens through the ObjectId rather than a passed transaction, so a
                // transaction must already be active.
                BlockTableRecord blk = (BlockTableRecord)BlockRef.DynamicBlockTableRecord.GetObject(OpenMode.ForRead);
                ret = blk.Name;
            }
            return ret;
        }
        /// <summary>
        /// The height comes from the "Altitude" attribute when ToMyDouble reports success, and
        /// otherwise from Position.Z. For example, Z = 0 with Altitude "12.5" gives 12.5 when the
        /// text converts.
        /// </summary>
        public static double GetZ(this BlockReference BlockRef, Transaction acTrans)
        {
            double ret = BlockRef.Position.Z;
            AttributeReference attrRef = GetAttributeReference(BlockRef, acTrans, "Altitude", OpenMode.ForRead);
            if (attrRef != null)
            {
                double alt = ToMyDouble(attrRef.TextString, out bool IsConv);
                if (IsConv)
                {
                    ret = alt;
                }
            }
            return ret;
        }
        /// <summary>
        /// Crerate new block reference by new template  and append attributes from old
        /// </summary>
        /// <param name="BlockRef"></param>
        /// <param name="TIOrow"></param>
        /// <param name="acTrans"></param>
        /// <param name="BT"></param>
        /// <param name="CurSpace"></param>
        /// <returns></returns>
        public static BlockReference RenewByTemplate(this BlockReference BlockRef, SkaiTopasDataSet.TIO_Row TIOrow, Transaction acTrans, BlockTable BT, BlockTableRecord CurSpace)
        {
            //
            // Konvertuojama į naują 2020 bloką
            //
            bool mustchanged = false;

            // Template tags found on the reference are removed from this copy, so leftovers are
            // tags the reference lacks.
            List<string> TIOrowAtts = new List<string>();
            TIOrowAtts.AddRange(TIOrow.SavybiuSarasas);

            foreach (ObjectId id in BlockRef.AttributeCollection)
            {
                AttributeReference attrRef = (AttributeReference)acTrans.GetObject(id, OpenMode.ForRead);
                string tag = attrRef.Tag;
                if (TIOrowAtts.Contains(tag))
                {
                    TIOrowAtts.Remove(tag);
                }
                // Any attribute tag that the template does not list forces a full replacement of
                // the reference.
                if (!mustchanged && !TIOrow.SavybiuSarasas.Contains(tag))
                {
                    mustchanged = true; //Jei yra atributų kurių nėra naujo bloko apsibrėžime
                }
            }
            if (mustchanged || TIOrowAtts.Count > 0)
            {
                string NewBlkName = TIOrow.Kodas;
                // The new definition is looked up by the row's Kodas name in the block table.
                ObjectId NewBlkId = BT[NewBlkName];
                BlockTableRecord NewBlockDef = (BlockTableRecord)acTrans.GetObject(NewBlkId, OpenMode.ForRead);

                // The definition is refreshed first, so its attribute definitions match the
                // template before attributes are created from it.
                NewBlockDef = NewBlockDef.RenewByTemplate(TIOrow, acTrans, BT);     //Atnaujinamas bloko naujas apibrėžimas pagal naują šabloną

                // Keitimo procedūros
                //
                BlockScaling newBlkScaling = NewBlockDef.BlockScaling;
                // With extra tags the reference is rebuilt. Otherwise the existing reference is
                // kept and only missing attributes are added.
                if (mustchanged)
                {
                    //create NewBlockRef
                    BlockReference NewBlockRef = new BlockReference(Point3d.Origin, NewBlockDef.ObjectId);
                    // The old reference's state is captured here, before anything changes, and is
                    // reused for transform and attributes.
                    BlockRefParameters blkRefParam = new BlockRefParameters(BlockRef, acTrans);
                    ObjectId newBlkRefId;
                    // A uniform-scaled definition cannot take a non-uniform transform, so the old
                    // rotation and position are used with the smaller of X and Y. For example, X =
                    // 2 and Y = 0.5 give 0.5 on every axis.
                    if ((newBlkScaling == BlockScaling.Uniform) && (!IsUniformlyScaled(blkRefParam.BlockTransform)))  //nevienodas x y mastelis
                    {
                        NewBlockRef.Rotation = BlockRef.Rotation;
                        double ScaleXY = BlockRef.ScaleFactors.X;     //paimame mažesnį mastelį
                        if (ScaleXY > BlockRef.ScaleFactors.Y)
                            ScaleXY = BlockRef.ScaleFactors.Y;
                        NewBlockRef.ScaleFactors = new Scale3d(ScaleXY);
                        NewBlockRef.Position = BlockRef.Position;
                    }
                    else
                    {
                        // Otherwise the old reference's full transform is applied to a reference
                        // built at the origin.
                        NewBlockRef.TransformBy(blkRefParam.BlockTransform);
                    }
                    // The reference must be in a space and registered with the transaction before
                    // attributes are appended to it.
                    newBlkRefId = CurSpace.AppendEntity(NewBlockRef);
                    acTrans.AddNewlyCreatedDBObject(NewBlockRef, true);

                    NewBlockRef.Layer = BlockRef.Layer;
                    NewBlockRef.Linetype = BlockRef.Linetype;
                    NewBlockRef.LineWeight = BlockRef.LineWeight;
                    NewBlockRef.Color = BlockRef.Color;
                    //atributų pridėjimas
                    NewBlockRef.NewBlockRefAppendAttribFromBlockDef(acTrans, NewBlockDef);
                    // The old attribute layout and text are copied onto the new attributes, with
                    // the 2014-to-2020 tag mapping done through TIOrow.
                    NewBlockRef.SetByParameters(acTrans, blkRefParam, TIOrow);

                    // perkopijuojame xData GKTR 2020
                    Dictionary<string, string> data2020 = BlockRef.GetXDataValuesGKTR2020(TIOrow.SavybiuSarasas);
                    NewBlockRef.AttachXDataGKTR2020(acTrans, data2020);

                    // Link Guid
                    string Guid = BlockRef.GetLinkGuidGKTR2020(acTrans);
                    // An empty Guid string means nothing is saved.
                    if (Guid.Length > 0)
                        NewBlockRef.SaveLinkGuidGKTR2020(acTrans, Guid);

                    // The old reference is erased only after everything has been copied from it.
                    BlockRef.UpgradeOpen();
                    BlockRef.Erase();
                    return NewBlockRef;
                }
                else //Nekeičiam bloko, o tik pridedame naujus atributus
                {
                    // In this branch, existing attributes are left untouched, and only tags still
                    // listed in TIOrowAtts get new attributes.
                    BlockRef.UpgradeOpen();
                    foreach (ObjectId id in NewBlockDef)
                    {
                        if (id.ObjectClass.DxfName == "ATTDEF")
                        {
                            AttributeDefinition attrDef = (AttributeDefinition)acTrans.GetObject(id, OpenMode.ForRead);
                            string tag = attrDef.Tag;
                            if (TIOrowAtts.Contains(tag))
                            {
                                AttributeReference attrRef = new AttributeReference();
                                attrRef.SetAttributeFromBlock(attrDef, BlockRef.BlockTransform);
                                BlockRef.AttributeCollection.AppendAttribute(attrRef);
                                acTrans.AddNewlyCreatedDBObject(attrRef, true);
                            }
                        }
                    }
                }
            }
            // BlockRef is returned unchanged when its tags already match, or after attributes are
            // appended.
            return BlockRef;
        }
        /// <summary>
        /// Writes text from data onto attributes with matching tags. When Visibility is given, it
        /// maps tags to visible (true) and must hold every tag of data present on the block,
        /// because the indexer throws otherwise.
        /// </summary>
        public static void FillAttribRefValues2020(this BlockReference BlockRef, Transaction acTrans, Dictionary<string, string> data, Dictionary<string, bool> Visibility = null)
        {
            foreach (ObjectId id in BlockRef.AttributeCollection)
            {
                AttributeReference attrRef = (AttributeReference)acTrans.GetObject(id, OpenMode.ForRead);
                string tag = attrRef.Tag;
                if (data.ContainsKey(tag))
                {
                    //tikslinam pozymius
                    bool dataModified = attrRef.TextString != data[tag];
                    // A mismatch shows up as Invisible equal to the wanted visibility. For
                    // example, wanted visible (true) while Invisible is true means a change is
                    // needed.
                    bool visibModified = Visibility != null && attrRef.Invisible == Visibility[tag];
                    if (dataModified || visibModified)
                    {
                        // Upgrading only on an actual change avoids opening unchanged attributes
                        // for write.
                        attrRef.UpgradeOpen();
                        if (dataModified)
                        {
                            attrRef.TextString = data[tag];
                        }

                        if (visibModified)
                        {
                            attrRef.Invisible = ! Visibility[tag];
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the values stored in the "1_STK_kortele1" Xrecord of the extension dictionary.
        /// It returns null when the dictionary or the entry is absent or the entry id is null.
        /// </summary>
        public static List<string> ReadKortele2014(this BlockReference BlockRef, Transaction acTrans)
        {
            //
            // Gauname kortelės 2014 duomenis iš BlockRef
            // Jei nėra kortelės tipo arba konvertuota tik iš xrecordo reikšmių
            //
            List<string> kortRow = null;
            if (!BlockRef.ExtensionDictionary.IsNull)
            {
                DBDictionary dict = (DBDictionary)acTrans.GetObject(BlockRef.ExtensionDictionary, OpenMode.ForRead);
                if (dict.Contains("1_STK_kortele1"))
                {
                    ObjectId xRecId = dict.GetAt("1_STK_kortele1");
                    if (!xRecId.IsNull)
                    {
                        Xrecord xRecord = (Xrecord)acTrans.GetObject(xRecId, OpenMode.ForRead);
                        kortRow = ReadXrecordDataValues(xRecord);
                    }
                }
            }
            return kortRow;
        }
        /// <summary>
        /// Returns the integer in the "Imones_nr" attribute. It returns 0 when the attribute is
        /// absent or ToMyInteger fails, which callers cannot tell apart from a stored 0.
        /// </summary>
        public static int GetDirPointNumber(this BlockReference BlockRef, Transaction acTrans)
        {
            AttributeReference attrRef = GetAttributeReference(BlockRef, acTrans, "Imones_nr", OpenMode.ForRead);
            if (attrRef != null)
            {
                string numberString = attrRef.TextString;
                int number = ToMyInteger(numberString, out bool isConverted);
                if (isConverted)
                {
                    return number;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Moves the ID point block onto ent when it lies off it by more than the tolerance. The
        /// whole reference is displaced, so its attributes move with it. Entity types other than
        /// LWPOLYLINE, MLINE and HATCH leave the block where it is.
        /// </summary>
        public static void MoveIdPoint2020OnEntity(this BlockReference IdPoint2020, Entity ent)
        {
            
            //0. Gauti idpoint padėtį
            Point3d idPt = IdPoint2020.Position;
            // 1. patikrinti ar poz. ant objekto
            ObjectId entId = ent.ObjectId;
            switch (entId.ObjectClass.DxfName)
            {
                case "LWPOLYLINE":
                    {
                        Polyline ent1 = (Polyline)ent;
                        // Points already within TopologyTolerance of the polyline are left where
                        // they are.
                        if (!IsOnPolyline(idPt, ent1, MyConstants.TopologyTolerance))
                        {
                            //2. priklausomai nuo objekto suskaičiuojama atstumų
                            Point3d pnt = ent1.GetClosestPointTo(idPt, true);
                            // 3. perkelia taškę į tiesiog artimiausią tašką
                            IdPoint2020.UpgradeOpen();
                            // GetClosestPointTo with extend set to true may return a point on the
                            // curve's extension beyond an open polyline's ends.
                            IdPoint2020.TransformBy(Matrix3d.Displacement(idPt.GetVectorTo(pnt)));
                        }
                    }
                    break;
                case "MLINE":
                    {
                        // The multiline is converted to a temporary polyline that is not added to
                        // the database, and it is used only for the distance test.
                        Polyline ent1 = ((Mline)ent).ToPolyline();
                        if (!IsOnPolyline(idPt, ent1, MyConstants.TopologyTolerance))
                        {
                            //2. priklausomai nuo objekto suskaičiuojama atstumų
                            Point3d pnt = ent1.GetClosestPointTo(idPt, true);
                            // 3. perkelia taškę į tiesiog artimiausią tašką
                            IdPoint2020.UpgradeOpen();
                            IdPoint2020.TransformBy(Matrix3d.Displacement(idPt.GetVectorTo(pnt)));
                        }
                    }
                    break;
                case "HATCH":
                    {
                        Hatch ent1 = (Hatch)ent;
                        // Hatches use IDpointTolerance, and an off-hatch point moves to the
                        // position that GetIdBlockRefPosition returns, not to the nearest boundary
                        // point.
                        if (!IsOnHatch(idPt, ent1, MyConstants.IDpointTolerance))
                        {
                            Point3d pnt = ent1.GetIdBlockRefPosition();
                            IdPoint2020.UpgradeOpen();
                            IdPoint2020.TransformBy(Matrix3d.Displacement(idPt.GetVectorTo(pnt)));
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
