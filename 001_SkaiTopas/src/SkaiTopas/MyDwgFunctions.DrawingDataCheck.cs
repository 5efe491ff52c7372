/*
 * Checks the active drawing against the template database and the code catalogue, and shows every
 * finding in one modeless results window. CheckData first offers to save unsaved changes and asks
 * for a check type. Then, inside one read transaction on the drawing and a nested one on the
 * template, it reports linetypes, text styles, layers and blocks that the template lacks. It then
 * walks model space: each entity's catalogue row decides whether its layer, linetype, geometry,
 * attributes, property values and ID points are tested, and later stages run only if earlier ones
 * pass. One IdPointsAnnotations instance is shared across the whole walk and read again afterwards
 * to report leftover ID points.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Security.Principal;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Acap = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.Windows;
using SkaiTopas;
using Autodesk.AutoCAD.Runtime;
using MailKit;

using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using System.Diagnostics.Eventing.Reader;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        //Patikros funkcionalumai

        public void CheckData()
        {
            // The editor of the active document asks for the check type, and its database is both
            // saved and read.
            Document doc = Acap.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            // DBMOD is non-zero when the drawing has changed since its last save, so the question
            // only appears for unsaved work. Answering No still runs the check on the in-memory
            // state.
            var dbmod = (short)Acap.GetSystemVariable("DBMOD");
            if (dbmod != 0)
            {
                var dr = MessageBox.Show("Neišsaugojai brėžinio prieš patikrą. Ar išsaugoti?" + Environment.NewLine + "Patikrą saugiau atlikti išsaugojus brėžinį!",
                                         "Išsaugoti brėžinį",
                                         MessageBoxButtons.YesNo,
                                         MessageBoxIcon.Warning);

                if (dr == System.Windows.Forms.DialogResult.Yes)
                {
                    // Saves over the document's own file name in the AC1027 DWG format, keeping
                    // the current security parameters. The check then continues on the same
                    // database either way.
                    db.SaveAs(doc.Name, true, DwgVersion.AC1027, db.SecurityParameters);
                }
            }

            LayoutManager lm = LayoutManager.Current;
            // Model space becomes the current layout, matching the model space block that the
            // entity loop below walks.
            lm.CurrentLayout = "Model";

            // Every finding from all stages lands here in order of discovery, and the whole
            // collection goes to the results dialog at the end. Each result has a message, a type
            // picked from MyConstants.DataCheckTypes by index, and optionally the ids of the
            // objects it concerns.
            ObservableCollection<CheckDataResult> checkDataResults = new ObservableCollection<CheckDataResult>();

            #region Id taskai
            // Shared through the whole run: its LineObjects are read before the entity loop, card
            // GUID duplicates are queried from it, each TIOentity receives it by ref, and its
            // GKTR2020IdPoints are reported after the loop.
            IdPointsAnnotations idPointsAnnotations = new IdPointsAnnotations();
            #endregion

            #region PatikrosTipoPasirinkimas
            // Arbitrary input is allowed, so typed text that matches no keyword still returns OK
            // and reaches the switch below. An empty answer is accepted too.
            PromptKeywordOptions pko = new PromptKeywordOptions("\nNurodyk patikros tipą: ")
            {
                AllowArbitraryInput = true,
                AllowNone = true
            };

            pko.Keywords.Add("Visi objektai");
            pko.Keywords.Add("topo Pilnas");
            pko.Keywords.Add("topo Bazinis");

            // Used when the answer yields no recognised letter.
            CheckDataTypes checkDataType = CheckDataTypes.VisiObjektai;

            PromptResult pr = ed.GetKeywords(pko);
            if (pr.Status == PromptStatus.OK)
            {
                // Only the first uppercase letter of the answer decides, case-sensitively. "V", "P"
                // and "B" pick a type, and any other input, including arbitrary text, keeps the
                // VisiObjektai default.
                switch (pr.StringResult.FirstOrDefault(char.IsUpper).ToString())
                {
                    case "V":
                        checkDataType = CheckDataTypes.VisiObjektai;
                        break;
                    case "P":
                        checkDataType = CheckDataTypes.TopoPilnasTurinys;
                        break;
                    case "B":
                        checkDataType = CheckDataTypes.TopoBazinisTurinys;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Cancelling, or any other non-OK status, ends the command before anything is
                // checked or shown.
                return;
            }
            #endregion

            // The meter only shows progress through the stages below and takes no part in the
            // results.
            ProgressMeter pm = new ProgressMeter();
            pm.SetLimit(3);
            pm.Start("Atliekama brėžinio atitikimo šablonui ir EO patikra:");

            var eCounter = 0;
            // One drawing transaction covers both the table checks and the entity walk, so objects
            // opened here stay valid across all of them.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord msr = (BlockTableRecord)tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);

                pm.MeterProgress();

                #region Linijotipai
                // The template database is the reference: any named record in the drawing's tables
                // that the template lacks is reported. All four table checks use result type index
                // 0.
                Database dts = MyCommands.TemplateDatabase;
                using (Transaction trs = dts.TransactionManager.StartTransaction())
                {
                    BlockTable bts = (BlockTable)trs.GetObject(dts.BlockTableId, OpenMode.ForRead);
                    LayerTable lt = (LayerTable)trs.GetObject(dts.LayerTableId, OpenMode.ForRead);
                    TextStyleTable tst = (TextStyleTable)trs.GetObject(dts.TextStyleTableId, OpenMode.ForRead);
                    LinetypeTable ltt = (LinetypeTable)trs.GetObject(dts.LinetypeTableId, OpenMode.ForRead);

                    LayerTable ltD = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                    TextStyleTable tstD = (TextStyleTable)tr.GetObject(db.TextStyleTableId, OpenMode.ForRead);
                    LinetypeTable lttD = (LinetypeTable)tr.GetObject(db.LinetypeTableId, OpenMode.ForRead);
                    // Drawing records are opened without erased ones and with
                    // forceOpenOnLockedLayer set. PHANTOM2 is exempt from the template lookup.
                    foreach (ObjectId ltId in lttD)
                    {
                        LinetypeTableRecord lttr = (LinetypeTableRecord)tr.GetObject(ltId, OpenMode.ForRead, false, true);
                        string name = lttr.Name;
                        bool phantom = name == "PHANTOM2";
                        if (!ltt.Has(name) && !phantom)
                        {
                            checkDataResults.Add(new CheckDataResult { Message = "Negalimas linijos tipas „" + name + "“", MessageType = MyConstants.DataCheckTypes[0] });
                        }
                    }

                    pm.MeterProgress();

                    #region Stiliai
                    foreach (ObjectId tsId in tstD)
                    {
                        TextStyleTableRecord tstr = (TextStyleTableRecord)tr.GetObject(tsId, OpenMode.ForRead, false, true);
                        // The Legend and Standard styles are exempt from both the presence check
                        // and the font check.
                        bool legend = tstr.Name == "Legend" || tstr.Name == "Standard";

                        if (!tst.Has(tstr.Name) && !legend)
                        {
                            checkDataResults.Add(new CheckDataResult { Message = "Negalimas teksto stilius „" + tstr.Name + "“", MessageType = MyConstants.DataCheckTypes[0] });
                        }
                        else if (!legend)
                        {
                            // For styles present in both databases, the template record is opened
                            // through the template transaction and its FileName is compared
                            // exactly with the drawing's. Differing font files give one message
                            // that names both.
                            TextStyleTableRecord ttr = (TextStyleTableRecord)trs.GetObject(tst[tstr.Name], OpenMode.ForRead);
                            if (ttr.FileName != tstr.FileName)
                            {
                                checkDataResults.Add(new CheckDataResult { Message = "Teksto stiliaus „" + tstr.Name + "“ šriftas yra „" + tstr.FileName + "“, o turi būti „" + ttr.FileName + "“", MessageType = MyConstants.DataCheckTypes[0] });
                            }
                        }
                    }
                    #endregion

                    pm.MeterProgress();

                    #region Sluoksniai
                    foreach (ObjectId ltId in ltD)
                    {
                        LayerTableRecord ltr = (LayerTableRecord)tr.GetObject(ltId, OpenMode.ForRead, false, true);
                        string name = ltr.Name;

                        // Layers are checked by name only; their properties are not compared.
                        if (!lt.Has(name))
                        {
                            checkDataResults.Add(new CheckDataResult { Message = "Negalimas sluoksnis „" + name + "“", MessageType = MyConstants.DataCheckTypes[0] });
                        }
                    }
                    #endregion

                    pm.MeterProgress();

                    #region Blokai
                    foreach (ObjectId oId in bt)
                    {
                        BlockTableRecord btr = (BlockTableRecord)tr.GetObject(oId, OpenMode.ForRead, false, true);
                        string name = btr.Name;

                        // Names starting with an asterisk, such as *Model_Space or anonymous
                        // blocks, are skipped, so only named blocks must exist in the template.
                        if (!bts.Has(name) && name.Substring(0, 1) != "*")
                        {
                            checkDataResults.Add(new CheckDataResult { Message = "Negalimas blokas „" + btr.Name + "“", MessageType = MyConstants.DataCheckTypes[0] });
                        }
                    }
                    #endregion

                    // Only reads were made on the template, so committing just closes its
                    // transaction.
                    trs.Commit();
                }
                #endregion

                pm.MeterProgress();

                // Looked up by code later, to find other objects of the same code that an ID point
                // might touch.
                var idPointParents2020 = idPointsAnnotations.LineObjects;

                #region Objektai
                // Each model space entity goes through staged checks. dataTrue tracks whether the
                // entity may go on to the attribute and property stages, and becomes false on any
                // earlier failure.
                foreach (ObjectId entId in msr)
                {
                    eCounter++;

                    Entity ent = (Entity)tr.GetObject(entId, OpenMode.ForRead);
                    string linetype = ent.Linetype;
                    string layer = ent.Layer;
                    // The DXF class name selects the geometry-specific checks; INSERT marks a
                    // block reference.
                    string className = entId.ObjectClass.DxfName;

                    bool insert = className == "INSERT";

                    bool dataTrue = true;
                    bool layerCodeTest = true;
                    bool idPointTest = false;

                    string cd = "";

                    // The entity's catalogue row drives all checks. Null means the entity is not a
                    // recognised object, and it goes to the else branch.
                    SkaiTopasDataSet.TIO_Row tiorr = ent.GetTIOrow(tr);
                    if (tiorr != null)
                    {
                        // An entity whose row lists no properties still gets the layer and
                        // geometry checks but skips the attribute and property stages.
                        dataTrue = tiorr.SavybiuSarasas.Count > 0;
                        cd = tiorr.Kodas;

                        // Only the two topographic types filter by code; VisiObjektai allows every
                        // code. An excluded code is reported with type index 1 and turns off all
                        // further checks for that entity.
                        switch (checkDataType)
                        {
                            case CheckDataTypes.TopoPilnasTurinys:
                                if (MyCommands.DataSet.TIO.CodesNotBelongingTopoPilnasTurinys.Contains(cd))
                                {
                                    CheckDataResult checkData = new CheckDataResult { Message = "Tikėtina, kad EO „" + cd + "“ negalimas", MessageType = MyConstants.DataCheckTypes[1] };
                                    checkData.Objects.Add(entId);
                                    checkDataResults.Add(checkData);

                                    dataTrue = false;
                                    layerCodeTest = false;
                                }
                                break;
                            case CheckDataTypes.TopoBazinisTurinys:
                                if (MyCommands.DataSet.TIO.CodesNotBelongingTopoBazinisTurinys.Contains(cd))
                                {
                                    CheckDataResult checkData = new CheckDataResult { Message = "Negalimas EO „" + cd + "“", MessageType = MyConstants.DataCheckTypes[1] };
                                    checkData.Objects.Add(entId);
                                    checkDataResults.Add(checkData);

                                    dataTrue = false;
                                    layerCodeTest = false;
                                }

                                break;
                            default:
                                break;
                        }

                        if (layerCodeTest)
                        {
                            // Marks block references whose code is in the ID point name list. Such
                            // blocks skip the special property and plan stages below.
                            idPointTest = MyCommands.DataSet.TIO.IdPointNamesList.Contains(cd) & insert;

                            // Layer and linetype must both be named exactly as the code. For
                            // example, code 2810 needs layer 2810 and linetype 2810, so an entity
                            // on layer 0 fails the layer test.
                            bool layerFalse = layer != cd;
                            bool linetypeFalse = linetype != cd;
                            bool lengthFalse = false;
                            bool textStyleFalse = false;
                            string textStyleName = "";
                            bool textTrue = false;

                            bool isNotClosedPolyline = false;

                            bool isIncorrectPolylineOrMultiline = false;
                            if (className == "LWPOLYLINE" || className == "MLINE")
                            {
                                // A polyline or multiline is flagged when its catalogue row
                                // expects a point, text or area element.
                                if (tiorr.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.Taskas ||
                                    tiorr.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.Tekstas ||
                                    tiorr.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.Plotas)
                                {
                                    isIncorrectPolylineOrMultiline = true;
                                }

                                Polyline pl;
                                if (className == "LWPOLYLINE")
                                {
                                    pl = (Polyline)ent;
                                }
                                else
                                {
                                    // A multiline is converted to a polyline only so that its
                                    // length and closure can be measured here.
                                    pl = ((Mline)ent).ToPolyline();
                                }

                                // A length below MinLineObjectLenght is flagged. The message text
                                // below states the limit as a fixed figure.
                                if (MyConstants.MinLineObjectLenght > pl.Length) lengthFalse = true;

                                // Code 2810 is the only code checked for closure.
                                if (cd == "2810" && !pl.Closed) isNotClosedPolyline = true;
                            }
                            else if (className == "TEXT")
                            {
                                DBText text = (DBText)ent;
                                textStyleName = text.TextStyleName;
                                // Every text object of a known code must use the Times New Roman
                                // style, compared by exact name.
                                textStyleFalse = textStyleName != "Times New Roman";

                                // Text is allowed only for the four geometry kinds that include
                                // text. Any other kind sets textTrue, which here means text is
                                // forbidden.
                                if (tiorr.Geometrinis_elementas != SkaiTopasDataSet.GeometrinisElementas.Tekstas &&
                                    tiorr.Geometrinis_elementas != SkaiTopasDataSet.GeometrinisElementas.PolilinijaTekstas &&
                                    tiorr.Geometrinis_elementas != SkaiTopasDataSet.GeometrinisElementas.TaskasPolilinijaTekstas &&
                                    tiorr.Geometrinis_elementas != SkaiTopasDataSet.GeometrinisElementas.TaskasPolilinijaTekstasLentele)
                                {
                                    textTrue = true;
                                }
                            }

                            #region Savybes
                            // Each failing test adds one clause ending in a semicolon. For
                            // example, layer 0 and linetype ByLayer give "... sluoksnis „0“;
                            // linijos tipas „ByLayer“; ". Insert at Length simply appends.
                            string messageEO = "Netinkamos EO „" + cd + "“ savybės: ";
                            if (layerFalse) messageEO = messageEO.Insert(messageEO.Length, "sluoksnis „" + layer + "“; ");

                            if (linetypeFalse) messageEO = messageEO.Insert(messageEO.Length, "linijos tipas „" + linetype + "“; ");

                            if (lengthFalse) messageEO = messageEO.Insert(messageEO.Length, "ilgis < 0.02 m; ");

                            if (textStyleFalse) messageEO = messageEO.Insert(messageEO.Length, "teksto stilius „" + textStyleName + "“; ");

                            if (textTrue) messageEO = messageEO.Insert(messageEO.Length, "negali būti tekstas; ");

                            if (isNotClosedPolyline) messageEO = messageEO.Insert(messageEO.Length, "polilinija turi būti uždara; ");

                            if (isIncorrectPolylineOrMultiline) messageEO = messageEO.Insert(messageEO.Length, " negali būti polilinija; ");

                            // All property failures of one entity become a single type index 1
                            // result that points at the entity.
                            if (layerFalse || linetypeFalse || lengthFalse || textStyleFalse || textTrue || isNotClosedPolyline || isIncorrectPolylineOrMultiline)
                            {
                                CheckDataResult checkData = new CheckDataResult { Message = messageEO, MessageType = MyConstants.DataCheckTypes[1] };
                                checkData.Objects.Add(entId);
                                checkDataResults.Add(checkData);

                                dataTrue = false;
                            }
                            #endregion
                        }
                    }
                    else
                    {
                        // Entities without a catalogue row are reported by class, layer and
                        // linetype, and skip every later stage.
                        CheckDataResult checkData = new CheckDataResult { Message = "Netinkamas EO „" + className + "“, kurio sluoksnis „" + layer + "“ ir linijos tipas „" + linetype + "“", MessageType = MyConstants.DataCheckTypes[1] };
                        checkData.Objects.Add(entId);
                        checkDataResults.Add(checkData);

                        dataTrue = false;
                    }

                    if (dataTrue)
                    {
                        #region Skaitmeniniai_parametrai
                        // Block attributes are compared both ways with the row's property list.
                        // For example, list {A, B} with attributes {A, C} reports C as extra and B
                        // as missing, each in its own type index 2 result.
                        if (insert)
                        {
                            string messageEO = "";
                            BlockReference blockReference = (BlockReference)ent;

                            var attributes = blockReference.GetAllAttribRefValues(tr);
                            foreach (string s in attributes.Keys)
                            {
                                if (!tiorr.SavybiuSarasas.Contains(s))
                                {
                                    // Only the first name is quoted; later names follow after a
                                    // comma.
                                    if (messageEO.Length == 0)
                                        messageEO = "Pertekliniai bloko „" + cd + "“ atributai: „" + s + "“";
                                    else messageEO += ", " + s;
                                }
                            }
                            if (messageEO.Length > 0)
                            {
                                messageEO += ".";
                                CheckDataResult checkData = new CheckDataResult { Message = messageEO, MessageType = MyConstants.DataCheckTypes[2] };
                                checkData.Objects.Add(entId);
                                checkDataResults.Add(checkData);
                            }

                            messageEO = "";
                            foreach (string s in tiorr.SavybiuSarasas)
                            {
                                if (!attributes.ContainsKey(s))
                                {
                                    if (messageEO.Length == 0)
                                        messageEO = "Trūkstami bloko „" + cd + "“ atributai: „" + s + "“";
                                    else messageEO += ", " + s;
                                }
                            }
                            if (messageEO.Length > 0)
                            {
                                messageEO += ".";
                                CheckDataResult checkData = new CheckDataResult { Message = messageEO, MessageType = MyConstants.DataCheckTypes[2] };
                                checkData.Objects.Add(entId);
                                checkDataResults.Add(checkData);
                            }

                            #region GKTR20 kortele
                            // For card blocks, the GKTR2020 link GUID is read from the block. A
                            // type index 4 result is added when the shared annotations already
                            // hold the same card link.
                            if (tiorr.IsKortele)
                            {
                                string messageEOgKTR2 = "";
                                string guid = blockReference.GetLinkGuidGKTR2020(tr);

                                if (idPointsAnnotations.HasSameCardLinkGuid(guid))
                                {
                                    messageEOgKTR2 = "EO „" + cd + "“ dubliuoja dangčio ir / arba jungties taškų sąsają";
                                    CheckDataResult checkData = new CheckDataResult { Message = messageEOgKTR2, MessageType = MyConstants.DataCheckTypes[4] };
                                    checkData.Objects.Add(entId);
                                    checkDataResults.Add(checkData);
                                }
                            }
                            #endregion
                        }
                        #endregion

                        #region Specialiosios_savybes
                        // ID point blocks skip this stage. Every other entity is wrapped in
                        // TIOentity, which gets the shared annotations by ref and supplies both
                        // the XDATA values and the entity's ID points.
                        if (idPointTest == false)
                        {
                            TIOentity tioEntity = new TIOentity(entId, tr, ref idPointsAnnotations, tiorr, true);
                            var idPoints = tioEntity.IdPoints2020;

                            string messageEO = "";
                            foreach (SkaiTopasDataSet.TIOS_Row r in tiorr.Savybes)
                            {
                                string savybe = r.Pavadinimas;
                                // Each property row checks its own XDATA value and supplies the
                                // reason text. Failures are joined with semicolons into one type
                                // index 3 result.
                                string reiksme = tioEntity.XDATAValueCollection[savybe];

                                if (!r.ReiksmeYraTeisinga(reiksme, out string messageR))
                                {
                                    if (messageEO.Length == 0) messageEO = "EO „" + cd + "“ " + messageR;
                                    else messageEO = messageEO + "; " + messageR;
                                }
                            }
                            if (messageEO.Length > 0)
                            {
                                messageEO += ".";
                                CheckDataResult checkData = new CheckDataResult { Message = messageEO, MessageType = MyConstants.DataCheckTypes[3] };
                                checkData.Objects.Add(entId);
                                checkDataResults.Add(checkData);
                            }
                            else
                            {
                                string savybesMessage = "";
                                // The cross-property rules in DuomenuTikrinimas run only when
                                // every single value has passed, so this stage gives an entity at
                                // most one type index 3 result.
                                bool valid = MyCommands.DataSet.DuomenuTikrinimas.IsValidData(cd, tioEntity.XDATAValueCollection, out string message);

                                if (!valid)
                                {
                                    savybesMessage = "EO „" + cd + "“ " + message;
                                }

                                if (savybesMessage.Length > 0)
                                {
                                    CheckDataResult checkData = new CheckDataResult { Message = savybesMessage, MessageType = MyConstants.DataCheckTypes[3] };
                                    checkData.Objects.Add(entId);
                                    checkDataResults.Add(checkData);
                                }
                            }
                            #endregion

                            #region SkaitmeninisPlanas

                            // Plan checks apply only to non-block entities.
                            if (!insert)
                            {
                                messageEO = "";

                                // Exactly one ID point is required. With zero, two or more, the
                                // result lists the entity and every ID point found.
                                if (idPoints.Count != 1)
                                {
                                    messageEO = "Netinkamas EO „" + cd + "“ ID taškų kiekis: " + idPoints.Count.ToString() + " vnt.";
                                    CheckDataResult checkData = new CheckDataResult { Message = messageEO, MessageType = MyConstants.DataCheckTypes[4] };
                                    checkData.Objects.Add(entId);
                                    foreach (IdPointsAnnotations.IdPoint2020 idPoint in idPoints)
                                    {
                                        checkData.Objects.Add(idPoint.ObjectId);
                                    }
                                    checkDataResults.Add(checkData);
                                }

                                string messagePlan = "";
                                string messageComplex = "";
                                ObjectIdCollection touchingObjects = new ObjectIdCollection();
                                ObjectIdCollection touchingComplexObjects = new ObjectIdCollection();
                                // Other entities of the same code, against which each ID point is
                                // tested for contact.
                                ObjectIdCollection localIdPointParents = idPointParents2020[cd];

                                foreach (IdPointsAnnotations.IdPoint2020 idPoint in idPoints)
                                {
                                    BlockReference blRef = (BlockReference)tr.GetObject(idPoint.ObjectId, OpenMode.ForRead);
                                    Point3d pt = blRef.Position;

                                    // Polylines and multilines need the ID point on them within
                                    // TopologyTolerance, and hatches need it inside within
                                    // IDpointTolerance. Other classes are not tested. Failing
                                    // points are collected, and only the first message is kept.
                                    switch (className)
                                    {
                                        case "LWPOLYLINE":
                                            Polyline pl = (Polyline)ent;
                                            if (!pt.IsOnPolyline(pl, MyConstants.TopologyTolerance))
                                            {
                                                touchingObjects.Add(idPoint.ObjectId);
                                                if (messagePlan.Length == 0) messagePlan = "EO „" + cd + "“ ID taškas(-ai) nesiliečia su juo";
                                            }
                                            break;
                                        case "MLINE":
                                            Mline ml = (Mline)ent;
                                            if (!pt.IsOnMultiLine(ml, MyConstants.TopologyTolerance))
                                            {
                                                touchingObjects.Add(idPoint.ObjectId);
                                                if (messagePlan.Length == 0) messagePlan = "EO „" + cd + "“ ID taškas(-ai) nesiliečia su juo";
                                            }
                                            break;
                                        case "HATCH":
                                            Hatch ht = (Hatch)ent;
                                            if (!pt.IsOnHatch(ht, MyConstants.IDpointTolerance))
                                            {
                                                touchingObjects.Add(idPoint.ObjectId);
                                                if (messagePlan.Length == 0) messagePlan = "EO „" + cd + "“ ID taškas(-ai) nėra jo viduje";
                                            }
                                            break;
                                    }


                                    // An ID point lying on another polyline or multiline of the
                                    // same code counts as touching that object; the entity itself
                                    // is skipped.
                                    foreach (ObjectId entTestId in localIdPointParents)
                                    {
                                        if (entId == entTestId) continue;

                                        switch (entTestId.ObjectClass.DxfName)
                                        {
                                            case "LWPOLYLINE":
                                                Polyline pl = (Polyline)tr.GetObject(entTestId, OpenMode.ForRead);
                                                if (pt.IsOnPolyline(pl, MyConstants.TopologyTolerance))
                                                {
                                                    touchingComplexObjects.Add(entTestId);
                                                    if (messageComplex.Length == 0) messageComplex = "ID taškas „" + cd + "“ liečiasi su kitais to paties kodo EO";
                                                }
                                                break;
                                            case "MLINE":
                                                Mline ml = (Mline)tr.GetObject(entTestId, OpenMode.ForRead);
                                                if (pt.IsOnMultiLine(ml, MyConstants.TopologyTolerance))
                                                {
                                                    touchingComplexObjects.Add(entTestId);
                                                    if (messageComplex.Length == 0) messageComplex = "ID taškas „" + cd + "“ liečiasi su kitais to paties kodo EO";
                                                }
                                                break;
                                        }
                                    }

                                    // Once any touching object has been found, this ID point and
                                    // each later one of the entity are added too, because the
                                    // count stays above zero.
                                    if (touchingComplexObjects.Count > 0)
                                    {
                                        touchingComplexObjects.Add(idPoint.ObjectId);
                                    }
                                }

                                if (messagePlan.Length > 0)
                                {
                                    CheckDataResult checkData = new CheckDataResult { Message = messagePlan, MessageType = MyConstants.DataCheckTypes[4] };
                                    // The entity is appended after its failing ID points, so the
                                    // result selects both.
                                    touchingObjects.Add(entId);
                                    checkData.Objects = touchingObjects;
                                    checkDataResults.Add(checkData);
                                }

                                if (messageComplex.Length > 0)
                                {
                                    CheckDataResult checkData = new CheckDataResult { Message = messageComplex, MessageType = MyConstants.DataCheckTypes[4] };
                                    // This result lists the touching same-code objects and the ID
                                    // points, not the checked entity itself.
                                    checkData.Objects = touchingComplexObjects;
                                    checkDataResults.Add(checkData);
                                }
                            }
                            #endregion
                        }
                    }
                }
                // Nothing was opened for write, so committing just ends the transaction.
                tr.Commit();
                #endregion
            }
            pm.MeterProgress();


            #region IDpointsFromXData

            // After the walk, every ID point still held in GKTR2020IdPoints is reported on its
            // own, with type index 4, as unfit for the plan or not linked to any object.
            string messageNotLinked = "ID taškas netinkamas plano turiniui arba nesusietas su jokiu EO";

            foreach (string s in idPointsAnnotations.GKTR2020IdPoints.Keys)
            {
                foreach (IdPointsAnnotations.IdPoint2020 idPoint in idPointsAnnotations.GKTR2020IdPoints[s])
                {
                    CheckDataResult checkData = new CheckDataResult { Message = messageNotLinked, MessageType = MyConstants.DataCheckTypes[4] };
                    checkData.Objects.Add(idPoint.ObjectId);
                    checkDataResults.Add(checkData);
                }
            }

            #endregion

            // The meter is stopped and disposed before the dialog opens.
            pm.Stop();
            pm.Dispose();

            Dlg_CheckData dlg = new Dlg_CheckData(checkDataResults);
            // The title reflects the check type picked at the prompt.
            switch (checkDataType)
            {
                case CheckDataTypes.TopoPilnasTurinys:
                    dlg.Title = "Duomenų patikros „Topografinis planas – pilnas turinys“ rezultatai";
                    break;
                case CheckDataTypes.VisiObjektai:
                    dlg.Title = "Duomenų patikros „Visi objektai“ rezultatai";
                    break;
                case CheckDataTypes.TopoBazinisTurinys:
                    dlg.Title = "Duomenų patikros „Topografinis planas – bazinis turinys“ rezultatai";
                    break;
                case CheckDataTypes.TopoBazinisTurinysAuksciai:
                    dlg.Title = "Duomenų patikros „Topografinis planas – bazinis turinys ir aukščio taškai“ rezultatai";
                    break;
            }

            // Modeless, so the user can keep working in the drawing while the results stay open.
            Acap.ShowModelessWindow(Acap.MainWindow.Handle, dlg, true);
        }
    }
}
