/*
 * Four drawing-editing commands for ZwCAD that act on attributed blocks, polylines, multilines and
 * hatches. ReverseAltitudeReading checks that an altitude block lies on a picked pipe line, then
 * rewrites the block's Altitude and Atskaita attributes using the line's diameter data.
 * GetAreaIntersectionsData intersects one hatch with every hatch on the layer of a second picked
 * hatch, draws each overlap as a new hatch on a temporary layer, and writes the overlaps' xdata
 * strings and areas to a CSV file. SKADA_3x09_Duomenys places a filled data block at each selected
 * block. SKADA_VamzdynoGylis labels the average pipe depth taken from four picked altitude marks.
 */
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.GraphicsInterface;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using System.Text;

using Polyline = ZwSoft.ZwCAD.DatabaseServices.Polyline;
using Line = ZwSoft.ZwCAD.DatabaseServices.Line;
using Arc = ZwSoft.ZwCAD.DatabaseServices.Arc;
using AcAp = ZwSoft.ZwCAD.ApplicationServices.Application;


namespace SkaiTopas
{
	public class MyDwgFunctions
	{
		/// <summary>
		/// Runs a chain of checks in a fixed order: numeric Altitude, an accepted Atskaita code,
		/// the pipe pick, the on-line test, a TIO row, both diameters, then a successful
		/// conversion. Any failed check writes a message and leaves both attributes unchanged. Only
		/// when every check passes are the two attributes rewritten.
		/// </summary>
		public void ReverseAltitudeReading()
		{
			Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
			Database db = doc.Database;
			Editor ed = doc.Editor;

			PromptEntityOptions refBlockOptions = new PromptEntityOptions("\nParink aukščio tašką: ");
			refBlockOptions.SetRejectMessage("\nKlaida! Parink bloką! ");
			refBlockOptions.AddAllowedClass(typeof(BlockReference), false);
			PromptEntityResult refBlockResult = ed.GetEntity(refBlockOptions);

			if (refBlockResult.Status == PromptStatus.OK)
			{
				using (Transaction trans = db.TransactionManager.StartTransaction())
				{
					BlockReference blockRef = (BlockReference)trans.GetObject(refBlockResult.ObjectId, OpenMode.ForRead);
					string objectName = blockRef.OriginName();
					Dictionary<string, string> blockAttributeValues = blockRef.GetAllAttribRefValues(trans);

					if (blockAttributeValues.ContainsKey("Altitude"))
					{
						string altStr = blockAttributeValues["Altitude"];

						if (altStr.IsNumeric())
						{
							// The original altitude text is used to get a digit count. That count
							// is passed to AsString when the new altitude is written, so the new
							// value is formatted from the precision of the old text.
							int digitsAfterDecimal = MyFunctions.DigitsAfterDecimal(altStr);

							string atskaitaName = "";

							if (blockAttributeValues.ContainsKey("Atskaita"))
							{
								atskaitaName = blockAttributeValues["Atskaita"];

								// Matching is exact and case-sensitive, so a value such as "VV" or
								// " vv" is rejected by the else branch.
								if (atskaitaName == "vv" || atskaitaName == "va" || atskaitaName == "avv" || atskaitaName == "ava")
								{
									Tolerance tol = new Tolerance(0.001, 0.001);
									// The test uses only the 2D insertion point, so the block's
									// elevation plays no part in deciding whether it touches the
									// line.
									Point2d pt2d = blockRef.Position.ToPoint2d();
									IdPointsAnnotations pointsIDs = new IdPointsAnnotations();

									PromptEntityOptions peo = new PromptEntityOptions("\nParink linijinį EO, išreiškiantį vamzdį: ");
									peo.SetRejectMessage("\nKlaida! Parink poliliniją arba multiliniją! ");
									peo.AddAllowedClass(typeof(Polyline), false);
									peo.AddAllowedClass(typeof(Mline), false);
									PromptEntityResult per = ed.GetEntity(peo);

									if (per.Status == PromptStatus.OK)
									{
										ObjectId id = per.ObjectId;
										string objectClassName = id.ObjectClass.DxfName;
										Polyline pl;

										// A multiline is tested through a polyline made from it
										// inside this transaction. TIOentity below still receives
										// the original object id, not that polyline.
										if (objectClassName == "MLINE")
										{
											pl = id.GetAsNewPolyline(trans);
										}
										else
										{
											pl = (Polyline)trans.GetObject(id, OpenMode.ForRead);
										}

										if (pt2d.IsOnPolyline(pl, tol))
										{
											// A null TIOrow sends the command to the message
											// saying the touched line is not the expected entity
											// type, and nothing is written.
											TIOentity tio = new TIOentity(id, trans, ref pointsIDs);

											if (tio.TIOrow != null)
											{
												if (tio.XDATAValueCollection.ContainsKey("Diam_isor") && tio.XDATAValueCollection.ContainsKey("Diam_vid"))
												{
													string LdiamEx = tio.XDATAValueCollection["Diam_isor"];
													string LdiamIn = tio.XDATAValueCollection["Diam_vid"];
													double dHGv;
													bool success;
													// atskaitaName is passed by ref, so the conversion
													// can change the reference code. Whatever it leaves
													// there is written back to Atskaita together with
													// the new altitude. When success is false, the
													// message reports the diameters as not numeric.
													dHGv = MyFunctions.ReversePipeAltitudeReading(altStr, ref atskaitaName, LdiamEx, LdiamIn, out success);

													if (success)
													{
														// The attributes are opened for write only on this
														// path. Both changes belong to the same transaction,
														// so they take effect together at the commit.
														AttributeReference attribRef = blockRef.GetAttributeReference(trans, "Atskaita", OpenMode.ForWrite);
														attribRef.TextString = atskaitaName;

														AttributeReference attribRef2 = blockRef.GetAttributeReference(trans, "Altitude", OpenMode.ForWrite);
														attribRef2.TextString = dHGv.AsString(digitsAfterDecimal);
													}
													else
													{
														ed.WriteMessage("\nVamzdžio išorinis ir / arba vidinis diametrai nėra skaičiai! Komanda nutraukta! ");
													}
												}
												else
												{
													ed.WriteMessage("\nLinijinis EO neturi savybių „Diam_vid“ ir „Diam_isor“! Komanda nutraukta! ");
												}
											}
											else
											{
												ed.WriteMessage("\nLaužtė, su kuria liečiasi aukščio taškas, nėra GKTR EO! Komanda nutraukta! ");
											}
										}
										else
										{
											ed.WriteMessage("\nParinktas linijinis EO nesiliečia su aukščio tašku! Komanda nutraukta! ");
										}
									}
								}
								else
								{
									ed.WriteMessage("\nBloko atributo „Atskaita“ reikšmė turi būti „vv“ arba „va“ arba „avv“ arba „ava“! Komanda nutraukta! ");
								}
							}
							else
							{
								ed.WriteMessage("\nBlokas neturi atributo „Atskaita“! Komanda nutraukta! ");
							}
						}
						else
						{
							ed.WriteMessage("\nBloko atributo „Altitude“ reikšmė nėra skaičius! Komanda nutraukta! ");
						}
					}
					else
					{
						ed.WriteMessage("\nBlokas neturi atributo „Altitude“! Komanda nutraukta! ");
					}

					// The commit runs on every path inside the transaction, including the failure
					// branches, where nothing was modified.
					trans.Commit();
				}
			}
		}

