/*
 * Extension methods on a drawing Database that store small settings in the named object
 * dictionary, copy blocks, linetypes, multiline styles and layouts from a template drawing, build
 * a text style and a table style, save and restore current-drawing and hatch settings, and create
 * or configure layers and linetypes. Most methods take the caller's open Transaction and work
 * inside it, so the caller must commit it for the changes to last. Template copies read from a
 * second database, either passed in or taken from the shared MyCommands.TemplateDatabase. They run
 * in a short transaction of their own and move records across with WblockCloneObjects.
 * GetSystemVariables and SetSystemVariables mirror each other, so a snapshot taken by the first
 * can be written back by the second.
 */
using Bricscad.ApplicationServices;
using Bricscad.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using Teigha.DatabaseServices;
using Teigha.Runtime;
using Teigha.Geometry;
using System.IO;
using System.Security.Cryptography;
using System.Windows;
using Microsoft.Win32;
using Teigha.Colors;
using Regula;
using Bricscad.Ribbon;
using Teigha.Windows;
using BricscadApp = Bricscad.ApplicationServices.Application;
using BricscadDb = Teigha.DatabaseServices;
using BricscadGi = Teigha.GraphicsInterface;
using BricscadGs = Teigha.GraphicsSystem;
using BricscadGeo = Teigha.Geometry;
using BricscadRtm = Teigha.Runtime;
using BricscadUi = Bricscad.ApplicationServices;
using Label = Bricscad.Ribbon.Label;
using MenuItem = System.Windows.Controls.MenuItem;

using SkaiTopas;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json.Serialization;
using MimeKit;
using Newtonsoft.Json;
using Application = Bricscad.ApplicationServices.Application;
using Color = Teigha.Colors.Color;
using Document = Bricscad.ApplicationServices.Document;
using Element = Teigha.DatabaseServices.Element;
using MText = Teigha.DatabaseServices.MText;
using Polyline = Teigha.DatabaseServices.Polyline;
using Settings = SkaiTopas.Properties.Settings;
using SystemException = Teigha.Runtime.SystemException;
using TableStyle = Teigha.DatabaseServices.TableStyle;
using Windows = Bricscad.Windows.Windows;

[assembly: ExtensionApplication(typeof(MyCommands))]
[assembly: CommandClass(typeof(MyCommands))]
namespace SkaiTopas
{
    public static partial class MyExtensions
    {
        /// <summary>
        /// WriteDataToNOD writes data to an Xrecord objects(s) that store them in a Named Object Dictionary (NOD)
        /// </summary>
        /// <remarks>The data is overwritten; if the dictionary doesn't exist, it is created. 
        /// </remarks>
        /// <param name="db">An active database.</param>
        /// <param name="acTrans">An active transaction.</param>
        /// <param name="dicName">The name of the dictionary where the data will be stored.</param>
        /// <param name="data">A list containing the data to be stored.</param>
        public static void WriteDataToNOD(this Database db, Transaction acTrans, string dicName, List<string> data)
        {
            // Check to see if the dictionary exists
            Xrecord Xrec;
            // The dictionary is opened for write up front because a new entry may have to be added
            // below. An existing entry under dicName must be an Xrecord, or the cast in the first
            // branch throws.
            DBDictionary NOD = (DBDictionary)acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite, false);
            // Each string becomes one DxfCode.Text value, in list order. An empty list gives an
            // empty array and an empty result buffer, which clears any data stored before.
            TypedValue[] arrayTV = new TypedValue[data.Count];
            // The counter starts at -1 and is raised before each use, so the strings fill indexes
            // 0 to Count-1.
            int i = -1;
            foreach(string s in data)
            {
                i++;
                arrayTV.SetValue(new TypedValue((int)DxfCode.Text, s), i);
            }

            // Existing entry: its whole data is replaced, not appended to. Writing ["A","B"] over
            // a stored ["X","Y","Z"] leaves exactly ["A","B"].
            if (NOD.Contains(dicName))
            {
                Xrec = (Xrecord)acTrans.GetObject(NOD.GetAt(dicName), OpenMode.ForWrite, false);
                Xrec.Data = new ResultBuffer(arrayTV);
            }
            else // if not, make one
            {
                // Missing entry: a new Xrecord is added under dicName and registered with the
                // caller's transaction, so it is saved only when that transaction commits.
                Xrec = new Xrecord();
                Xrec.Data = new ResultBuffer(arrayTV);
                NOD.SetAt(dicName, Xrec);
                acTrans.AddNewlyCreatedDBObject(Xrec, true);
            }
        }

