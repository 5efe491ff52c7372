/*
 * Runs a drawing check of the active document against a template database and a data set of object
 * codes, then shows all findings in a modeless dialog. It first offers to save unsaved changes and
 * asks for a check type. Next it compares the drawing's linetypes, text styles, layers and named
 * blocks with the template. Then it walks model space entity by entity, testing layer, linetype,
 * geometry kind, block attributes, stored property values and ID-point topology. Findings collect
 * as CheckDataResult items in one ObservableCollection, and one IdPointsAnnotations map is shared
 * across the whole walk; the ID points it still holds afterwards are reported last.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Interop;

using Acap = Bricscad.ApplicationServices.Application;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.Runtime;
using Bricscad.EditorInput;
using Bricscad.ApplicationServices;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        /// <summary>
        /// Brėžinio patikra 
        /// </summary>

        public void CheckData()
        {
            // The check works on whichever document is active when the command runs. Its editor
            // takes the prompt, and its database is read throughout.
            var doc = Acap.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            // DBMOD is nonzero when the drawing has changes not yet saved. The value comes back
            // boxed as object and is unboxed to short, so a value boxed as any other type would
            // throw at the cast.
            object myObject = Acap.GetSystemVariable("DBMOD");

            short DBMOD = (short)myObject;
            if (DBMOD != 0)
            {
                System.Windows.Forms.DialogResult KlausimoAtsakymas;

                // Answering No goes on with the check against the unsaved state. Answering Yes
                // saves over the document's own file name in the newest DWG format before anything
                // is read.
                KlausimoAtsakymas = System.Windows.Forms.MessageBox.Show("Neišsaugojai brėžinio prieš patikrą. Ar išsaugoti?" + Environment.NewLine +
                    "Patikrą saugiau atlikti išsaugojus brėžinį!", "Išsaugoti brėžinį",
                    System.Windows.Forms.MessageBoxButtons.YesNo, 
                    System.Windows.Forms.MessageBoxIcon.Exclamation);
                if (KlausimoAtsakymas == System.Windows.Forms.DialogResult.Yes)
                    db.SaveAs(doc.Name, true, DwgVersion.Newest, db.SecurityParameters);
            }

            // The layout is switched to Model before the checks start; the entity walk below reads
            // only the model space block.
            LayoutManager lytMgr = LayoutManager.Current;
            lytMgr.CurrentLayout = "Model";

            // These results are handed to the dialog at the end. Each check adds its own items, so
            // one entity can appear in several results.
            ObservableCollection<CheckDataResult> checkResults = new ObservableCollection<CheckDataResult>();
            // The map is passed by ref to each TIOentity built in the walk and read again after
            // it, so its state spans the whole run.
            IdPointsAnnotations map = new IdPointsAnnotations(); // šis kintamasis naudojamas ID taškų 2020 standarto atžvilgiu patikrai atlikti

            // surenkami parametrai patikros pradžiai
            PromptKeywordOptions pKeyOpts = new PromptKeywordOptions("\nNurodyk patikros tipą: ");
            // The three keywords start with different capitals, V, P and B, which is what the
            // switch below keys on.
            pKeyOpts.Keywords.Add("Visi objektai");
            pKeyOpts.Keywords.Add("topo Pilnas");
            pKeyOpts.Keywords.Add("topo Bazinis");
            // Arbitrary input is accepted as well. Any typed text is mapped by its first capital
            // letter, and text with no capital leaves the default check type.
            pKeyOpts.AllowArbitraryInput = true;
            pKeyOpts.AllowNone = true;
            // This default is kept when the reply's first capital matches no case, for example "x"
            // or "Zzz".
            CheckDataTypes checkDataType = CheckDataTypes.VisiObjektai;

            PromptResult pKeyRes = ed.GetKeywords(pKeyOpts);
            // A bare Enter (allowed by AllowNone) or a cancel gives a status other than OK, so the
            // command ends without checking anything.
            if (pKeyRes.Status != PromptStatus.OK)
                return;
            else
            {
                // nurodymo pradžia yra vienoda, todėl tikrinama tik pirma didžioji raidė
                switch (pKeyRes.StringResult.FirstOrDefault(char.IsUpper).ToString())
                {
                    // Example: the reply "topo Pilnas" has 'P' as its first capital and selects
                    // the full-content check. The reply "abc" has no capital, so FirstOrDefault
                    // yields '\0', no case matches and VisiObjektai stays.
                    case "V":
                        checkDataType = CheckDataTypes.VisiObjektai;
                        break;
                    case "P":
                        checkDataType = CheckDataTypes.TopoPilnasTurinys;
                        break;
                    case "B":
                        checkDataType = CheckDataTypes.TopoBazinisTurinys;
                        break;
                }
            }
         
            // Setup the limit for the progressmeter and start it
            Teigha.Runtime.ProgressMeter pm = new Teigha.Runtime.ProgressMeter();
            // The meter is advanced after each structural stage and once more after the entity
            // walk. It is stopped and disposed before the dialog opens.
            pm.SetLimit(3);
            pm.Start("Atliekama brėžinio atitikimo šablonui ir EO patikra:");

            int visosObjektuKiekis = 0;
            // pradedama brėžinio struktūros patikra
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // blokų įrašų lentelė
                BlockTable btDoc = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);

                // modelio pavyzdinio bloko įrašo sintaksė
                BlockTableRecord msDoc = (BlockTableRecord)tr.GetObject(btDoc[BlockTableRecord.ModelSpace], OpenMode.ForRead);

                pm.MeterProgress();

                // skaitomas šabloninis brėžinys
                using (Transaction tr2 = MyCommands.TemplateDatabase.TransactionManager.StartTransaction())
                {
                    // The template is read through its own transaction, nested inside the
                    // drawing's. That transaction is committed and closed before the entity walk,
                    // so template records are used only in the four table checks.
                    BlockTable btTemplate = (BlockTable)tr2.GetObject(MyCommands.TemplateDatabase.BlockTableId, OpenMode.ForRead);
                    LayerTable ltTemplate = (LayerTable)tr2.GetObject(MyCommands.TemplateDatabase.LayerTableId, OpenMode.ForRead);
                    TextStyleTable tstTemplate = (TextStyleTable)tr2.GetObject(MyCommands.TemplateDatabase.TextStyleTableId, OpenMode.ForRead);
                    LinetypeTable linetypeTableTemplate = (LinetypeTable)tr2.GetObject(MyCommands.TemplateDatabase.LinetypeTableId, OpenMode.ForRead);

                    // Drawing-side tables are opened under the outer transaction tr. Throughout,
                    // each database's records are opened through that database's own transaction.
                    LayerTable ltDoc = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                    TextStyleTable tstDoc = (TextStyleTable)tr.GetObject(db.TextStyleTableId, OpenMode.ForRead);
                    LinetypeTable linetypeTableDoc = (LinetypeTable)tr.GetObject(db.LinetypeTableId, OpenMode.ForRead);

                    // Every linetype in the drawing must also exist by name in the template,
                    // except PHANTOM2. Names such as ByLayer or Continuous pass only if the
                    // template has them too.
                    foreach (ObjectId objId in linetypeTableDoc)
                    {
                        // Records are opened read-only, with erased records refused and
                        // locked-layer state ignored; the same two flags are used for every table
                        // record below.
                        LinetypeTableRecord ltrDoc = (LinetypeTableRecord)tr.GetObject(objId, OpenMode.ForRead, false, true);
                        string linetypeName = ltrDoc.Name;
                        // Brėžinyje nėra tipo įrašo apie phantom2 linijos tipą, bet vieną ir tą patį brėžinį Bricscad'e 
                        // ir AutoCad'e skirtingai skaito, reikalingos papildomos tam tikros kodo eilutės patikrai tikslinti
                        bool isPhantom2linetype = linetypeName == "PHANTOM2";
                        // A drawing linetype missing from the template gives one result of
                        // DataCheckTypes[0], with no objects attached.
                        if (!linetypeTableTemplate.Has(ltrDoc.Name) && !isPhantom2linetype)
                            checkResults.Add(new CheckDataResult()
                            {
                                Message = "Negalimas linijos tipas „" + ltrDoc.Name + "“",
                                MessageType = MyConstants.DataCheckTypes[0]
                            });
                    }
                    pm.MeterProgress();

                    // Text styles named Legend or Standard are never checked. Any other style must
                    // exist in the template and use the same font file name.
                    foreach (ObjectId objId in tstDoc)
                    {
                        TextStyleTableRecord tstrDoc = (TextStyleTableRecord)tr.GetObject(objId, OpenMode.ForRead, false, true);
                        // patikros neatliekamos, jei tekstinio stiliaus įrašas yra nurodytas kaip Standard arba Legend;
                        // prie Legend stiliaus papildomai nurodyta wt.shx, todėl reikia jo atmetimo
                        bool isIgnorinoterror = tstrDoc.Name == "Legend" || tstrDoc.Name == "Standard";
                        // Example: a style "Notes" that is absent from the template gives the
                        // missing-style result. If it is present but its FileName differs, such as
                        // "arial.ttf" against "times.ttf", the font result names both files.
                        if (!tstTemplate.Has(tstrDoc.Name) && !isIgnorinoterror)
                            checkResults.Add(new CheckDataResult()
                            {
                                Message = "Negalimas teksto stilius „" + tstrDoc.Name + "“",
                                MessageType = MyConstants.DataCheckTypes[0]
                            });
                        else if (!isIgnorinoterror)
                        {
                            // The template record is looked up by the drawing style's name and
                            // opened through tr2, because it belongs to the template database.
                            TextStyleTableRecord tstrTemplate = (TextStyleTableRecord)tr2.GetObject(tstTemplate[tstrDoc.Name], OpenMode.ForRead);
                            // This is a plain, case-sensitive string comparison, so "Times.ttf"
                            // and "times.ttf" count as different fonts.
                            if (tstrTemplate.FileName != tstrDoc.FileName)
                                checkResults.Add(new CheckDataResult()
                                {
                                    Message = "Teksto stiliaus „" + tstrDoc.Name + "“ šriftas yra „" + tstrDoc.FileName +
                                    "“, o turi būti „" + tstrTemplate.FileName + "“",
                                    MessageType = MyConstants.DataCheckTypes[0]
                                });
                        }
                    }
                    pm.MeterProgress();

                    // Every layer, including layers that hold no entities, must exist by name in
                    // the template.
                    foreach (ObjectId ltDocLayerId in ltDoc)
                    {
                        LayerTableRecord ltDocRecord = (LayerTableRecord)tr.GetObject(ltDocLayerId, OpenMode.ForRead, false, true);
                        string layerName = ltDocRecord.Name;
                        if (!ltTemplate.Has(layerName))
                            checkResults.Add(new CheckDataResult()
                            {
                                Message = "Negalimas sluoksnis „" + layerName + "“",
                                MessageType = MyConstants.DataCheckTypes[0]
                            });
                    }
                    pm.MeterProgress();

                    // Block names starting with "*" are exempt; these include the model and paper
                    // space records and anonymous blocks. Every other block definition must exist
                    // in the template.
                    foreach (ObjectId objId in btDoc)
                    {
                        BlockTableRecord btrDoc = (BlockTableRecord)tr.GetObject(objId, OpenMode.ForRead, false, true);
                        string blokoPavadinimas = btrDoc.Name;
                        if (!btTemplate.Has(blokoPavadinimas) && !(blokoPavadinimas.Substring(0, 1) == "*"))
                            checkResults.Add(new CheckDataResult()
                            {
                                Message = "Negalimas blokas „" + btrDoc.Name + "“",
                                MessageType = MyConstants.DataCheckTypes[0]
                            });
                    }
                    // Committing closes the template transaction. It only read data, so nothing in
                    // the template changes.
                    tr2.Commit();
                }

                pm.MeterProgress();
                // pradedama brėžinio objektų patikra, pirma surenkame linijinius ar plotinius objektus,
                // kurie susieti su ID taškais
                var lineObjects = map.LineObjects;
                
                // Each object in model space goes through the code lookup. Depending on the
                // outcome, it then runs through the layer, geometry, attribute, property and
                // topology checks, and each failed check adds its own result.
                foreach (ObjectId id in msDoc)
                {
                    visosObjektuKiekis += 1;
                    // Model space holds only entities, so this cast holds for each id here.
                    Entity ent = (Entity)tr.GetObject(id, OpenMode.ForRead);

                    string objLinetype = ent.Linetype;
                    string objLayer = ent.Layer;
                    // Nustatomas graficinio objekto klasės pavadinimas
                    string objClass = id.ObjectClass.DxfName;

                    // Graficinio objekto klasės pavadinimas nustato, kokio tipo objekto patikrą atliksime:
                    // blokas (jis gali būti EO arba ne EO) ar kitas grafinis objektas (visada kitas)
                    bool isGraphicEntity = objClass == "INSERT";

                    // prielaida, jog objektas EO nepriklausantis nuo jo tipo
                    bool objektasPriklausoEOsarasui = true;
                    // This flag stays true unless the code is rejected for the chosen check type.
                    // When it is false, the layer, geometry and text tests are skipped.
                    bool apieObjektaMetc = true;
                    // This marks a block reference whose code is in the ID-point list. Such
                    // entities skip the property and topology checks further down.
                    bool isIDpoint = false;
                    // Holds the code of the entity's EO row. It stays empty when no row is found.
                    string kniaustoEOkodas = "";

                    // pirma atliekama patikra, ar objektas nepriklausantis EO
                    SkaiTopasDataSet.TIO_Row objektoEO = ent.GetTIOrow(tr);

                    // patikra atliekama tik EO priklausantiems objektams
                    if (objektoEO != null)
                    {
                        // An entity counts as listed only if its row has at least one
                        // SavybiuSarasas entry. With zero entries, the layer and geometry tests
                        // still run, but the attribute, property and topology checks are skipped.
                        objektasPriklausoEOsarasui = objektoEO.SavybiuSarasas.Count > 0;
                        kniaustoEOkodas = objektoEO.Kodas;

                        // Only the two topo check types have a blocked-code list. VisiObjektai has
                        // no case here, so any code passes this step.
                        switch (checkDataType)
                        {
                            case CheckDataTypes.TopoPilnasTurinys:
                                // A code in the full-content exclusion list gives one result for
                                // this entity and turns off all further checks for it.
                                if (MyCommands.DataSet.TIO.CodesNotBelongingTopoPilnasTurinys.Contains(kniaustoEOkodas))
                                {
                                    var cdr = new CheckDataResult()
                                    {
                                        Message = "Tikėtina, kad EO „" + kniaustoEOkodas + "“ negalimas",
                                        MessageType = MyConstants.DataCheckTypes[1]
                                    };
                                    cdr.Objects.Add(id);
                                    checkResults.Add(cdr);
                                    objektasPriklausoEOsarasui = false;
                                    apieObjektaMetc = false;
                                }
                                break;
                            case CheckDataTypes.TopoBazinisTurinys:
                                // This works like the full-content case but uses the base-content
                                // exclusion list and a firmer message; the entity is again
                                // excluded from all later checks.
                                if (MyCommands.DataSet.TIO.CodesNotBelongingTopoBazinisTurinys.Contains(kniaustoEOkodas))
                                {
                                    var cdr = new CheckDataResult()
                                    {
                                        Message = "Negalimas EO „" + kniaustoEOkodas + "“",
                                        MessageType = MyConstants.DataCheckTypes[1]
                                    };
                                    cdr.Objects.Add(id);
                                    checkResults.Add(cdr);
                                    objektasPriklausoEOsarasui = false;
                                    apieObjektaMetc = false;
                                }
                                break;
                        }
                        if (apieObjektaMetc)
                        {
                            // The non-short-circuit & evaluates both sides. The result is true
                            // only for an INSERT whose code is in the ID-point list.
                            isIDpoint = (MyCommands.DataSet.TIO.IdPointNamesList.Contains(kniaustoEOkodas) & isGraphicEntity);
                            // Layer and linetype names must both equal the EO code exactly. For
                            // example, code "K" on layer "K" with linetype "ByLayer" is reported
                            // for its linetype only.
                            bool netinkamasSluoksnis = objLayer != kniaustoEOkodas;
                            bool netinkamasLinijosTipas = objLinetype != kniaustoEOkodas;
                            bool netinkamasIlgis = false;
                            bool isPolylineNotClosed = false;
                            bool netinkamasTekstoStilius = false;
                            string teksto_stilius_iraso_pavadinimas = "";
                            bool isTextNotAllowed = false;
                            bool isPolylineNotAllowed = false;
                            // The message starts with the code, and each failed test appends one
                            // phrase. It is reported only if at least one flag below is set.
                            string irasoKlaidos = "Netinkamos EO „" + kniaustoEOkodas + "“ savybės: ";

                            // Lightweight polylines and multilines share the length and closure
                            // tests. A multiline is first turned into a Polyline by ToPolyline, so
                            // both tests run on the same type.
                            if (objClass == "LWPOLYLINE" | objClass == "MLINE")
                            {
                                // A polyline or multiline is flagged when its code's geometric
                                // element is a point, text or area.
                                if (objektoEO.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.Taskas ||
                                    objektoEO.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.Tekstas ||
                                    objektoEO.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.Plotas)
                                    isPolylineNotAllowed = true;

                                Polyline iLinijinisObjekta;
                                if (objClass == "LWPOLYLINE")
                                {
                                    iLinijinisObjekta = (Polyline)ent;
                                }
                                else
                                {
                                    Mline objMline = (Mline)ent;
                                    iLinijinisObjekta = objMline.ToPolyline();
                                }

                                // A length below MyConstants.MinLineObjectLenght sets the length
                                // flag, whatever the code.
                                if (MyConstants.MinLineObjectLenght > iLinijinisObjekta.Length)
                                    netinkamasIlgis = true;

                                // Code "2810" also requires a closed shape; an open polyline, or
                                // an open converted multiline, sets the closure flag.
                                if (kniaustoEOkodas == "2810" && !iLinijinisObjekta.Closed)
                                    isPolylineNotClosed = true;
                            }
                            else if (objClass == "TEXT")
                            {
                                // Single-line TEXT must use the style named "Times New Roman". Its
                                // code's geometric element must also be one of the four kinds that
                                // include text, otherwise the text flag is set. Other classes,
                                // such as HATCH or INSERT, get only the layer and linetype tests
                                // in this block.
                                DBText tekstoObjektas = (DBText)ent;
                                teksto_stilius_iraso_pavadinimas = tekstoObjektas.TextStyleName;
                                netinkamasTekstoStilius = teksto_stilius_iraso_pavadinimas != "Times New Roman";
                                if (objektoEO.Geometrinis_elementas != SkaiTopasDataSet.GeometrinisElementas.Tekstas &&
                                    objektoEO.Geometrinis_elementas != SkaiTopasDataSet.GeometrinisElementas.PolilinijaTekstas &&
                                    objektoEO.Geometrinis_elementas != SkaiTopasDataSet.GeometrinisElementas.TaskasPolilinijaTekstas &&
                                    objektoEO.Geometrinis_elementas != SkaiTopasDataSet.GeometrinisElementas.TaskasPolilinijaTekstasLentele)
                                    isTextNotAllowed = true;
                            }
                            // Inserting at the current Length appends to the end, so phrases
                            // appear in the order of these tests. Example: wrong layer "A" plus
                            // wrong text style "B" gives the header, then the layer phrase, then
                            // the text style phrase.
                            if (netinkamasSluoksnis)
                                irasoKlaidos = irasoKlaidos.Insert(irasoKlaidos.Length, "sluoksnis „" + objLayer + "“; ");
                            if (netinkamasLinijosTipas)
                                irasoKlaidos = irasoKlaidos.Insert(irasoKlaidos.Length, "linijos tipas „" + objLinetype + "“; ");
                            if (netinkamasIlgis)
                                irasoKlaidos = irasoKlaidos.Insert(irasoKlaidos.Length, "ilgis < " + "0.02" + " m; ");
                            if (netinkamasTekstoStilius)
                                irasoKlaidos = irasoKlaidos.Insert(irasoKlaidos.Length, "teksto stilius „" + teksto_stilius_iraso_pavadinimas + "“; ");
                            if (isTextNotAllowed)
                                irasoKlaidos = irasoKlaidos.Insert(irasoKlaidos.Length, "negali būti tekstas; ");
                            if (isPolylineNotClosed)
                                irasoKlaidos = irasoKlaidos.Insert(irasoKlaidos.Length, "polilinija turi būti uždara; ");
                            if (isPolylineNotAllowed)
                                irasoKlaidos = irasoKlaidos.Insert(irasoKlaidos.Length, " negali būti polilinija; ");
                            // Any set flag yields a single result for this entity carrying all its
                            // phrases. The entity is then excluded from the attribute, property
                            // and topology checks.
                            if (netinkamasSluoksnis | netinkamasLinijosTipas | netinkamasIlgis | netinkamasTekstoStilius | isTextNotAllowed | isPolylineNotClosed | isPolylineNotAllowed)
                            {
                                var cdr = new CheckDataResult()
                                {
                                    Message = irasoKlaidos,
                                    MessageType = MyConstants.DataCheckTypes[1]
                                };
                                cdr.Objects.Add(id); checkResults.Add(cdr);
                                objektasPriklausoEOsarasui = false;
                            }
                        }
                    }
                    else
                    {
                        // An entity with no EO row at all gets one result naming its DXF class,
                        // layer and linetype, and no further check.
                        var cdr = new CheckDataResult()
                        {
                            Message = "Netinkamas EO „" + objClass + "“, kurio sluoksnis " +
                            "„" + objLayer + "“" + " ir linijos tipas „" + objLinetype + "“",
                            MessageType = MyConstants.DataCheckTypes[1]
                        };
                        cdr.Objects.Add(id);
                        checkResults.Add(cdr);
                        objektasPriklausoEOsarasui = false;
                    }

                    // Only entities that still count as listed reach the attribute, property and
                    // topology checks.
                    if (objektasPriklausoEOsarasui == true)
                    {
                        if (isGraphicEntity)
                        {
                            string atkartojimoKlaidos = "";
                            // For block references, attribute tags are compared with the row's
                            // SavybiuSarasas in both directions, and each direction can give its
                            // own result.
                            BlockReference blr = (BlockReference)ent;

                            // patikrai naudojamas bloko atributų kolekcijoje perteklinis atributas brėžinyje, 
                            // generuojantis klaidos pranešimą vartotojui, su žinute apie priežastį
                            Dictionary<string, string> blkAtributuKolek = blr.GetAllAttribRefValues(tr);
                            // Tags on the block that are missing from SavybiuSarasas are surplus;
                            // the first opens the message and the rest are joined with ", ".
                            // Example: with the list {A, B} and block tags {B, C}, "C" is surplus
                            // here, and the loop below reports "A" as missing.
                            foreach (var key in blkAtributuKolek.Keys)
                            {
                                if (!objektoEO.SavybiuSarasas.Contains(key))
                                {
                                    if (atkartojimoKlaidos.Length == 0)
                                    {
                                        atkartojimoKlaidos = "Pertekliniai bloko „" + kniaustoEOkodas + "“ atributai: „" + key + "“";
                                    }
                                    else
                                        atkartojimoKlaidos = atkartojimoKlaidos + ", " + key;
                                }
                            }
                            // A period closes the list. Surplus and missing tags become two
                            // separate DataCheckTypes[2] results for the same entity.
                            if (atkartojimoKlaidos.Length > 0)
                            {
                                atkartojimoKlaidos += ".";
                                var cdr = new CheckDataResult()
                                {
                                    Message = atkartojimoKlaidos,
                                    MessageType = MyConstants.DataCheckTypes[2]
                                };
                                cdr.Objects.Add(id);
                                checkResults.Add(cdr);
                            }

                            // patikrai naudojamas bloko atributų sąrašas, remiantis šablonu, generuojantis klaidos pranešimą vartotojui, 
                            // jei kuriame nors atribute turi trūkti kurio nors blokui skirto atributo
                            atkartojimoKlaidos = "";
                            // Each listed attribute absent from the block's tags is reported as
                            // missing, with the same message pattern as the surplus check.
                            foreach (var atributas in objektoEO.SavybiuSarasas)
                            {
                                if (!blkAtributuKolek.ContainsKey(atributas))
                                {
                                    if (atkartojimoKlaidos.Length == 0)
                                    {
                                        atkartojimoKlaidos = "Trūkstami bloko „" + kniaustoEOkodas + "“ atributai: „" + atributas + "“";
                                    }
                                    else
                                        atkartojimoKlaidos = atkartojimoKlaidos + ", " + atributas;
                                }
                            }
                            if (atkartojimoKlaidos.Length > 0)
                            {
                                atkartojimoKlaidos += ".";
                                var cdr = new CheckDataResult()
                                {
                                    Message = atkartojimoKlaidos,
                                    MessageType = MyConstants.DataCheckTypes[2]
                                };
                                cdr.Objects.Add(id);
                                checkResults.Add(cdr);
                            }

                            // patikrai naudojama dangčių ir jungčių sąsajų atmintinė, sudaryta map objekte kiekvieno brėžinio kiekvienai patikrai
                            if (objektoEO.IsKortele is true)
                            {
                                // Only rows whose IsKortele is true reach this point. The link
                                // GUID read from the reference is checked against the map, which
                                // lives for this whole run, and a match gives a DataCheckTypes[4]
                                // result.
                                atkartojimoKlaidos = "";
                                string dgstrGUID = blr.GetLinkGuidGKTR2020(tr);

                                if (map.HasSameCardLinkGuid(dgstrGUID))
                                {
                                    atkartojimoKlaidos = "EO " + "„" + kniaustoEOkodas + "" + "“" + " dubliuoja dangčio ir / arba jungties taškų sąsają";

                                    var cdr = new CheckDataResult()
                                    {
                                        Message = atkartojimoKlaidos,
                                        MessageType = MyConstants.DataCheckTypes[4]
                                    };
                                    cdr.Objects.Add(id);
                                    checkResults.Add(cdr);
                                }
                            }
                        } 

                        // This runs for everything except ID-point blocks. TIOentity gathers the
                        // entity's stored values and its ID points, and it receives the shared map
                        // by ref.
                        if (isIDpoint == false)
                        {
                            TIOentity geom = new TIOentity(id, tr, ref map, objektoEO, true);
                            // These are the ID points found for this entity; their count and
                            // positions drive the topology checks below.
                            var tasku_ids = geom.IdPoints2020;
                            string nesavybes = "";
                            // tikrinamos visos savybės, kurios yra rašomos EO numeriu sukurtame įraše
                            foreach (var row in objektoEO.Savybes)
                            {
                                var savybesPavadinimas = row.Pavadinimas;

                                // Each value is looked up by property name in the entity's
                                // collected values. The row's ReiksmeYraTeisinga decides whether
                                // it is valid and supplies the error text.
                                var savybesReiksme = geom.XDATAValueCollection[savybesPavadinimas];
                                var isValid = row.ReiksmeYraTeisinga(savybesReiksme, out string savybesKlaida);
                                if (isValid == false)
                                {    
                                    // The first failure opens the message with the code, and later
                                    // ones are joined with "; ".
                                    if (nesavybes.Length == 0)
                                        nesavybes = "EO „" + kniaustoEOkodas + "“ " + savybesKlaida;
                                    else
                                        nesavybes = nesavybes + "; " + savybesKlaida;
                                }
                            }
                            if (nesavybes.Length > 0)
                            {
                                nesavybes += ".";
                                var cdr = new CheckDataResult()
                                {
                                    Message = nesavybes,
                                    MessageType = MyConstants.DataCheckTypes[3]
                                };
                                cdr.Objects.Add(id);
                                checkResults.Add(cdr);
                            }
                            else
                            {
                                // The cross-field test IsValidData runs only when every single
                                // property passed, so these two steps give an entity at most one
                                // DataCheckTypes[3] result.
                                string nepasitvirtino = "";
                                var teisinga = MyCommands.DataSet.DuomenuTikrinimas.IsValidData(kniaustoEOkodas, geom.XDATAValueCollection, out string nepasitvirtino_msg);
                                if (teisinga == false)
                                {
                                    nepasitvirtino = "EO „" + kniaustoEOkodas + "“ " + nepasitvirtino_msg;
                                }
                                if (nepasitvirtino.Length > 0)
                                {
                                    var cdr = new CheckDataResult()
                                    {
                                        Message = nepasitvirtino,
                                        MessageType = MyConstants.DataCheckTypes[3]
                                    };
                                    cdr.Objects.Add(id);
                                    checkResults.Add(cdr);
                                }
                            }

                            // Topology checks apply only to entities other than block references.
                            if (isGraphicEntity == false)
                            {
                                string topologijosKlaida = "";

                                // patikrinamas EO ID taškų kiekis
                                if (tasku_ids.Count != 1)
                                {
                                    // Exactly one ID point is required. Example: two points give a
                                    // count of 2, and the result selects the entity and both
                                    // points. Zero points give a result that selects the entity
                                    // alone.
                                    topologijosKlaida = "Netinkamas EO „" + kniaustoEOkodas + "“ ID taškų kiekis: " + tasku_ids.Count.ToString() + " vnt.";

                                    var cdr = new CheckDataResult()
                                    {
                                        Message = topologijosKlaida,
                                        MessageType = MyConstants.DataCheckTypes[4]
                                    };
                                    cdr.Objects.Add(id);
                                    foreach (var tsk in tasku_ids)
                                    {
                                        cdr.Objects.Add(tsk.ObjectId);
                                    }
                                    checkResults.Add(cdr);
                                }

                                // The first collection gathers ID points that are not on or inside
                                // this entity. The second gathers other same-code objects that a
                                // point touches, plus those points.
                                string topologijosKlaidaTaskas = "";
                                string klaidosPolinijuoseIDTasku = "";
                                var susijusiuObjektuIDkarkasas = new ObjectIdCollection();
                                var susijusiuObjektuIDonlyID = new ObjectIdCollection();

                                // surenkami visi to paties EO kodo objektai, su kuriais tikrinamas kiekvienas ID taškas
                                var visiTokioPatiesEOobjektai = lineObjects[kniaustoEOkodas];
                                foreach (var idptOBJ in tasku_ids)
                                {
                                    // Each ID point is a block reference, and its insertion
                                    // Position is the coordinate tested.
                                    var idptTSK = (BlockReference)tr.GetObject(idptOBJ.ObjectId, OpenMode.ForRead);
                                    var taskoKoordinates = idptTSK.Position;

                                    // Polylines and multilines test whether the point lies on the
                                    // line within TopologyTolerance. Hatches test containment with
                                    // IDpointTolerance. Other classes skip this test.
                                    switch (objClass)
                                    {
                                        case "LWPOLYLINE":
                                            var plnKoordinates = (Polyline)ent;
                                            // iš pradžių analizuojama, ar ID taškas yra ant paties tikrinamo objekto
                                            if (!taskoKoordinates.IsOnPolyline(plnKoordinates, MyConstants.TopologyTolerance))
                                            {
                                                susijusiuObjektuIDkarkasas.Add(idptOBJ.ObjectId);
                                                // The message is set once; further misplaced points
                                                // only add their ids.
                                                if (topologijosKlaidaTaskas.Length == 0)
                                                        topologijosKlaidaTaskas = "EO „" + kniaustoEOkodas + "“ ID taškas(-ai) nesiliečia su juo";
                                            }
                                            break;
                                        case "MLINE":
                                            var plnKoordinates2 = (Mline)ent;
                                            if (!taskoKoordinates.IsOnMultiLine(plnKoordinates2, MyConstants.TopologyTolerance))
                                            {
                                                susijusiuObjektuIDkarkasas.Add(idptOBJ.ObjectId);
                                                if (topologijosKlaidaTaskas.Length == 0)
                                                    topologijosKlaidaTaskas = "EO „" + kniaustoEOkodas + "“ ID taškas(-ai) nesiliečia su juo";
                                            }
                                            break;
                                        case "HATCH":
                                            Hatch htc = (Hatch)ent;
                                            if (!taskoKoordinates.IsOnHatch(htc, MyConstants.IDpointTolerance))
                                            {
                                                susijusiuObjektuIDkarkasas.Add(idptOBJ.ObjectId);
                                                if (topologijosKlaidaTaskas.Length == 0)
                                                    topologijosKlaidaTaskas = "EO „" + kniaustoEOkodas + "“ ID taškas(-ai) nėra jo viduje";
                                            }
                                            break;
                                    }

                                    // tikrinama, ar taškas nėra susietas su kitu tokio pačio kodo objektu
                                    foreach (ObjectId entEOid in visiTokioPatiesEOobjektai)
                                    {
                                        // The entity being checked is skipped. Among same-code
                                        // objects, only LWPOLYLINE and MLINE are tested; any other
                                        // class hits default and moves on to the next id.
                                        if (id != entEOid)
                                        {
                                            // tikrinamas tik toks polilinijinis objektas, kuris nėra tas pats, kurio dabar aptinkamas ID taškas
                                            switch(entEOid.ObjectClass.DxfName)
                                            {
                                                case "LWPOLYLINE":
                                                    Polyline plnKrds = (Polyline)tr.GetObject(entEOid, OpenMode.ForRead);
                                                    if (taskoKoordinates.IsOnPolyline(plnKrds, MyConstants.TopologyTolerance))
                                                    {
                                                        susijusiuObjektuIDonlyID.Add(entEOid);
                                                        if (klaidosPolinijuoseIDTasku.Length == 0)
                                                            klaidosPolinijuoseIDTasku = "ID taškas „" + kniaustoEOkodas + "“ liečiasi su kitais to paties kodo EO";
                                                    }
                                                    break;
                                                case "MLINE":
                                                    Mline plnKrds2 = (Mline)tr.GetObject(entEOid, OpenMode.ForRead);
                                                    if (taskoKoordinates.IsOnMultiLine(plnKrds2, MyConstants.TopologyTolerance))
                                                    {
                                                        susijusiuObjektuIDonlyID.Add(entEOid);
                                                        if (klaidosPolinijuoseIDTasku.Length == 0)
                                                            klaidosPolinijuoseIDTasku = "ID taškas „" + kniaustoEOkodas + "“ liečiasi su kitais to paties kodo EO";
                                                    }
                                                    break;
                                                default:
                                                    continue;
                                            }
                                        }
                                    }

                                    // Once any touching object is in the collection, the current
                                    // ID point is added as well, so the result selects points
                                    // along with the objects they touch.
                                    if (susijusiuObjektuIDonlyID.Count > 0)
                                        susijusiuObjektuIDonlyID.Add(idptOBJ.ObjectId);
                                }
                                
                                if (topologijosKlaidaTaskas.Length > 0)
                                {
                                    var cdr = new CheckDataResult()
                                    {
                                        Message = topologijosKlaidaTaskas,
                                        MessageType = MyConstants.DataCheckTypes[4]
                                    };
                                    // The checked entity is appended last, and the whole
                                    // collection replaces the result's Objects, so the result
                                    // selects the entity and its misplaced points together.
                                    susijusiuObjektuIDkarkasas.Add(id);
                                    cdr.Objects = susijusiuObjektuIDkarkasas;
                                    checkResults.Add(cdr);
                                }
                                if (klaidosPolinijuoseIDTasku.Length > 0)
                                {
                                    var cdr = new CheckDataResult()
                                    {
                                        Message = klaidosPolinijuoseIDTasku,
                                        MessageType = MyConstants.DataCheckTypes[4]
                                    };
                                    // This result selects only the other same-code objects and the
                                    // points; the checked entity itself is not in this collection.
                                    cdr.Objects = susijusiuObjektuIDonlyID;
                                    checkResults.Add(cdr);
                                }
                            }
                        }
                    }
                }
            // vienos transakcijos pabaiga
            tr.Commit();
            }
            pm.MeterProgress();

            // After the walk, every point still held in the map's GKTR2020IdPoints is reported as
            // its own result, all under this one shared message.
            string klaidosC1tasku = "ID taškas netinkamas plano turiniui arba nesusietas su jokiu EO";
            var ptsC1 = map.GKTR2020IdPoints;
            
            foreach (var gktrid in ptsC1.Keys)
            {
                // Points are grouped under keys, and each point in each group gives one
                // DataCheckTypes[4] result selecting only that point.
                foreach (var ccl in ptsC1[gktrid])
                {
                    var cdr = new CheckDataResult()
                    {
                        Message = klaidosC1tasku,
                        MessageType = MyConstants.DataCheckTypes[4]
                    };
                    cdr.Objects.Add(ccl.ObjectId);
                    checkResults.Add(cdr);
                }
            }

            // Stop the progress meter
            pm.Stop();
            pm.Dispose();

            // The dialog receives the same ObservableCollection, so it lists every result gathered
            // above.
            Dlg_CheckData dlg = new Dlg_CheckData(checkResults);

            // The title names the check type chosen at the prompt.
            switch (checkDataType)
            {
                case CheckDataTypes.TopoPilnasTurinys:
                    dlg.Title = "Duomenų patikros „" + "Topografinis planas – pilnas turinys" + "“ rezultatai";
                    break;
                case CheckDataTypes.VisiObjektai:
                    dlg.Title = "Duomenų patikros „" + "Visi objektai" + "“ rezultatai";
                    break;
                case CheckDataTypes.TopoBazinisTurinys:
                    dlg.Title = "Duomenų patikros „" + "Topografinis planas – bazinis turinys" + "“ rezultatai";
                    break;
                case CheckDataTypes.TopoBazinisTurinysAuksciai:
                    dlg.Title = "Duomenų patikros „" + "Topografinis planas – bazinis turinys ir aukščio taškai" + "“ rezultatai";
                    break;
            }

            // The dialog is shown modeless and owned by the application's main window, so the user
            // can keep working in the drawing while the results stay open.
            Acap.ShowModelessWindow(Acap.MainWindow.Handle, dlg, true);
        }
    }
}
