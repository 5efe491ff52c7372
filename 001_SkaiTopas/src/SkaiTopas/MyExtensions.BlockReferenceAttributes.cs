/*
 * Extension methods that work on AutoCAD objects inside a transaction the caller supplies and
 * later commits. Every object is opened through that transaction, with one exception: OriginName
 * opens the dynamic block definition through ObjectId.GetObject. Entities are matched to rows of
 * MyCommands.DataSet.TIO by block, pattern, style, linetype or layer names. Block references are
 * linked back to their geometry by name and GUID, and closed polylines are grouped into outer and
 * inner rings. Attribute references are read and written from BlockRefParameters bundles, and
 * block definitions are checked against a row's SavybiuSarasas. OriginName feeds GetTIOrow and
 * GetEntityIdByIdBlockRefId, and GetAttributeReference feeds GetZ.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Ports;
using System.Linq;
using System.Net.Http;
using System.Runtime;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Xml.Serialization;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsSystem;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using System.Data.SqlClient;
using System.Xml.Linq;
using System.Diagnostics.Eventing.Reader;
using System.ComponentModel;


namespace SkaiTopas
{
    public static partial class MyExtensions
    {
        /// <summary>
        /// Chooses the lookup keys from the entity's DXF class name, and each FindByKodas call
        /// returns null on a miss. Classes other than INSERT, HATCH, MLINE, LWPOLYLINE and TEXT
        /// fall through the switch and return null.
        /// </summary>
        public static SkaiTopasDataSet.TIO_Row GetTIOrow(this ObjectId EntId, Transaction acTrans)
        {
            SkaiTopasDataSet.TIO_Row TIOrow = null;
            
            string entryClass = EntId.ObjectClass.DxfName;

            switch (entryClass)
            {
                case "INSERT":
                    {
                        BlockReference br = (BlockReference)acTrans.GetObject(EntId, OpenMode.ForRead);
                        // OriginName is used so that a dynamic block is looked up under its
                        // definition's name, not the name of its anonymous block.
                        TIOrow = MyCommands.DataSet.TIO.FindByKodas(br.OriginName());
                        break;
                    }
                case "HATCH":
                    {
                        Hatch hatch = (Hatch)acTrans.GetObject(EntId, OpenMode.ForRead);
                        // The hatch pattern name is tried first, and the layer name only when the
                        // pattern gives no row.
                        TIOrow = MyCommands.DataSet.TIO.FindByKodas(hatch.PatternName);
                        if (TIOrow == null)
                        {
                            TIOrow = MyCommands.DataSet.TIO.FindByKodas(hatch.Layer);
                        }
                        break;
                    }
                case "MLINE":
                    {
                        Mline Mline = (Mline)acTrans.GetObject(EntId, OpenMode.ForRead);
                        // Mline.Style is an ObjectId, so the style object has to be opened to get
                        // its name for the lookup.
                        MlineStyle mls = (MlineStyle)acTrans.GetObject(Mline.Style, OpenMode.ForRead);
                        TIOrow = MyCommands.DataSet.TIO.FindByKodas(mls.Name);
                        if (TIOrow == null)
                        {
                            TIOrow = MyCommands.DataSet.TIO.FindByKodas(Mline.Layer);
                        }
                        break;
                    }
                case "LWPOLYLINE":
                    {
                        Polyline pl = (Polyline)acTrans.GetObject(EntId, OpenMode.ForRead);
                        TIOrow = MyCommands.DataSet.TIO.FindByKodas(pl.Linetype);
                        // The layer fallback is skipped when the layer is literally "2801", so
                        // such polylines reach the fixed linetype fallbacks below without a layer
                        // match.
                        if (TIOrow == null && pl.Layer != "2801")
                        {
                            TIOrow = MyCommands.DataSet.TIO.FindByKodas(pl.Layer);
                        }
                        // These fixed keys are used only when neither the linetype nor the layer
                        // found a row. Each applies to one exact linetype name.
                        if (TIOrow == null)
                        {
                            if (pl.Linetype == "__XY_13")
                            {
                                TIOrow = MyCommands.DataSet.TIO.FindByKodas("_XY");
                            }
                            if (pl.Linetype == "2801_14")
                            {
                                TIOrow = MyCommands.DataSet.TIO.FindByKodas("0001");
                            }
                        }
                        break;
                    }
                case "TEXT":
                    {
                        DBText tx = (DBText)acTrans.GetObject(EntId, OpenMode.ForRead);
                        // The linetype is tried before the layer, as for polylines. The text has
                        // only one fixed fallback, for linetype "__XY_12".
                        TIOrow = MyCommands.DataSet.TIO.FindByKodas(tx.Linetype);
                        if (TIOrow == null)
                        {
                            TIOrow = MyCommands.DataSet.TIO.FindByKodas(tx.Layer);
                        }
                        if (TIOrow == null)
                        {
                            if (tx.Linetype == "__XY_12")
                            {
                                TIOrow = MyCommands.DataSet.TIO.FindByKodas("_XY");
                            }
                        }
                        break;
                    }
            }
            return TIOrow;
        }

        // gauti spos įrašu polylinijas, hatchus ir mlines pagal pataikymą
        public static ObjectId GetEntityIdByIdBlockRefId (this ObjectId IdBlockRefId, Transaction acTrans)
        {
            // Stays ObjectId.Null when the reference has no GUID or no model-space entity matches
            // both the name and the GUID.
            ObjectId returnId = ObjectId.Null;

            BlockReference br = (BlockReference)acTrans.GetObject(IdBlockRefId, OpenMode.ForRead);
            string KodasBR = br.OriginName();
            string BRguid = br.GetLinkGuidGKTR2020(acTrans);

            // An empty GUID ends the search at once, so a reference without a link never matches
            // geometry by name alone.
            if (BRguid.Length > 0)
            {
                // Model space of the reference's own database is always searched, wherever the
                // reference itself lies.
                BlockTable bt = (BlockTable)acTrans.GetObject(br.Database.BlockTableId, OpenMode.ForRead);

                // Get the model space block table record.
                BlockTableRecord btr = (BlockTableRecord)acTrans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);

                foreach (ObjectId ObjId in btr)
                {
                    // ObjectClass.Name is tested before opening, so only candidate classes are
                    // opened. "AcDbPolyline" covers lightweight polylines only.
                    if (ObjId.ObjectClass.Name == "AcDbPolyline" || ObjId.ObjectClass.Name == "AcDbHatch" || ObjId.ObjectClass.Name == "AcDbMline")
                    {
                        Entity ent = (Entity)acTrans.GetObject(ObjId, OpenMode.ForRead);
                        // Either the linetype or the layer must equal the block's origin name. For
                        // example, a hatch on a layer named like the block passes this check, and
                        // its GUID is compared next.
                        if (ent.Linetype == KodasBR || ent.Layer == KodasBR)
                        {
                            // patikrinam ir pagal GUID
                            string guid = ent.GetLinkGuidGKTR2020(acTrans);
                            if (BRguid == guid)
                            {
                                returnId = ent.ObjectId;
                                // The first entity in model-space order that matches both the name
                                // and the GUID wins.
                                break;
                            }
                        }
                    }
                }
            }
            return returnId;
        }

        // frimuoja suskirstytą pagal išorę-vidų polyline polygon masyvą
        public static List<PolylinesPolygon> GetPolylinesPolygon(this ObjectIdCollection ClosedPolylines, Transaction acTrans)
        {
            // Empty input returns an empty list. A single polyline has no pair to test, so it
            // becomes one outer polygon with no inner rings.
            List<PolylinesPolygon> PolygonPolylinesList = new List<PolylinesPolygon>();

            // sudam masyvą į isorinius ir vidines
            if (ClosedPolylines.Count > 0)
            {
                // LineIsInside[i] marks polyline i as inside some other polyline.
                // LinesIsInsideList[i] holds the container that was found, or Null.
                bool[] LineIsInside = new bool[ClosedPolylines.Count];
                ObjectId[] LinesIsInsideList = new ObjectId[ClosedPolylines.Count];
                // nustatom kurios linijos yra išorinės
                for (int i = 0; i <= ClosedPolylines.Count - 1; i++)
                {
                    Polyline pl1 = (Polyline)acTrans.GetObject(ClosedPolylines[i], OpenMode.ForRead);
                    bool inside = false;
                    // Every other polyline j is tested against i in index order, and the loop
                    // stops at the first j for which IsInClosedPolyline(pl1, pl2, 0) is true. That
                    // j is recorded as i's container. If no j gives true, both entries end up
                    // false and Null, because each pass through the loop overwrites them.
                    for (int j = 0; j <= ClosedPolylines.Count - 1; j++)
                    {
                        if (i != j) // patikrinam visos su visomis
                        {
                            Polyline pl2 = (Polyline)acTrans.GetObject(ClosedPolylines[j], OpenMode.ForRead);
                            inside = IsInClosedPolyline(pl1, pl2, 0);
                            LineIsInside[i] = inside;
                            LinesIsInsideList[i] = ObjectId.Null;
                            if (inside)
                            {
                                LinesIsInsideList[i] = ClosedPolylines[j];
                                break;
                            }
                        }
                    }
                }


                // Second pass: each polyline not marked inside becomes an outer ring, and it
                // collects every polyline whose recorded container is that ring. For example, with
                // A containing B and C standing apart, A gets inner {B} and C gets no inner rings.
                // A polyline whose recorded container is itself an inner ring appears in no
                // polygon.
                for (int i = 0; i <= ClosedPolylines.Count - 1; i++)
                {
                    Polyline pl1 = (Polyline)acTrans.GetObject(ClosedPolylines[i], OpenMode.ForRead);
                    if (!LineIsInside[i])
                    {
                        // The polygon is built with default(...) and then its fields are set
                        // before it is added to the list.
                        PolylinesPolygon polygon = default(PolylinesPolygon);
                        polygon.OuterPolyline = ClosedPolylines[i];
                        polygon.InnerPolylines = new ObjectIdCollection();
                        for (int j = 0; j <= ClosedPolylines.Count - 1; j++)
                        {
                            if (j != i && LineIsInside[j] && LinesIsInsideList[j] == ClosedPolylines[i])
                            {
                                polygon.InnerPolylines.Add(ClosedPolylines[j]);
                            }
                        }
                        PolygonPolylinesList.Add(polygon);
                    }
                }
            }
            return PolygonPolylinesList;
        }


        // iš polyline poly sukuria naują jai lygią bet ne-fiksuotą
        public static Polyline GetAsNewPolyline(this ObjectId PlineOrMlineId, Transaction acTrans)
        {
            // The result is a new Polyline that is not in any database and is not opened through
            // acTrans. The caller owns it and must add it to a database or dispose of it. For any
            // class other than the two handled below, it comes back with no vertices.
            Polyline resultPline = new Polyline();

            string Eclass = PlineOrMlineId.ObjectClass.DxfName;
            switch (Eclass)
            {
                case "LWPOLYLINE":
                    {
                        Polyline pline = (Polyline)acTrans.GetObject(PlineOrMlineId, OpenMode.ForRead);
                        // Each vertex is copied with its bulge and its start and end widths, so
                        // arcs and varying widths are kept.
                        for (int i = 0; i < pline.NumberOfVertices; i++)
                        {
                            resultPline.AddVertexAt(i, pline.GetPoint2dAt(i), pline.GetBulgeAt(i), pline.GetStartWidthAt(i), pline.GetEndWidthAt(i));
                        }
                        // Only the closed flag, color index, lineweight, linetype scale and layer
                        // are carried over from the source.
                        resultPline.Closed = pline.Closed;
                        resultPline.ColorIndex = pline.ColorIndex;
                        resultPline.LineWeight = pline.LineWeight;
                        resultPline.LinetypeScale = pline.LinetypeScale;
                        resultPline.Layer = pline.Layer;
                        break;
                    }
                case "MLINE":
                    {
                        Mline mline = (Mline)acTrans.GetObject(PlineOrMlineId, OpenMode.ForRead);
                        // Here the new Polyline created above is replaced by the result of the
                        // ToPolyline extension.
                        resultPline = mline.ToPolyline();
                        break;
                    }
            }

            return resultPline;
        }

        /// <summary>
        /// Adds to ObjIdColl each id it does not already contain, so ids repeated inside
        /// ObjIdCollToAdd are added once. Contains scans the collection, so the cost grows with the
        /// product of both sizes.
        /// </summary>
        public static void AddObjectIdCollection(this ObjectIdCollection ObjIdColl, ObjectIdCollection ObjIdCollToAdd)
        {
            foreach (ObjectId ObjId in ObjIdCollToAdd)
            {
                if (!ObjIdColl.Contains(ObjId))
                {
                    ObjIdColl.Add(ObjId);
                }
            }
        }


        /// <summary>
        /// Returns the first attribute whose tag equals Tag, compared case-sensitively, opened in
        /// the given mode. Returns null when no tag matches. Attributes scanned before the match
        /// are also opened in that mode.
        /// </summary>
        public static AttributeReference GetAttributeReference (this BlockReference BlockRef, Transaction acTrans, string Tag, OpenMode mode)
        {
            AttributeReference attRef = null;
            foreach (ObjectId ObjId in BlockRef.AttributeCollection)
            {
                AttributeReference ent = (AttributeReference)acTrans.GetObject(ObjId, mode);
                if (ent.Tag == Tag)
                {
                    return ent;
                }
            }
            return attRef;
        }


        // gauti į sąrašą visus bloko atributus su jų vertėms
        public static Dictionary<string, string> GetAllAttribRefValues (this BlockReference BlockRef, Transaction acTrans)
        {
            // Dictionary.Add throws ArgumentException when two attributes of the reference share a
            // tag.
            Dictionary<string, string> returnColl = new Dictionary<string, string>();
            foreach (ObjectId ObjId in BlockRef.AttributeCollection)
            {
                AttributeReference ent = (AttributeReference)acTrans.GetObject(ObjId, OpenMode.ForRead);
                returnColl.Add(ent.Tag, ent.TextString);
            }
            return returnColl;
        }


        /// <summary>
        /// Unlike the value map above, repeated tags are allowed here: every attribute id is
        /// collected in a list under its tag.
        /// </summary>
        public static Dictionary<string, ObjectIdCollection> GetAllAttribRefs(this BlockReference BlockRef, Transaction acTrans)
        {
            Dictionary<string, ObjectIdCollection> returnColl = new Dictionary<string, ObjectIdCollection>();
            foreach (ObjectId ObjId in BlockRef.AttributeCollection)
            {
                AttributeReference ent = (AttributeReference)acTrans.GetObject(ObjId, OpenMode.ForRead);
                string attributeTag = ent.Tag;
                if (!returnColl.ContainsKey(attributeTag))
                {
                    returnColl.Add(ent.Tag, new ObjectIdCollection());
                }
                returnColl[attributeTag].Add(ObjId);
            }
            return returnColl;
        }

        public static void SetByParameters (this BlockReference BlockRef, Transaction acTrans, BlockRefParameters BlockRefParam, SkaiTopasDataSet.TIO_Row TIOrow = null)
        {
            // The reference must be open in acTrans so it can be upgraded for writing the dynamic
            // properties below.
            BlockRef.UpgradeOpen();
            if (BlockRef.IsDynamicBlock) // dinaminiam
            {
                DynamicBlockReferencePropertyCollection Props = BlockRef.DynamicBlockReferencePropertyCollection;
                // When the parameters come from a dynamic block, each property of this reference
                // takes the value of the first parameter property with the same name. "Origin" is
                // never assigned.
                if (BlockRefParam.IsDynamicBlock)
                {
                    foreach (DynamicBlockReferenceProperty Prop in Props) 
                    {
                        foreach (DynamicBlockReferenceProperty Prm in BlockRefParam.BlockRefDynPropColl)
                        {
                            if (Prop.PropertyName != "Origin" && Prop.PropertyName == Prm.PropertyName)
                            {
                                Prop.Value = Prm.Value;
                                break;
                            }
                        }
                    }
                }
                else if (BlockRefParam.AttribRefParams.ContainsKey("ATSKAITA") || BlockRefParam.AttribRefParams.ContainsKey("Atskaita"))
                {
                    // "ATSKAITA" takes precedence over "Atskaita" when both tags are present.
                    Point3d atskPos;
                    if (BlockRefParam.AttribRefParams.ContainsKey("ATSKAITA"))
                    {
                        atskPos = BlockRefParam.AttribRefParams["ATSKAITA"].Position;
                    }
                    else
                    {
                        atskPos = BlockRefParam.AttribRefParams["Atskaita"].Position;
                    }
                    Point3d currPos = BlockRef.Position;

                    foreach (DynamicBlockReferenceProperty Prop in Props) 
                    {
                        if (Prop.PropertyName == "Position1 X")
                        {
                            // The dynamic offsets are set to the stored attribute position minus
                            // the reference's insertion point. For example, atskPos (105, 210) and
                            // currPos (100, 200) give X = 5 and Y = 10.
                            Prop.Value = (atskPos.X - currPos.X);
                        }

                        if (Prop.PropertyName == "Position1 Y")
                        {
                            Prop.Value = (atskPos.Y - currPos.Y);
                        }
                    }
                }
            }

            foreach (ObjectId ObjId in BlockRef.AttributeCollection)
            {
                AttributeReference ent = (AttributeReference)acTrans.GetObject(ObjId, OpenMode.ForRead);
                string tag = ent.Tag;

                // jei neturim priskirto kodui šio atributo ir tai Kortelės blokas raskim ir mapinam
                if (!BlockRefParam.AttribRefParams.ContainsKey(tag) && TIOrow != null && TIOrow.Savybes2020_2014.Keys.Contains(tag))
                {
                    if (TIOrow.IsKortele && tag == "Kort_nr")
                    {
                        // kad surastu NUMERIS kitas kinta
                        tag = "NUMERIS";
                    }
                    else
                    {
                        tag = TIOrow.Savybes2020_2014[tag];
                    }
                }


                if (BlockRefParam.AttribRefParams.ContainsKey(tag))
                {
                    AttribRefParameters arp = BlockRefParam.AttribRefParams[tag];
                    // The attribute is opened ForRead above and upgraded only when there are
                    // parameters for it, so attributes without parameters are left unchanged.
                    ent.UpgradeOpen();

                    // Locked attributes keep their geometry and only their visibility and text are
                    // updated. AlignmentPoint is assigned only for justifications other than
                    // BaseLeft, and Position alone places a BaseLeft attribute.
                    if (!ent.LockPositionInBlock) // atideda į Kortelės formavimą
                    {
                        ent.Rotation = arp.Rotation;
                        ent.Height = arp.Height;
                        ent.Position = arp.Position;
                        ent.Justify = arp.Justify;
                        if (ent.Justify != AttachmentPoint.BaseLeft)
                        {
                            ent.AlignmentPoint = arp.AlignmentPoint;
                        }
                    }

                    if (ent.Invisible != arp.Invisible) // matomumas patikrintas
                    {
                        ent.Invisible = arp.Invisible;
                    }

                    // jei tuos sutampa įrašas - negalima leisti perrašyt ar tik tada kai skiriasi kad testi
                    if (tag != "KODAS")
                    {
                        // Text is written only when it differs, so unchanged attributes are not
                        // modified.
                        if (ent.TextString != arp.TextString)
                        {
                            ent.TextString = arp.TextString;
                        }
                    }
                    else // spos kodas
                    {
                        // For the remapped "KODAS" tag, the text comes from the row's Kodas and
                        // not from the parameters. Without a row, the text is left as it is.
                        if (TIOrow != null && ent.TextString != TIOrow.Kodas)
                        {
                            ent.TextString = TIOrow.Kodas;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does the same as the overload above, except that attribute visibility is copied from the
        /// parameters only when changeAttribVisibility is true.
        /// </summary>
        public static void SetByParameters (this BlockReference BlockRef, Transaction acTrans, BlockRefParameters BlockRefParam, bool changeAttribVisibility, SkaiTopasDataSet.TIO_Row TIOrow = null)
        {
            // perdėm šita funkciją kad galima būtų naudoti komandoje
            // GSatr. spos tiesinimo
            // GSskaidr - spos informacijai

            BlockRef.UpgradeOpen();
            if (BlockRef.IsDynamicBlock) // dinaminiam
            {
                DynamicBlockReferencePropertyCollection Props = BlockRef.DynamicBlockReferencePropertyCollection;
                if (BlockRefParam.IsDynamicBlock)
                {
                    foreach (DynamicBlockReferenceProperty Prop in Props)
                    {
                        foreach (DynamicBlockReferenceProperty Prm in BlockRefParam.BlockRefDynPropColl)
                        {
                            if (Prop.PropertyName != "Origin" && Prop.PropertyName == Prm.PropertyName)
                            {
                                Prop.Value = Prm.Value;
                                break;
                            }
                        }
                    }
                }

                else if (BlockRefParam.AttribRefParams.ContainsKey("ATSKAITA") || BlockRefParam.AttribRefParams.ContainsKey("Atskaita"))
                {
                    Point3d atskPos;
                    if (BlockRefParam.AttribRefParams.ContainsKey("ATSKAITA"))
                    {
                        atskPos = BlockRefParam.AttribRefParams["ATSKAITA"].Position;
                    }
                    else
                    {
                        atskPos = BlockRefParam.AttribRefParams["Atskaita"].Position;
                    }

                    Point3d currPos = BlockRef.Position;

                    foreach (DynamicBlockReferenceProperty Prop in Props)
                    {
                        if (Prop.PropertyName == "Position1 X")
                        {
                            Prop.Value = (atskPos.X - currPos.X);
                        }

                        if (Prop.PropertyName == "Position1 Y")
                        {
                            Prop.Value = (atskPos.Y - currPos.Y);
                        }
                    }
                }
            }

            foreach (ObjectId ObjId in BlockRef.AttributeCollection)
            {
                AttributeReference ent = (AttributeReference)acTrans.GetObject(ObjId, OpenMode.ForRead);
                string tag = ent.Tag;

                // jei neturim priskirto kodui šio atributo ir tai Kortelės blokas raskim ir mapinam
                if (!BlockRefParam.AttribRefParams.ContainsKey(tag) && TIOrow != null && TIOrow.Savybes2020_2014.Keys.Contains(tag))
                {
                    if (TIOrow.IsKortele && tag == "Kort_nr")
                    {
                        // kad surastu NUMERIS kitas kinta
                        tag = "NUMERIS";
                    }
                    else
                    {
                        tag = TIOrow.Savybes2020_2014[tag];
                    }
                }


                if (BlockRefParam.AttribRefParams.ContainsKey(tag))
                {
                    AttribRefParameters arp = BlockRefParam.AttribRefParams[tag];
                    ent.UpgradeOpen();

                    if (!ent.LockPositionInBlock) // atideda į Kortelės formavimą
                    {
                        ent.Rotation = arp.Rotation;
                        ent.Height = arp.Height;
                        ent.Position = arp.Position;
                        ent.Justify = arp.Justify;
                        if (ent.Justify != AttachmentPoint.BaseLeft)
                        {
                            ent.AlignmentPoint = arp.AlignmentPoint;
                        }
                    }

                    // With changeAttribVisibility false, each attribute keeps its current
                    // Invisible flag while its geometry and text are still updated.
                    if (changeAttribVisibility && ent.Invisible != arp.Invisible) // matomumas patikrintas
                    {
                        ent.Invisible = arp.Invisible;
                    }

                    // jei tuos sutampa įrašas - negalima leisti perrašyt ar tik tada kai skiriasi kad testi
                    if (tag != "KODAS")
                    {
                        if (ent.TextString != arp.TextString)
                        {
                            ent.TextString = arp.TextString;
                        }
                    }
                    else // spos kodas
                    {
                        if (TIOrow != null && ent.TextString != TIOrow.Kodas)
                        {
                            ent.TextString = TIOrow.Kodas;
                        }
                    }
                }
            }
        }


        // naujajam blokui papildyti naudojama, pirmą kart įkeliam iš BD tai atributų nerodo
        public static void NewBlockRefAppendAttribFromBlockDef (this BlockReference NewBlockRef, Transaction acTrans, BlockTableRecord BlockDef)
        {
            // Creates one AttributeReference for each ATTDEF in the definition and places it
            // through BlockTransform, so it follows the reference's position, rotation and scale.
            // The reference must be open for write.
            foreach (ObjectId Id in BlockDef)
            {
                if (Id.ObjectClass.DxfName == "ATTDEF")
                {
                    AttributeDefinition attrDef = (AttributeDefinition)acTrans.GetObject(Id, OpenMode.ForRead);
                    AttributeReference attrRef = new AttributeReference();
                    attrRef.SetAttributeFromBlock((AttributeDefinition)attrDef, NewBlockRef.BlockTransform);
                    // The attribute is appended to the reference first and then registered with
                    // the transaction, so it is committed or rolled back together with the
                    // reference.
                    NewBlockRef.AttributeCollection.AppendAttribute(attrRef);
                    acTrans.AddNewlyCreatedDBObject(attrRef, true);
                }
            }
        }

        /// <summary>
        /// Replaces the definition from the template when its attribute tags differ in either
        /// direction from TIOrow.SavybiuSarasas, then returns the definition named by Kodas from
        /// BT.
        /// </summary>
        public static BlockTableRecord RenewByTemplate(this BlockTableRecord BlockDef, SkaiTopasDataSet.TIO_Row TIOrow, Transaction acTrans, BlockTable BT)
        {
            bool NeedsUpdate = false;

            // masyvas su požymiais pagal šio kodo Savybės_2020 duomenis
            List<string> AttrefTagsList = new List<string>();
            // Working copy of the expected tags. Every tag found in the definition is removed from
            // it, so whatever is left is a tag the definition lacks.
            AttrefTagsList.AddRange(TIOrow.SavybiuSarasas);

            foreach (ObjectId Id in BlockDef)
            {
                if (Id.ObjectClass.DxfName == "ATTDEF")
                {
                    AttributeDefinition attrDef = (AttributeDefinition)acTrans.GetObject(Id, OpenMode.ForRead);
                    string attrName = attrDef.Tag;
                    if (AttrefTagsList.Contains(attrName))
                    {
                        AttrefTagsList.Remove(attrName);
                    }

                    // A definition tag that is not in SavybiuSarasas is enough to force a
                    // replacement, so the scan stops there. For example, expected {A, B, C}
                    // against definition {A, B} leaves C and replaces, and definition {A, B, C, D}
                    // hits D and replaces.
                    if (!TIOrow.SavybiuSarasas.Contains(attrName))
                    {
                        NeedsUpdate = true;
                        break;
                    }
                }
            }

            if (NeedsUpdate || AttrefTagsList.Count > 0)
            {
                CopyReplaceBlockFromTemplateDatabase(BlockDef.Database, acTrans, TIOrow.Kodas);
            }

            // The definition is looked up again by name after any replacement, so the caller gets
            // the record BT now holds under Kodas and not necessarily BlockDef.
            return (BlockTableRecord)acTrans.GetObject(BT[TIOrow.Kodas], OpenMode.ForRead);
        }


        // gauti atributų kategorijas
        public static HashSet<string> GetAttributeTags(this BlockTableRecord BlockDef, Transaction acTrans)
        {
            // The set keeps each tag once, however many ATTDEFs share it.
            HashSet<string> AttributeSet = new HashSet<string>();
            foreach (ObjectId Id in BlockDef)
            {
                if (Id.ObjectClass.DxfName == "ATTDEF")
                {
                    AttributeDefinition ent = (AttributeDefinition)acTrans.GetObject(Id, OpenMode.ForRead);
                    AttributeSet.Add(ent.Tag);
                }
            }
            return AttributeSet;
        }


        // #2 gauti atributų kategorijas
        public static Dictionary<string, bool> GetBlockAttribDefsVisibility(this BlockTableRecord BlockDef, Transaction acTrans)
        {
            Dictionary<string, bool> Dict = new Dictionary<string, bool>();
            foreach (ObjectId Id in BlockDef)
            {
                if (Id.ObjectClass.DxfName == "ATTDEF")
                {
                    AttributeDefinition ent = (AttributeDefinition)acTrans.GetObject(Id, OpenMode.ForRead);
                    string attDefTag = ent.Tag;
                    if (!Dict.ContainsKey(attDefTag))
                    {
                        // The value is true when the definition is visible, the inverse of
                        // Invisible. For repeated tags the first ATTDEF decides.
                        Dict.Add(ent.Tag, !ent.Invisible);
                    }
                }
            }
            return Dict;
        }

        // #3 gauti atributų refencu matomumas pagal kategorijas
        public static Dictionary<string, bool> GetBlockRefAttribRefsVisibility(this BlockReference BlockRef, Transaction acTrans)
        {
            Dictionary<string, bool> Dict = new Dictionary<string, bool>();
            foreach (ObjectId Id in BlockRef.AttributeCollection)
            {
                AttributeReference ent = (AttributeReference)acTrans.GetObject(Id, OpenMode.ForRead);
                string attDefTag = ent.Tag;
                if (!Dict.ContainsKey(attDefTag))
                {
                    // Stores visible as true, the same as for definitions, so the two maps can be
                    // compared tag by tag. The first attribute with a tag decides its value.
                    Dict.Add(ent.Tag, !ent.Invisible);
                }
            }
            return Dict;
        }



        public static string OriginName (this BlockReference BlockRef)
        {
            string result;
            if (BlockRef.IsDynamicBlock)
            {
                // A dynamic reference points to an anonymous block, so the name comes from
                // DynamicBlockTableRecord. This record is opened through ObjectId.GetObject, not
                // through a passed transaction.
                result = ((BlockTableRecord)BlockRef.DynamicBlockTableRecord.GetObject(OpenMode.ForRead)).Name;
            }
            else
            {
                result = BlockRef.Name;
            }
            return result;
        }

        public static double GetZ (this BlockReference BlockRef, Transaction acTrans)
        {
            // The insertion point's Z is used unless an "Altitude" attribute exists and ToMyDouble
            // reports a successful conversion of its text.
            double result = BlockRef.Position.Z;
            AttributeReference attrRef = BlockRef.GetAttributeReference(acTrans, "Altitude", OpenMode.ForRead);
            if (attrRef != null)
            {
                double AlturatDouble = ToMyDouble(attrRef.TextString, out var convertOk);
                if (convertOk)
                {
                    result = AlturatDouble;
                }
            }
            return result;
        }
    }
}