        /// <summary>
        /// ReadDataFromNOD reads data from an Xrecord object stored in a Named Object Dictionary (NOD)
        /// </summary>
        /// <remarks>If the dictionary doesn't exist, an empty list is returned. 
        /// </remarks>
        /// <param name="db">An active database.</param>
        /// <param name="acTrans">An active transaction.</param>
        /// <param name="dicName">The name of the dictionary where the data is stored.</param>
        /// <returns>A list containing the stored data.</returns>
        public static List<string> ReadDataFromNOD(this Database db, Transaction acTrans, string dicName)
        {
            // Check to see if the dictionary exists
            List<string> res = new List<string>();            
            // If the name is absent the method returns an empty list and changes nothing. It does
            // not create the entry, unlike GetIdBlockRefScale.
            DBDictionary NOD = (DBDictionary)acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite, false);
            if (NOD.Contains(dicName))
            {
                Xrecord Xrec = (Xrecord)acTrans.GetObject(NOD.GetAt(dicName), OpenMode.ForRead, false);
                if (Xrec.Data != null)
                {                    
                    // Each stored value is turned back into text with ToString, whatever its type.
                    // Data written by WriteDataToNOD comes back as the same strings in the same
                    // order, and an integer entry comes back as its decimal text.
                    TypedValue[] arrayTV = Xrec.Data.AsArray();
                    foreach(var item in arrayTV)
                    {
                        res.Add(item.Value.ToString());
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// The settings go to system variables through the application, not through db, so they
        /// apply to the drawing the application has active. Spacing is used for both X and Y, so
        /// the snap grid is always square.
        /// </summary>
        public static void SetSnap(this Database db, double Spacing, bool On)
        {
            // SNAPMODE takes 1 for on and 0 for off, so the bool is turned into that integer.
            Int32 IntVal = 0;
            if (On) IntVal = 1;

            // The snap base is reset to the origin so that grid points fall on whole multiples of
            // Spacing from 0,0.
            Bricscad.ApplicationServices.Application.SetSystemVariable("SNAPBASE", new Point2d(0, 0));
            Bricscad.ApplicationServices.Application.SetSystemVariable("SNAPMODE", IntVal);
            // SNAPSTYL 0 picks rectangular snap and SNAPTYPE 0 picks grid snap rather than polar
            // snap.
            Bricscad.ApplicationServices.Application.SetSystemVariable("SNAPSTYL", 0);
            Bricscad.ApplicationServices.Application.SetSystemVariable("SNAPTYPE", 0);
            Bricscad.ApplicationServices.Application.SetSystemVariable("SNAPUNIT", new Point2d(Spacing, Spacing));
        }

        /// <summary>
        /// Reads the integer stored under SKAITOP2_IDBLKREFSCALE, with 100 as the default. Reading
        /// has a side effect: when the entry is missing it is created holding 100 inside the
        /// caller's transaction, so the caller must be able to write.
        /// </summary>
        public static int GetIdBlockRefScale(this Database db, Transaction acTrans)
        {
            // The default stays in place when the entry exists but holds no data. In that case the
            // entry is not rewritten.
            int res = 100;
            DBDictionary NOD = (DBDictionary)acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead, false);

            if (NOD.Contains("SKAITOP2_IDBLKREFSCALE"))
            {
                Xrecord Xrec = (Xrecord)acTrans.GetObject(NOD.GetAt("SKAITOP2_IDBLKREFSCALE"), OpenMode.ForRead, false);
                if (Xrec.Data != null)
                {
                    TypedValue[] arrayTV = Xrec.Data.AsArray();
                    // Only the first value is read and it is unboxed as int, so the stored value
                    // must be an Int32. Entries written by this method or by SaveIdBlockRefScale
                    // meet that rule.
                    res = (int)arrayTV[0].Value;
                }
            }
            else
            {
                // The dictionary was opened for read, so it has to be upgraded before SetAt can
                // add the new entry.
                NOD.UpgradeOpen();
                Xrecord Xrec = new Xrecord();
                Xrec.Data = new ResultBuffer(new TypedValue((int)DxfCode.Int32, res));
                NOD.SetAt("SKAITOP2_IDBLKREFSCALE", Xrec);
                acTrans.AddNewlyCreatedDBObject(Xrec, true);
            }
            return res;
        }

        /// <summary>
        /// Stores value under the same key that GetIdBlockRefScale reads, replacing any earlier
        /// value. Saving 50 makes a later GetIdBlockRefScale return 50 instead of 100.
        /// </summary>
        public static void SaveIdBlockRefScale(this Database db, Transaction acTrans, int value)
        {
            DBDictionary NOD = (DBDictionary)acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite, false);

            if (NOD.Contains("SKAITOP2_IDBLKREFSCALE"))
            {
                Xrecord Xrec = (Xrecord)acTrans.GetObject(NOD.GetAt("SKAITOP2_IDBLKREFSCALE"), OpenMode.ForWrite, false);
                Xrec.Data = new ResultBuffer(new TypedValue((int)DxfCode.Int32, value));
            }
            else
            {
                Xrecord Xrec = new Xrecord();
                Xrec.Data = new ResultBuffer(new TypedValue((int)DxfCode.Int32, value));
                NOD.SetAt("SKAITOP2_IDBLKREFSCALE", Xrec);
                acTrans.AddNewlyCreatedDBObject(Xrec, true);
            }
        }

        /// <summary>
        /// Copies the named block definition from the shared template database into this drawing's
        /// block table. Replace cloning overwrites a same-named definition already in the drawing.
        /// If the template has no such block, nothing happens and no error is raised.
        /// </summary>
        public static void CopyReplaceBlockFromTemplateDatabase(this Database db, Transaction acTrans,
            string BlockName)
        {
            // BlockName = "Hydro_ElementPoint" - pavyzdys

            // Get the block table from the drawing
            BlockTable CurDBBlkTbl = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);

            // MyCommands.TemplateDatabase must already be loaded before this is called, because
            // the template transaction is started on it directly.
            Database TemplateDistDB = MyCommands.TemplateDatabase;

            // The template gets its own transaction because objects there can't be opened through
            // the drawing's transaction. The cloned records themselves land in db and belong to
            // whatever transaction the caller has open.
            using (Transaction DistAcTrans = TemplateDistDB.TransactionManager.StartTransaction())
            {
                // Get the block table from the drawing
                BlockTable TmpDBBlkTbl = (BlockTable)DistAcTrans.GetObject(
                    TemplateDistDB.BlockTableId, OpenMode.ForRead);

                if (TmpDBBlkTbl.Has(BlockName))
                {

                    ObjectIdCollection objIdColl = new ObjectIdCollection();
                    objIdColl.Add(TmpDBBlkTbl[BlockName]);
                    IdMapping iMap = new IdMapping();
                    // The drawing's block table is the owner the clones are attached to. The
                    // IdMapping is filled with source-to-clone pairs but is not read afterwards.
                    TemplateDistDB.WblockCloneObjects(objIdColl, CurDBBlkTbl.ObjectId, iMap, DuplicateRecordCloning.Replace, false);
                }

                // Committing is cheaper than aborting
                DistAcTrans.Commit();



            }
        }