		/// <summary>
		/// The first hatch is the fixed subject of every intersection. The second hatch only
		/// selects the layer whose hatches are tested against it, and it supplies the CSV column
		/// names from its xdata.
		/// </summary>
		public void GetAreaIntersectionsData()
		{
			Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
			Editor ed = doc.Editor;
			Database db = doc.Database;

			PromptEntityOptions refHatchOptions = new PromptEntityOptions("\nParink teritoriją (brūkšniavimą): ");
			refHatchOptions.SetRejectMessage("\nKlaida! Parink brūkšniavimą! ");
			refHatchOptions.AddAllowedClass(typeof(Hatch), false);
			PromptEntityResult refHatchResult = ed.GetEntity(refHatchOptions);

			if (refHatchResult.Status == PromptStatus.OK)
			{
				PromptEntityOptions selectHatchOptions = new PromptEntityOptions("\nParink vieną iš sankirtos teritorijų (brūkšniavimų) filtravimui pagal sluoksnį: ");
				selectHatchOptions.SetRejectMessage("\nKlaida! Parink brūkšniavimą! ");
				selectHatchOptions.AddAllowedClass(typeof(Hatch), false);
				PromptEntityResult selectHatchResult = ed.GetEntity(selectHatchOptions);

				if (selectHatchResult.Status == PromptStatus.OK)
				{
					using (Transaction trans = db.TransactionManager.StartTransaction())
					{
						// delete old interferencing areas
						string temporaryLayer = "_Teritoriju_sankirtos";
						Hatch refHatch = (Hatch)trans.GetObject(refHatchResult.ObjectId, OpenMode.ForRead);
						Hatch selectHatch = (Hatch)trans.GetObject(selectHatchResult.ObjectId, OpenMode.ForRead);
						string selHatchLayer = selectHatch.Layer;

						// One clipper is reused for every candidate hatch and is cleared before
						// each pass, so results from one intersection never carry into the next.
						ClipperLib.Clipper clipper = new ClipperLib.Clipper();
						// The same multiplier goes into both ToClippPaths conversions and into
						// ToHatchLoops. Keeping all three equal makes the overlap loops come back
						// on the same scale as the hatches they came from.
						long mult1 = 1000000000;
						// The reference outline is converted once here and reused as the subject
						// in every intersection inside the loop.
						List<List<ClipperLib.IntPoint>> refHatchPaths = refHatch.ToClippPaths(mult1);

						BlockTableRecord modelSpace = db.GetCurrentSpace(trans, OpenMode.ForWrite);
						// Results from an earlier run are erased before the save dialog opens. The
						// commit at the end runs even when the dialog is cancelled, so the erasure
						// is kept in that case too.
						foreach (ObjectId objId in modelSpace)
						{
							Entity ent = (Entity)trans.GetObject(objId, OpenMode.ForRead);
							if (ent.Layer == temporaryLayer)
							{
								ent.UpgradeOpen();
								ent.Erase();
							}
						}

						// get csv file path and data
						UTF8Encoding utf8EncodingNoBOM = new UTF8Encoding(false);
						string fileName = "Teritoriju_sankirtos_duomenys_" + DateTime.Today.ToShortDateString();
						SaveFileDialog sfdTeritorijos = new SaveFileDialog();
						sfdTeritorijos.Filter = "CSV file|*.csv";
						sfdTeritorijos.Title = "Save CSV file";
						sfdTeritorijos.FileName = fileName;
						sfdTeritorijos.RestoreDirectory = true;
						// The dialog opens in the folder of the current drawing file.
						sfdTeritorijos.InitialDirectory = System.IO.Path.GetDirectoryName(doc.Name);

						if (sfdTeritorijos.ShowDialog() == DialogResult.OK)
						{
							// CSV columns come only from the application names in the selected
							// hatch's xdata, in order of first appearance, with repeats dropped.
							// Names found only on other hatches never get a column.
							List<string> xDataNames = new List<string>();
							ResultBuffer rb = selectHatch.XData;

							if (rb != null)
							{
								ResultBufferEnumerator rbe = rb.GetEnumerator();

								while (rbe.MoveNext())
								{
									TypedValue aXDataVal = rbe.Current;

									if (aXDataVal.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
									{
										string xDataName = aXDataVal.Value.ToString();

										if (!xDataNames.Contains(xDataName))
										{
											xDataNames.Add(xDataName);
										}
									}
								}
							}

							string csvFileString = "";

							// Each name is followed by a comma, and then the area column ends the
							// header. For example, names A and B give
							// "A,B,SKAITOP2_SANKIRTOS_PLOTAS_m²". With no names, the header is
							// just the area column.
							for (int i = 0; i < xDataNames.Count; i++)
							{
								if (i == 0)
								{
									csvFileString = xDataNames[i] + ",";
								}
								else
								{
									csvFileString = csvFileString + xDataNames[i] + ",";
								}
							}

							csvFileString = csvFileString + "SKAITOP2_SANKIRTOS_PLOTAS_m²" + Environment.NewLine;

							// Every hatch on the selected layer is tested, including the selected
							// hatch itself. If the reference hatch is on that layer, it is tested
							// too and overlaps itself in full.
							foreach (ObjectId objId in modelSpace)
							{
								if (objId.ObjectClass.DxfName == "HATCH")
								{
									Hatch aHatch = (Hatch)trans.GetObject(objId, OpenMode.ForRead);

									if (aHatch.Layer == selHatchLayer)
									{
										clipper.Clear();
										clipper.AddPaths(refHatchPaths, ClipperLib.PolyType.ptSubject, true);
										clipper.AddPaths(aHatch.ToClippPaths(mult1), ClipperLib.PolyType.ptClip, true);

										ClipperLib.PolyTree solution = new ClipperLib.PolyTree();
										// The intersection uses the non-zero fill rule. A Total of
										// zero means the two regions do not overlap, so that hatch
										// gets no drawn result and no CSV row.
										clipper.Execute(ClipperLib.ClipType.ctIntersection, solution, ClipperLib.PolyFillType.pftNonZero);

										if (solution.Total > 0)
										{
											HashSet<HatchLoop> hatchLoopCollection = solution.ToHatchLoops(out bool keepOutLoops, mult1);
											Hatch hatch = new Hatch();
											// The hatch is added to the current space and to the
											// transaction first, and its loops are appended
											// afterwards.
											modelSpace.AppendEntity(hatch);
											trans.AddNewlyCreatedDBObject(hatch, true);

											foreach (HatchLoop loop in hatchLoopCollection)
											{
												hatch.AppendLoop(loop);
											}

											// set some of the properties of the hatch
											db.SetLayer(trans, temporaryLayer, 1, "continuous", -3, "Laikinas teritorijų sankirtų sluoksnis");
											hatch.Layer = temporaryLayer;
											hatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
											hatch.Transparency = new Transparency(50);
											hatch.LineWeight = LineWeight.ByLayer;
											// Colour index 256 is ByLayer, so the overlap takes
											// its colour from the temporary layer.
											hatch.ColorIndex = 256;
											hatch.Linetype = "Continuous";
											hatch.Associative = false;
											hatch.HatchStyle = HatchStyle.Normal;
											// The hatch is evaluated after its loops and pattern
											// are set. The Area read for the CSV row is taken from
											// this evaluated overlap hatch.
											hatch.EvaluateHatch(true);

											// get xdata and save it to string
											rb = aHatch.XData;

											if (rb != null)
											{
												Dictionary<string, string> xDataStringValuePairs = new Dictionary<string, string>();

												// make key value pairs of xdata values
												string xDataName = "";
												ResultBufferEnumerator rbe = rb.GetEnumerator();

												while (rbe.MoveNext())
												{
													TypedValue aXDataVal = rbe.Current;
													short typeCode = aXDataVal.TypeCode;

													if (typeCode == (int)DxfCode.ExtendedDataAsciiString)
													{
														// A string value is stored only once an application
														// name has opened its entry; strings before the
														// first name are skipped, and a later string under
														// the same name replaces an earlier one. A value
														// holding a comma, quote or line break is written in
														// quotes, with inner quotes doubled.
														if (xDataStringValuePairs.ContainsKey(xDataName))
														{
															string value = aXDataVal.Value.ToString();
															if (value.Contains(",") || value.Contains("\"") || value.Contains("\n") || value.Contains("\r"))
															{
																value = "\"" + value.Replace("\"", "\"\"") + "\"";
															}
															xDataStringValuePairs[xDataName] = value;
														}
													}
													else if (typeCode == (int)DxfCode.ExtendedDataRegAppName)
													{
														xDataName = aXDataVal.Value.ToString();

														if (!xDataStringValuePairs.ContainsKey(xDataName))
														{
															xDataStringValuePairs.Add(xDataName, "");
														}
													}
												}

												// A row is written only if at least one application
												// name was found. Cells follow the header order: a
												// header name missing on this hatch leaves an empty
												// cell, and names not in the header are dropped. For
												// example, with header A,B and only B="x" on this
												// hatch, the row starts ",x," and then the overlap
												// area, formatted with AsString(3).
												if (xDataStringValuePairs.Count > 0)
												{
													string csvXdataAsString = "";

													for (int i = 0; i < xDataNames.Count; i++)
													{
														string key = xDataNames[i];
														string value = "";

														if (xDataStringValuePairs.ContainsKey(key))
														{
															value = xDataStringValuePairs[key];
														}

														if (i == 0)
														{
															csvXdataAsString = value + ",";
														}
														else
														{
															csvXdataAsString = csvXdataAsString + value + ",";
														}
													}

													csvXdataAsString = csvXdataAsString + hatch.Area.AsString(3) + Environment.NewLine;
													csvFileString += csvXdataAsString;
												}
											}
										}
									}
								}
							}

							// save csv data to a file
							System.IO.File.WriteAllText(sfdTeritorijos.FileName, csvFileString, utf8EncodingNoBOM);
						}

						trans.Commit();
					}
				}
			}
		}

		/// <summary>
		/// Builds a selection filter meaning "INSERT and one of the card block names". The array
		/// holds three opening items, one item per name and two closing items, so its length is the
		/// name count plus 5. With two names, indexes 0–2 hold the openers, 3–4 the names, 5
		/// "OR&gt;" and 6 "AND&gt;"; k ends on the last name's index.
		/// </summary>
		public void SKADA_3x09_Duomenys()
		{
			Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
			Editor ed = doc.Editor;
			Database db = doc.Database;
			HashSet<string> allBlkNames = MyCommands.DataSet.TIO.CardNamesList;
			TypedValue[] acTypValAr = new TypedValue[allBlkNames.Count + 5];
			acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
			acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 1);
			acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 2);