        /// <summary>
        /// Same as the overload above, except the source is the TemplateDatabase argument rather
        /// than the shared template. The caller keeps ownership of that database, and this method
        /// neither closes nor disposes it.
        /// </summary>
        public static void CopyReplaceBlockFromTemplateDatabase(this Database db, Transaction acTrans,
            string BlockName, Database TemplateDatabase)
        {
            // BlockName = "Hydro_ElementPoint" - pavyzdys

            // Get the block table from the drawing
            BlockTable CurDBBlkTbl = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);

            Database TemplateDistDB = TemplateDatabase;

            using (Transaction DistAcTrans = TemplateDistDB.TransactionManager.StartTransaction())
            {
                // Get the block table from the drawing
                BlockTable TmpDBBlkTbl = (BlockTable)DistAcTrans.GetObject(
                    TemplateDistDB.BlockTableId, OpenMode.ForRead);

                if (TmpDBBlkTbl.Has(BlockName))
                {
                    ObjectIdCollection objIdColl = new ObjectIdCollection();
                    objIdColl.Add(TmpDBBlkTbl[BlockName]);
                    IdMapping iMap = new IdMapping();
                    TemplateDistDB.WblockCloneObjects(objIdColl, CurDBBlkTbl.ObjectId, iMap, DuplicateRecordCloning.Replace, false);
                }

                // Committing is cheaper than aborting
                DistAcTrans.Commit();
            }
        }

        /// <summary>
        /// Same copy-and-replace pattern as the block copies, applied to one linetype record. The
        /// destination owner is the drawing's linetype table, and a name missing from the template
        /// is skipped silently.
        /// </summary>
        public static void CopyReplaceLinetypeFromTemplateDatabase(this Database db, Transaction acTrans,
            string LinetypeName)
        {
            // Get the linetype table from the drawing
            LinetypeTable CurDBBlkTbl = (LinetypeTable)acTrans.GetObject(db.LinetypeTableId, OpenMode.ForRead);

            Database TemplateDistDB = MyCommands.TemplateDatabase;

            using (Transaction DistAcTrans = TemplateDistDB.TransactionManager.StartTransaction())
            {
                // Get the linetype table from the template drawing
                LinetypeTable TmpDBBlkTbl = (LinetypeTable)DistAcTrans.GetObject(
                    TemplateDistDB.LinetypeTableId, OpenMode.ForRead);

                if (TmpDBBlkTbl.Has(LinetypeName))
                {
                    ObjectIdCollection objIdColl = new ObjectIdCollection();
                    objIdColl.Add(TmpDBBlkTbl[LinetypeName]);
                    IdMapping iMap = new IdMapping();
                    TemplateDistDB.WblockCloneObjects(objIdColl, CurDBBlkTbl.ObjectId, iMap, DuplicateRecordCloning.Replace, false);
                }

                // Committing is cheaper than aborting
                DistAcTrans.Commit();
            }
        }

        /// <summary>
        /// Grąžina multiline stiliaus ObjectId. Jei tokio stiliaus nėra, grąžinamas ObjectId.Null.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="acTrans"></param>
        /// <param name="MultiLineStyle"></param>
        /// <returns></returns>
        public static ObjectId GetMlineStyle(this Database db, Transaction acTrans, string MultiLineStyle)
        {
            // Multiline styles are not kept in a symbol table. They live in the ACAD_MLINESTYLE
            // dictionary inside the named object dictionary, so the lookup goes through two
            // dictionaries.
            DBDictionary mldict = (DBDictionary)acTrans.GetObject
                      (db.NamedObjectsDictionaryId, OpenMode.ForRead);
            DBDictionary mlstyledict = (DBDictionary)acTrans.GetObject
                                            (mldict.GetAt("ACAD_MLINESTYLE"), OpenMode.ForRead);

            // Returns ObjectId.Null when the name is absent, so callers can test for a missing
            // style without catching an exception.
            if (mlstyledict.Contains(MultiLineStyle)) return mlstyledict.GetAt(MultiLineStyle);
            else return ObjectId.Null;

        }

        /// <summary>
        /// Copies a multiline style from the shared template into the drawing's ACAD_MLINESTYLE
        /// dictionary and then makes it the current style. The steps run in this order so that the
        /// final lookup can find a style that was only just cloned in.
        /// </summary>
        public static void CopyReplaceSetCurrentMultiLineStyleFromTemplateDatabase(this Database db, Transaction acTrans,
            string MultiLineStyle)
        {
            // copy Multiline Style from the template database
            DBDictionary mldict = (DBDictionary)acTrans.GetObject
                      (db.NamedObjectsDictionaryId, OpenMode.ForRead);
            DBDictionary mlstyledict = (DBDictionary)acTrans.GetObject
                                            (mldict.GetAt("ACAD_MLINESTYLE"), OpenMode.ForRead);

            Database TemplateDB = MyCommands.TemplateDatabase;

            using (Transaction TemplateDB_Trans = TemplateDB.TransactionManager.StartTransaction())
            {
                DBDictionary TempMldict = (DBDictionary)TemplateDB_Trans.GetObject
                          (TemplateDB.NamedObjectsDictionaryId, OpenMode.ForRead);
                DBDictionary TempMlstyledict = (DBDictionary)TemplateDB_Trans.GetObject
                                                (TempMldict.GetAt("ACAD_MLINESTYLE"), OpenMode.ForRead);

                // When the template lacks the style, nothing is cloned. The current-style step
                // below then needs the style to be in the drawing already.
                if (TempMlstyledict.Contains(MultiLineStyle))
                {
                    ObjectIdCollection objIdColl = new ObjectIdCollection();
                    objIdColl.Add(TempMlstyledict.GetAt(MultiLineStyle));
                    IdMapping iMap = new IdMapping();
                    // The destination is the drawing's multiline style dictionary, and Replace
                    // overwrites a same-named style that already exists there.
                    TemplateDB.WblockCloneObjects(objIdColl, mlstyledict.ObjectId, iMap, DuplicateRecordCloning.Replace, false);

                }
                TemplateDB_Trans.Commit();
            }

            // The lookup runs after the template transaction has committed, so it sees either the
            // style that was already there or the freshly cloned one.
            db.CmlstyleID = mlstyledict.GetAt(MultiLineStyle);
        }
        /// <summary>
        /// Returns the id of the layout cloned into the drawing. It returns ObjectId.Null when the
        /// drawing already has a layout with that name, or when the template has none, so a
        /// non-null result means a copy was just made.
        /// </summary>
        public static ObjectId CopyLayoutFromTemplateDatabase(this Database db, Transaction acTrans,
            string LayoutName)
        {
            ObjectId id = ObjectId.Null;
            // Get the layout dictionary from the drawing
            DBDictionary CurDBLayoutTbl = (DBDictionary)acTrans.GetObject(db.LayoutDictionaryId, OpenMode.ForRead);

            Database TemplateDistDB = MyCommands.TemplateDatabase;

            if (!CurDBLayoutTbl.Contains(LayoutName))
            {
                using (Transaction DistAcTrans = TemplateDistDB.TransactionManager.StartTransaction())
                {
                    DBDictionary TmpDBLayoutTbl = (DBDictionary)DistAcTrans.GetObject(
                                                TemplateDistDB.LayoutDictionaryId, OpenMode.ForRead);
                    if (TmpDBLayoutTbl.Contains(LayoutName))
                    {
                        ObjectIdCollection objIdColl = new ObjectIdCollection();
                        objIdColl.Add(TmpDBLayoutTbl.GetAt(LayoutName));
                        IdMapping iMap = new IdMapping();

                        // Ignore cloning leaves any same-named object in the drawing unchanged,
                        // which differs from the Replace used for blocks and styles.
                        TemplateDistDB.WblockCloneObjects(objIdColl, CurDBLayoutTbl.ObjectId, iMap,
                                                                DuplicateRecordCloning.Ignore, false);
                        // The IdMapping pairs each source id with its clone. Indexing with the
                        // template layout's id gives the pair, and its Value is the new layout's
                        // id in this drawing.
                        id = iMap[objIdColl[0]].Value;
                    }
                    // Committing is cheaper than aborting
                    DistAcTrans.Commit();
                }

            }
            return id;
        }

        /// <summary>
        /// Makes sure a text style named "Times New Roman" exists and makes it the drawing's
        /// current text style. It does this on every call, even when the style was already there,
        /// and returns its id.
        /// </summary>
        public static ObjectId CreateTextStyle_TimesNewRoman(this Database acCurDb, Transaction acTrans)
        {
            // Get the text style table
            TextStyleTable acTxtStyTbl;
            // The table is opened for read and upgraded only when a record has to be added, so
            // calls that find the style cause no write to the table.
            acTxtStyTbl = acTrans.GetObject(acCurDb.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;

            // Check to see if the text style already exists
            if (!acTxtStyTbl.Has("Times New Roman"))
            {
                // Text style "Times New Roman" does not exist. Create it
                TextStyleTableRecord acTxtStyTblRec = new TextStyleTableRecord();
                acTxtStyTblRec.Name = "Times New Roman";
                // A text size of 0 leaves the style without a fixed height, so height is asked for
                // or set per text object. An X scale of 0.8 narrows each character to 80% of its
                // normal width.
                acTxtStyTblRec.TextSize = 0;
                acTxtStyTblRec.XScale = 0.8;

                // The font file path is built from the Windows fonts folder. When times.ttf is not
                // there, the style is still created, just without a font file assigned.
                string fullPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Fonts) + "\\times.ttf";
                if (File.Exists(fullPath)) acTxtStyTblRec.FileName = fullPath;
                 acTxtStyTbl.UpgradeOpen();
                acTxtStyTbl.Add(acTxtStyTblRec);
                acTrans.AddNewlyCreatedDBObject(acTxtStyTblRec, true);

            }

            // The indexer runs after the possible Add, so it finds the record whether it existed
            // before or was just created.
            ObjectId TimesNewRomanStyle = acTxtStyTbl["Times New Roman"];
            acCurDb.Textstyle = TimesNewRomanStyle;

            return TimesNewRomanStyle;
        }

        /// <summary>
        /// Funkcija sukuria lentelės stilių "ITO_ataskaita" ir nustato jo parametrus
        /// </summary>
        public static ObjectId ITO_SetTableStyle(this Database db, Transaction acTrans)
        {
            // Creates the "ITO_ataskaita" table style if it is missing and returns its id. An
            // existing style is returned as it is, without its settings being reapplied.
            ObjectId objectId = ObjectId.Null;

            DBDictionary stylesDict = (DBDictionary)acTrans.GetObject(db.TableStyleDictionaryId, OpenMode.ForWrite);
            string styleName = "ITO_ataskaita";
            double textHeight = 2.0;  // Task request.
            double pageMargin = 0.6;  // Task request.

            // The text style is created first and made current, because the table style needs its
            // id for every row type. This happens on every call, so the current text style always
            // changes to Times New Roman.
            ObjectId objTextStyleId = CreateTextStyle_TimesNewRoman(db, acTrans);

            if (!stylesDict.Contains(styleName))
            {
                TableStyle ts = new TableStyle();

                // The data, header and title rows each get the same settings: 0.6 margins on all
                // four sides, string data, centred text, the Times New Roman style and a text
                // height of 2.0. A change meant for all three row types has to be made in all
                // three blocks.
                ts.SetMargin(CellMargins.Bottom, pageMargin, "_DATA");
                ts.SetMargin(CellMargins.Left, pageMargin, "_DATA");
                ts.SetMargin(CellMargins.Right, pageMargin, "_DATA");
                ts.SetMargin(CellMargins.Top, pageMargin, "_DATA");
                ts.SetDataType(DataType.String, UnitType.Distance, RowType.DataRow);
                ts.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.DataRow);
                ts.SetTextStyle(objTextStyleId, (int)RowType.DataRow);
                ts.SetTextHeight(textHeight, (int)RowType.DataRow);

                ts.SetMargin(CellMargins.Bottom, pageMargin, "_HEADER");
                ts.SetMargin(CellMargins.Left, pageMargin, "_HEADER");
                ts.SetMargin(CellMargins.Right, pageMargin, "_HEADER");
                ts.SetMargin(CellMargins.Top, pageMargin, "_HEADER");
                ts.SetDataType(DataType.String, UnitType.Distance, RowType.HeaderRow);
                ts.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.HeaderRow);
                ts.SetTextStyle(objTextStyleId, (int)RowType.HeaderRow);
                ts.SetTextHeight(textHeight, (int)RowType.HeaderRow);

                ts.SetMargin(CellMargins.Bottom, pageMargin, "_TITLE");
                ts.SetMargin(CellMargins.Left, pageMargin, "_TITLE");
                ts.SetMargin(CellMargins.Right, pageMargin, "_TITLE");
                ts.SetMargin(CellMargins.Top, pageMargin, "_TITLE");
                ts.SetDataType(DataType.String, UnitType.Distance, RowType.TitleRow);
                ts.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.TitleRow);
                ts.SetTextStyle(objTextStyleId, (int)RowType.TitleRow);
                ts.SetTextHeight(textHeight, (int)RowType.TitleRow);

                // SetAt returns the id under which the new style is stored in the table style
                // dictionary. The style is then registered with the caller's transaction so it is
                // saved on commit.
                objectId = stylesDict.SetAt(styleName, ts);
                acTrans.AddNewlyCreatedDBObject(ts, true);
            }
            else
                objectId = stylesDict.GetAt(styleName);
            stylesDict.Dispose();
            return objectId;
        }

        /// <summary>
        /// Captures the current layer, linetype, linetype scale, lineweight, colour, transparency
        /// and thickness from db, plus the hatch pattern settings from the application. The result
        /// can be handed back to SetSystemVariables.
        /// </summary>
        public static CADSystemVariables GetSystemVariables(this Database db)
        {
            CADSystemVariables sv;
            sv = new CADSystemVariables();

            sv.CLayer = db.Clayer;
            sv.Celtype = db.Celtype;
            sv.Celtscale = db.Celtscale;
            sv.Celweight = db.Celweight;
            sv.Cecolor = db.Cecolor;
            sv.Cetransparency = db.Cetransparency;

            sv.Thickness = db.Thickness;

            sv.Hpname = (string)Bricscad.ApplicationServices.Application.GetSystemVariable("HPNAME");
            sv.Hpang = (double)Bricscad.ApplicationServices.Application.GetSystemVariable("HPANG");
            // Each cast has to match the type the system variable returns, with Int16 for HPASSOC
            // and HPSEPARATE and string for the others here. A mismatch throws
            // InvalidCastException.
            sv.Hpassoc = (Int16)Bricscad.ApplicationServices.Application.GetSystemVariable("HPASSOC");
            sv.Hpscale = (double)Bricscad.ApplicationServices.Application.GetSystemVariable("HPSCALE");
            sv.Hpseparate = (Int16)Bricscad.ApplicationServices.Application.GetSystemVariable("HPSEPARATE");
            sv.Hptransparency = (string)Bricscad.ApplicationServices.Application.GetSystemVariable("HPTRANSPARENCY");
            sv.Hplayer = (string)Bricscad.ApplicationServices.Application.GetSystemVariable("HPLAYER");

            var ver = (string)Bricscad.ApplicationServices.Application.GetSystemVariable("ACADVER");
            // For the two ACADVER values listed here, HPCOLOR and HPBACKGROUNDCOLOR are not read.
            // The snapshot then keeps whatever defaults CADSystemVariables gives those two fields.
            if (ver != "20.1 BricsCAD" && ver != "21.0 BricsCAD")
            {
                sv.Hpcolor = (string)Bricscad.ApplicationServices.Application.GetSystemVariable("HPCOLOR");
                sv.Hpbackgroundcolor = (string)Bricscad.ApplicationServices.Application.GetSystemVariable("HPBACKGROUNDCOLOR");
            }

            return sv;
        }

        /// <summary>
        /// Writes back the values captured by GetSystemVariables. The drawing fields go through db
        /// and the hatch variables go through the application, which may not be the same document
        /// if db is not the active drawing.
        /// </summary>
        public static void SetSystemVariables(this Database db, CADSystemVariables sv)
        {
            db.Celtscale = sv.Celtscale;
            db.Celweight = sv.Celweight;
            // The layer and linetype ids come from the snapshot, so the records they point to must
            // still exist in db when the values are restored.
            db.Clayer = sv.CLayer;
            db.Celtype = sv.Celtype;
            db.Cecolor = sv.Cecolor;
            db.Cetransparency = sv.Cetransparency;

            db.Thickness = sv.Thickness;

            Bricscad.ApplicationServices.Application.SetSystemVariable("HPNAME", sv.Hpname);
            Bricscad.ApplicationServices.Application.SetSystemVariable("HPANG", sv.Hpang);
            Bricscad.ApplicationServices.Application.SetSystemVariable("HPASSOC", sv.Hpassoc);
            Bricscad.ApplicationServices.Application.SetSystemVariable("HPSCALE", sv.Hpscale);
            Bricscad.ApplicationServices.Application.SetSystemVariable("HPSEPARATE", sv.Hpseparate);
            Bricscad.ApplicationServices.Application.SetSystemVariable("HPTRANSPARENCY", sv.Hptransparency);
            Bricscad.ApplicationServices.Application.SetSystemVariable("HPLAYER", sv.Hplayer);
            var ver = (string)Bricscad.ApplicationServices.Application.GetSystemVariable("ACADVER");
            // The same version check as in GetSystemVariables skips HPCOLOR and HPBACKGROUNDCOLOR.
            // A snapshot taken and restored on the same version therefore never writes fields it
            // did not read.
            if (ver != "20.1 BricsCAD" && ver != "21.0 BricsCAD")
            {
                Bricscad.ApplicationServices.Application.SetSystemVariable("HPCOLOR", sv.Hpcolor);
                Bricscad.ApplicationServices.Application.SetSystemVariable("HPBACKGROUNDCOLOR", sv.Hpbackgroundcolor);
            }
        }

        /// <summary>
        /// Pašalinami nebenaudojami sluoksniai
        /// </summary>
        /// <param name="db"></param>
        /// <param name="acTrans"></param>
        public static void PurgeUnUsedLayers(this Database db, Transaction acTrans)
        {
            // Layer 0 is made current first. Purge leaves in-use ids out of its result, so the
            // current layer is kept, and layer 0 stays as the fallback current layer.
            LayerTable lt = (LayerTable)acTrans.GetObject(db.LayerTableId, OpenMode.ForWrite);
            db.Clayer = lt["0"];
            ObjectIdCollection layerIds = new ObjectIdCollection();
            foreach (ObjectId layer in lt)
            {
                layerIds.Add(layer);
            }

            // Purge takes out of the collection every layer that is still referenced, leaving only
            // those that can be removed. Only the layers left over are erased in the loop.
            db.Purge(layerIds);
            foreach (ObjectId layerId in layerIds)
            {
                LayerTableRecord layer = (LayerTableRecord)acTrans.GetObject(layerId, OpenMode.ForWrite);
                layer.Erase();
            }
        }

        /// <summary>
        /// SetLayer(). Jei sluoksnis su tokiu pavadinimu neegzistuoja, tada sukuriamas 
        /// naujas sluoksnis sluoksnis. 
        /// Jei Linetype nėra, jis bandomas įkelti iš failo "skaitopas2.lin"; jei ir tai nepavyksta, 
        /// Linetype nenustatomas. 
        /// 
        /// You have to call Transaction.AddNewlyCreatedDBObject() after appending a new 
        /// object to a database object container (here: layer table)
        /// </summary>
        public static void SetLayer(this Database db, Transaction acTrans, string Name, 
            short ColorIndex, string Linetype, int LineWeight, string Description, bool SetCurrent,
            bool IfExistsSetProperties = false)
        {            
            // Both tables are opened for read. The layer table is upgraded only when a new layer
            // has to be added.
            LayerTable LyrTbl = (LayerTable)acTrans.GetObject(db.LayerTableId, OpenMode.ForRead);
            LinetypeTable LnTyp = (LinetypeTable)acTrans.GetObject(db.LinetypeTableId, OpenMode.ForRead);

            LayerTableRecord LyrTblRec;
            if (LyrTbl.Has(Name)) // ar yra sluoksnis su tokiu pavadinimu
            {
                // An existing layer is opened for write either way, because its linetype is
                // reassigned below even when IfExistsSetProperties is false.
                LyrTblRec = (LayerTableRecord)acTrans.GetObject(LyrTbl[Name], OpenMode.ForWrite);
                if (IfExistsSetProperties) {
                    // sluoksnis yra. Nustatome Description, Color ir LineWeight
                    LyrTblRec.Description = Description;
                    // sluoksnis yra. Nustatome ColorIndex
                    LyrTblRec.Color = Color.FromColorIndex(ColorMethod.ByAci, ColorIndex);
                    // The int is cast straight to the LineWeight enum, whose values are hundredths
                    // of a millimetre. Passing 25 gives LineWeight025 (0.25 mm), and -1 gives
                    // ByLayer.
                    LyrTblRec.LineWeight = (LineWeight)LineWeight;
                }
                // Any failure, such as a linetype missing from both the drawing and
                // skaitopas2.lin, is swallowed. The existing layer then keeps its current
                // linetype.
                try
                {
                    // sluoksnis yra. Bandome nustatyti Linetype
                    if (!LnTyp.Has(Linetype))
                    {
                        // The linetype is loaded from the file into the drawing's linetype table.
                        // The indexer below then looks the name up again, and it throws if the
                        // load found nothing.
                        db.LoadLineTypeFile(Linetype, @"skaitopas2.lin");
                    }

                    LyrTblRec.LinetypeObjectId = LnTyp[Linetype];
                }
                catch
                {
                    
                }
            }
            else
            {
                // New layer: colour is an ACI index (1 is red, 7 is white/black) and lineweight
                // uses the same int-to-enum cast as above.
                LyrTblRec = new LayerTableRecord();

                LyrTblRec.Color = Color.FromColorIndex(ColorMethod.ByAci, ColorIndex);
                LyrTblRec.LineWeight = (LineWeight)LineWeight;

                // Assign the layer the name
                LyrTblRec.Name = Name;

                // Linetype

                try
                {
                    // Bandome nustatyti Linetype
                    if (!LnTyp.Has(Linetype))
                    {
                        // If loading fails, the exception is caught and the new layer is still
                        // created, with the default linetype a new layer record has.
                        db.LoadLineTypeFile(Linetype, @"skaitopas2.lin");
                    }

                    LyrTblRec.LinetypeObjectId = LnTyp[Linetype];
                }
                catch
                {

                }
                   

                // Upgrade the Layer table for write
                LyrTbl.UpgradeOpen();

                // Append layer to Layer table
                LyrTbl.Add(LyrTblRec);
                acTrans.AddNewlyCreatedDBObject(LyrTblRec, true);
                // The description is set only after the record is in the layer table and
                // registered with the transaction. Keep that order when moving these lines.
                LyrTblRec.Description = Description;
            }
            // Mark the Layer as current in the database object
            if (SetCurrent) db.Clayer = LyrTblRec.ObjectId;
                        
        }

        /// <summary>
        /// Creates the named layer only when it does not exist, with the given ACI colour and a
        /// fixed 0.30 mm lineweight. An existing layer is left untouched, and the new layer is not
        /// made current.
        /// </summary>
        public static void SetTopologyLayer(this Database db, Transaction acTrans, string Name, 
            short ColorIndex)
        {
            LayerTable LyrTbl = (LayerTable)acTrans.GetObject(db.LayerTableId, OpenMode.ForRead);

            if (!LyrTbl.Has(Name)) // ar jau yra sluoksnis su tokiu pavadinimu
            {
                LayerTableRecord LyrTblRec = new LayerTableRecord();

                LyrTblRec.Color = Color.FromColorIndex(ColorMethod.ByAci, ColorIndex);
                LyrTblRec.LineWeight = LineWeight.LineWeight030;

                // Assign the layer the name
                LyrTblRec.Name = Name;

                // Upgrade the Layer table for write
                LyrTbl.UpgradeOpen();

                // Append layer to Layer table
                LyrTbl.Add(LyrTblRec);
                // Registering the new record with the transaction means the layer is saved only
                // when the caller commits.
                acTrans.AddNewlyCreatedDBObject(LyrTblRec, true);
            }
        }

        /// <summary>
        /// SetLinetype(). Jei nėra linetype su tokiu pavadinimu, jis bandomas įkelti iš 
        /// skaitopas2.lin failo. Jei SetCurrent, linetype nustatomas einamuoju. 
        /// Klaidos ignoruojamos. 
        /// </summary>
        public static void SetLinetype(this Database db, Transaction acTrans, string Linetype,
            bool SetCurrent)
        {
            // When SetCurrent is false, the only effect is loading a missing linetype from
            // skaitopas2.lin. When it is true, the linetype also becomes the drawing's current
            // one.
            LinetypeTable LnTyp = (LinetypeTable)acTrans.GetObject(db.LinetypeTableId, OpenMode.ForRead);

            try
            {
                // Bandome nustatyti Linetype
                if (!LnTyp.Has(Linetype))
                {
                    db.LoadLineTypeFile(Linetype, @"skaitopas2.lin");
                }
                // If the load found nothing, the indexer throws and the catch below swallows it,
                // so the current linetype stays as it was and no error reaches the caller.
                if (SetCurrent) db.Celtype = LnTyp[Linetype];
            }
            catch
            {

            }
        }



    }

}