			int k = 2;
			foreach (string blkName in allBlkNames)
			{
				k++;
				acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, blkName), k);
			}

			acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), k + 1);
			acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), k + 2);

			PromptSelectionOptions selectionOptions = new PromptSelectionOptions();
			selectionOptions.MessageForAdding = "\nParink EO „Šulinį / kamerą aprašantis taškas“ (įvesk _ALL visiems): ";
			SelectionFilter filter = new SelectionFilter(acTypValAr);
			PromptSelectionResult selectionResult = ed.GetSelection(selectionOptions, filter);

			if (selectionResult.Status == PromptStatus.OK)
			{
				using (Transaction trans = db.TransactionManager.StartTransaction())
				{
					BlockTable blkTbl = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead, false);
					BlockTableRecord modelSpace = db.GetCurrentSpace(trans, OpenMode.ForWrite);
					// The layer is prepared once, before any block is placed.
					db.SetLayer(trans, "pazymejimai_NuotSalinTinkl", 7, "continuous", -3, "Nuotekų šalinimo tinklo kadastro duomenys", true);
					string blkName = "NuotSalinTinkl_Sulinys";
					foreach (SelectedObject selObj in selectionResult.Value)
					{
						ObjectId id = selObj.ObjectId;
						// The selection filter admits only INSERT entities, so every selected
						// object opens as a block reference here.
						BlockReference blkRef = trans.GetObject(id, OpenMode.ForRead) as BlockReference;
						KadastroDuomenys3x09 kadDuom = new KadastroDuomenys3x09(blkRef, trans);

						// The block definition is copied from the template database the first time
						// it is needed. From then on Has returns true, so later iterations skip
						// the copy.
						if (!blkTbl.Has(blkName))
						{
							MyExtensions.CopyReplaceBlockFromTemplateDatabase(db, trans, blkName, MyCommands.SKadaTemplateDatabase);
						}

						ObjectId blkObjId = blkTbl[blkName];
						// The new block is placed at the selected block's insertion point and
						// scaled uniformly by the drawing's LTSCALE. The selected block is only
						// read and is not changed.
						BlockReference blkRef2 = new BlockReference(blkRef.Position, blkObjId);
						blkRef2.SetDatabaseDefaults();
						blkRef2.ScaleFactors = new Scale3d(db.Ltscale);
						modelSpace.AppendEntity(blkRef2);
						trans.AddNewlyCreatedDBObject(blkRef2, true);

						BlockTableRecord blkDef = trans.GetObject(blkObjId, OpenMode.ForRead) as BlockTableRecord;
						// Attribute references are created from the definition first, and only
						// then filled from KadastroDuomenys3x09's dictionary. Filling depends on
						// those references already existing.
						blkRef2.NewBlockRefAppendAttribFromBlockDef(trans, blkDef);
						blkRef2.FillAttribRefValues2020(trans, kadDuom.ToDataDictionary());
					}
					trans.Commit();
				}
			}
		}

		/// <summary>
		/// Four picks in a fixed order: pipe-start altitude, ground at start, pipe-end altitude,
		/// ground at end. Each picked block needs a numeric Altitude attribute. A cancelled pick, a
		/// missing attribute or a non-numeric value ends the command without a message and without
		/// adding anything.
		/// </summary>
		public void SKADA_VamzdynoGylis()
		{
			Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
			Editor ed = doc.Editor;
			Database db = doc.Database;
			
			using (Transaction trans = db.TransactionManager.StartTransaction())
			{
				string attribTag = "Altitude";

				// STEP 1: start by picking the altitude mark and get the altitude of the altitude mark
				PromptEntityOptions selectBlockReferenceOptions = new PromptEntityOptions("\nParink vamzdžio pradžios aukščio tašką: ");
				selectBlockReferenceOptions.SetRejectMessage("\nParink tik bloką! ");
				// The true argument admits block references only by exact class. The same options
				// object is reused for all four prompts, and only its Message changes between
				// them.
				selectBlockReferenceOptions.AddAllowedClass(typeof(BlockReference), true);

				PromptEntityResult selectBlockRefereneceResults = ed.GetEntity(selectBlockReferenceOptions);
				if (selectBlockRefereneceResults.Status == PromptStatus.OK)
				{
					BlockReference blockRef = (BlockReference)trans.GetObject(selectBlockRefereneceResults.ObjectId, OpenMode.ForRead);
					AttributeReference attribRef = blockRef.GetAttributeReference(trans, attribTag);

					if (attribRef != null)
					{
						string altitudeStr = attribRef.TextString;

						if (altitudeStr.IsNumeric())
						{
							// The conversion's success flag is not checked, because IsNumeric has
							// already accepted the text before each conversion.
							double HSpradine = altitudeStr.ToMyDouble(out bool numericSuccess);

							// STEP 2: pick the ground altitude mark and get the altitude of the ground altitude mark
							selectBlockReferenceOptions.Message = "\nParink vamzdžio pradžios žemės paviršiaus aukščio tašką: ";
							selectBlockRefereneceResults = ed.GetEntity(selectBlockReferenceOptions);
							if (selectBlockRefereneceResults.Status == PromptStatus.OK)
							{
								BlockReference blockRef2 = (BlockReference)trans.GetObject(selectBlockRefereneceResults.ObjectId, OpenMode.ForRead);
								AttributeReference attribRef2 = blockRef2.GetAttributeReference(trans, attribTag);

								if (attribRef2 != null)
								{
									string altitudeStr2 = attribRef2.TextString;

									if (altitudeStr2.IsNumeric())
									{
										double HZemesPspradine = altitudeStr2.ToMyDouble(out numericSuccess);

										// STEP 3: pick the altitude mark and get the altitude of the altitude mark
										selectBlockReferenceOptions.Message = "\nParink vamzdžio galo aukščio tašką: ";
										selectBlockRefereneceResults = ed.GetEntity(selectBlockReferenceOptions);
										if (selectBlockRefereneceResults.Status == PromptStatus.OK)
										{
											BlockReference blockRef3 = (BlockReference)trans.GetObject(selectBlockRefereneceResults.ObjectId, OpenMode.ForRead);
											AttributeReference attribRef3 = blockRef3.GetAttributeReference(trans, attribTag);

											if (attribRef3 != null)
											{
												string altitudeStr3 = attribRef3.TextString;

												if (altitudeStr3.IsNumeric())
												{
													double HgalasP = altitudeStr3.ToMyDouble(out numericSuccess);

													// STEP 4: pick the ground altitude mark and get the altitude of the ground altitude mark
													selectBlockReferenceOptions.Message = "\nParink vamzdžio galo žemės paviršiaus aukščio tašką: ";
													selectBlockRefereneceResults = ed.GetEntity(selectBlockReferenceOptions);
													if (selectBlockRefereneceResults.Status == PromptStatus.OK)
													{
														BlockReference blockRef4 = (BlockReference)trans.GetObject(selectBlockRefereneceResults.ObjectId, OpenMode.ForRead);
														AttributeReference attribRef4 = blockRef4.GetAttributeReference(trans, attribTag);

														if (attribRef4 != null)
														{
															string altitudeStr4 = attribRef4.TextString;

															if (altitudeStr4.IsNumeric())
															{
																double HZemesGalasP = altitudeStr4.ToMyDouble(out numericSuccess);
																// Depth is the mean of the two ground-minus-pipe
																// differences. For example, pipe 10.00 under ground
																// 12.50 and pipe 9.80 under ground 12.10 give (2.50
																// + 2.30) / 2 = 2.40.
																double depth = ((HZemesPspradine - HSpradine) + (HZemesGalasP - HgalasP)) / 2;

																// STEP 5: create new text entity
																BlockTable blkTbl = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead, false);
																BlockTableRecord modelSpace = db.GetCurrentSpace(trans, OpenMode.ForWrite);
																db.SetLayer(trans, "_SKADA_VAMZDYNU_GYLIAI", 7, "continuous", -3, "Vamzdynų gyliai", true);
																DBText text = new DBText();
																text.SetDatabaseDefaults();
																text.ColorIndex = 256;
																text.Linetype = "ByLayer";
																text.LineWeight = LineWeight.ByLayer;
																// Text height follows LTSCALE, the same factor
																// SKADA_3x09_Duomenys uses to scale its blocks.
																text.Height = db.Ltscale;
																text.TextString = "gylis = " + depth.AsString(2);
																// The label sits midway between the two pipe
																// altitude marks, the first and third picks. The
																// ground marks do not affect its position.
																text.Position = blockRef.Position + blockRef.Position.GetVectorTo(blockRef3.Position).DivideBy(2);
																modelSpace.AppendEntity(text);
																trans.AddNewlyCreatedDBObject(text, true);
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}

				// The commit runs on every path, including early stops. In those cases nothing was
				// added, so it changes nothing.
				trans.Commit();
			}
		}
	}
}
