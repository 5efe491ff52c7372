/*
 * Holds AutoCAD command bodies that work on the active drawing. They replace selected PIKETAS
 * blocks with classified height-point blocks and toggle the bold-line setting for newly drawn
 * networks. They also build a length table of thick network lines, show or hide classified hatches
 * in model space, launch the topology check dialog, erase the objects and layers that check
 * leaves, and copy a per-day date and time summary of measurement points to the clipboard. Most
 * methods take the editor and database of the active document, prompt the user, and make their
 * changes inside one transaction that they commit. Classification rows are shared through the TIO
 * table of MyCommands.DataSet, looked up by code, together with lists in MyConstants and the user
 * settings.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SkaiTopas
{
	public partial class MyDwgFunctions
	{
		//Sukuria aukštyje taškus visiems aukšt taškams blokams, piešiams nestandartiniu būdu
		public void PiketaiAuksciuTaskai()
		{
			Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			Editor ed = acDoc.Editor;
			Database db = acDoc.Database;

			// The transaction is committed even when the selection is cancelled, since Commit sits
			// outside the status check.
			using (Transaction transaction_SelectObject = db.TransactionManager.StartTransaction())
			{

				// Keeps only block references (DXF start "Insert") whose block is named PIKETAS;
				// the <AND and AND> pair groups the two tests.
				TypedValue[] acTypValAr = new TypedValue[4];
				acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
				acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "Insert"), 1);
				acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "PIKETAS"), 2);
				acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 3);

				PromptSelectionOptions pso = new PromptSelectionOptions();
				pso.MessageForAdding = "\nParink „PIKETUS“ (įvesk _ALL visiems): ";
				SelectionFilter filter = new SelectionFilter(acTypValAr);

				PromptSelectionResult selRes;
				selRes = ed.GetSelection(pso, filter);
				if (selRes.Status == PromptStatus.OK)
				{
					int vnt = 0;
					BlockTable acBlkTbl = transaction_SelectObject.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
					LinetypeTable lt = transaction_SelectObject.GetObject(db.LinetypeTableId, OpenMode.ForRead) as LinetypeTable;
					// New blocks go to the current space, model or layout, opened for write so
					// AppendEntity can add to it.
					BlockTableRecord space = db.GetCurrentSpace(transaction_SelectObject, OpenMode.ForWrite);

					foreach (SelectedObject sObj in selRes.Value)
					{
						ObjectId br_id = sObj.ObjectId;
						BlockReference br = transaction_SelectObject.GetObject(br_id, OpenMode.ForRead) as BlockReference;

						//Read block insertion parameters and its attributes values
						BlockRefParameters brPar = new BlockRefParameters(br, transaction_SelectObject);

						#region GetBlockNameBySTbools

						// Default target block. A KODAS attribute whose text is one of the listed
						// codes replaces it, while any other or missing KODAS falls back to 2131.
						// Example: KODAS "2673" gives block 2673, and KODAS "9999" gives 2131.
						string blName = "2131";

						if (brPar.AttribRefParams.ContainsKey("KODAS"))
						{
							AttribRefParameters aRef = brPar.AttribRefParams["KODAS"];
							string kodas = aRef.TextString;
							switch (kodas)
							{
								case "2131":
								case "2132":
								case "2133":
								case "2134":
								case "2671":
								case "2672":
								case "2673":
								case "2674":
								case "2675":
								case "2676":
									blName = kodas;
									break;
							}
						}

						#endregion

						//Check if block exist in drawing
						if (!acBlkTbl.Has(blName))
						{
							// A missing definition is copied from the template database; the
							// second Has check below skips the point if the copy did not add it.
							db.CopyReplaceBlockFromTemplateDatabase(transaction_SelectObject, blName);
						}
						if (acBlkTbl.Has(blName))
						{
							// Without a TIO classification row for the code the point is skipped
							// and not counted.
							SkaiTopasDataSet.TIO_Row rTIO = MyCommands.DataSet.TIO.FindByKodas(blName);
							if (rTIO != null)
							{
								//search Linetypes
								if (!lt.Has(blName))
								{
									db.CopyReplaceLinetypeFromTemplateDatabase(transaction_SelectObject, blName);
								}

								//Create layer by tiesos classifications parameters
								db.SetLayer(transaction_SelectObject, rTIO.Kodas, rTIO.Spalva, rTIO.Kodas, rTIO.Storis, rTIO.Pavadinimas, false, false);

								ObjectId blockId = acBlkTbl[blName];
								BlockTableRecord actualSymbolBTR = transaction_SelectObject.GetObject(blockId, OpenMode.ForRead) as BlockTableRecord;

								//Update BlockTbbleRecord by templateTio row
								actualSymbolBTR = actualSymbolBTR.RenewByTemplate(rTIO, transaction_SelectObject, acBlkTbl);

								//Create block reference and parameters copped from parinktas block
								BlockReference newBr = new BlockReference(Point3d.Origin, blockId);

								//Uniformly scaled block can't take a non-uniform transform
								if (actualSymbolBTR.BlockScaling == BlockScaling.Uniform && !brPar.BlockTransform.IsUniformlyScaled())
								{
									newBr.Rotation = br.Rotation;
									double sx = br.ScaleFactors.X;
									if (sx > br.ScaleFactors.Y) { sx = br.ScaleFactors.Y; };
									newBr.ScaleFactors = new Scale3d(sx);
									newBr.Position = br.Position;
								}
								else
								{
									// Otherwise the whole transform of the old reference
									// (position, rotation, scale) is applied to the origin-placed
									// new one in one step.
									newBr.TransformBy(brPar.BlockTransform);
								}

								ObjectId newBR_Id = space.AppendEntity(newBr);
								// Registering the new reference with the transaction after
								// appending it makes it part of what Commit saves.
								transaction_SelectObject.AddNewlyCreatedDBObject(newBr, true);

								//Set properties by classifications parameters
								newBr.SetPropertiesByGKTR2020(transaction_SelectObject, rTIO, true);
								newBr.LinetypeScale = 1;
								newBr.Transparency = new Transparency(TransparencyMethod.ByLayer);

								//Append attributes to newBR with the values defined in block
								newBr.NewBlockRefAppendAttribFromBlockDef(transaction_SelectObject, actualSymbolBTR);

								// Override altitude text and its position from the selected block
								if (brPar.AttribRefParams.ContainsKey("AUKSTIS"))
								{
									AttribRefParameters aRef = brPar.AttribRefParams["AUKSTIS"];
									AttributeReference ar = newBr.GetAttributeReference(transaction_SelectObject, "Altitude", OpenMode.ForWrite);
									ar.TextString = aRef.TextString;
									ar.Position = aRef.Position;
								}

								vnt++;
							}
						}
					}
					// The selected PIKETAS references are not erased here; the count covers only
					// the points created.
					ed.WriteMessage("\nSukurta aukščio taškų: " + vnt + " vnt. ");
				}
				transaction_SelectObject.Commit();
			}
		}

		#region WORK WITH DIFERENT LINEWEIGHTS
		/// <summary>
		/// Asks whether newly drawn network lines should be bold, keeps the answer in
		/// MyCommands.NetworksLineWeightBold, and saves it to the user settings so it outlasts the
		/// session.
		/// </summary>
		public void SetNetworksLineWeight()
		{
			Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			Editor ed = acDoc.Editor;

			PromptKeywordOptions pKeyOpts = new PromptKeywordOptions("\nAr pastorinti naujai braižomas inžinerinių tinklų linijas? ");
			pKeyOpts.Keywords.Add("Taip");
			pKeyOpts.Keywords.Add("Ne");
			// The default offered is the opposite of the stored setting, so pressing Enter toggles
			// it. Example: stored true makes the default "Ne", which stores false.
			if (Properties.Settings.Default.NetworksLineWeightBold)
			{ pKeyOpts.Keywords.Default = "Ne"; }
			else
			{ pKeyOpts.Keywords.Default = "Taip"; }

			PromptResult pKeyRes = ed.GetKeywords(pKeyOpts);
			if (pKeyRes.Status == PromptStatus.OK)
			{
				switch (pKeyRes.StringResult)
				{
					case "Taip":
						MyCommands.NetworksLineWeightBold = true;
						break;
					case "Ne":
						MyCommands.NetworksLineWeightBold = false;
						break;
				}
				// Only reached on OK; cancelling leaves both the static flag and the saved setting
				// as they were.
				Properties.Settings.Default.NetworksLineWeightBold = MyCommands.NetworksLineWeightBold;
				Properties.Settings.Default.Save();
			}
		}

		/// <summary>
		/// Sums the lengths of thickened network lines, grouped by code and property, and places
		/// the result as a table at a picked point.
		/// </summary>
		public void BoldNetworkLinesReport()
		{
			Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			Editor ed = acDoc.Editor;
			Database db = acDoc.Database;

			// Passed by ref into every TIOentity, so all selected objects share one annotation
			// collection.
			IdPointsAnnotations idcs = new IdPointsAnnotations();
			IITLO_ataskaita ataskaita = new IITLO_ataskaita();

			// STK2_ITLEO_ATASKAITA is a Session command, so the drawing is locked before it is
			// changed.
			using (DocumentLock documentLock = acDoc.LockDocument())
			using (Transaction tr = db.TransactionManager.StartTransaction())
			{
				BlockTableRecord space = db.GetCurrentSpace(tr, OpenMode.ForWrite);

				PromptSelectionOptions pso = new PromptSelectionOptions();
				pso.MessageForAdding = "\nParink EO (įvesk _ALL visiems): ";
				PromptSelectionResult SelResult = ed.GetSelection(pso);
				if (SelResult.Status == PromptStatus.OK)
				{
					// Decimal places from 0 to 4, with Enter giving 2; the value formats every
					// length written to the table.
					PromptIntegerOptions pio = new PromptIntegerOptions("\nNurodyk skaičiavimo tikslumą: ");
					pio.AllowNone = true;
					pio.LowerLimit = 0;
					pio.UpperLimit = 4;
					pio.DefaultValue = 2;
					pio.UseDefaultValue = true;
					PromptIntegerResult pir = ed.GetInteger(pio);
					if (pir.Status == PromptStatus.OK)
					{
						int accuracy = pir.Value;

						foreach (SelectedObject sObj in SelResult.Value)
						{
							ObjectId tioObject = sObj.ObjectId;

							// Objects without a classification row are skipped before any code or
							// geometry test.
							SkaiTopasDataSet.TIO_Row rTIO = tioObject.GetTIOrow(tr);
							if (rTIO != null)
							{
								string kodas = rTIO.Kodas;
								if (MyConstants.NetworksWithDiferentLineWeihgt.Contains(kodas))
								{
									Entity ent = tr.GetObject(tioObject, OpenMode.ForRead) as Entity;
									// Explicit weights are compared by their value in hundredths
									// of a millimetre, and ByLayer, ByBlock and the default are
									// negative, so objects that inherit a thick weight from their
									// layer are not counted.
									if (ent.LineWeight >= LineWeight.LineWeight030)
									{
										string objClassDxfName = tioObject.ObjectClass.DxfName;
										if (objClassDxfName == "LWPOLYLINE" || objClassDxfName == "MLINE")
										{
											TIOentity tio = new TIOentity(tioObject, tr, ref idcs, rTIO, true);
											// Prideti adds the object into ataskaita.Ataskaita,
											// keyed by numeric code, with lengths per property and
											// running totals.
											ataskaita.Prideti(tr, ent, tio, accuracy);
										}
									}
								}
							}
						}

						if (ataskaita.Ataskaita.Count > 0)
						{
							PromptPointOptions ppo = new PromptPointOptions("\nRodyk lentelės vietą: ");
							ppo.AllowNone = true;
							PromptPointResult ppr = ed.GetPoint(ppo);
							if (ppr.Status == PromptStatus.OK)
							{
								// The table is placed on layer 0 with ByLayer linetype and colour
								// index 256 (ByLayer); cell (0,0) holds the report title.
								Autodesk.AutoCAD.DatabaseServices.Table tbl = new Table();
								tbl.Layer = "0";
								tbl.Linetype = "ByLayer";
								tbl.ColorIndex = 256;
								tbl.TableStyle = MyExtensions.ITO_SetTableStyle(db, tr);
								tbl.LineWeight = LineWeight.LineWeight013;
								tbl.Position = ppr.Value;
								tbl.InsertColumns(0, 1, 1);
								tbl.Columns[0].Width = 20;
								tbl.Columns[1].Width = 40;
								tbl.Cells[0, 0].TextString = ataskaita.AtaskaitosPavadinimas;
								// For each code it appends a merged heading "code. name", a header
								// row, one row per property and a "Viso:" subtotal row. Rows
								// always go at tbl.Rows.Count, so one code with two properties
								// adds five rows under the title.
								foreach (int linnum in ataskaita.Ataskaita.Keys)
								{
									int startRow = tbl.Rows.Count;
									tbl.InsertRows(startRow, 1, 1);
									CellRange tableMerge = CellRange.Create(tbl, startRow, 0, startRow, 1);
									tbl.MergeCells(tableMerge);
									// The integer key is turned back into a string to find the
									// classification row that supplies the heading name.
									SkaiTopasDataSet.TIO_Row rTIO = MyCommands.DataSet.TIO.FindByKodas(linnum.ToString());
									tbl.Cells[startRow, 0].TextString = linnum.ToString() + ". " + rTIO.Pavadinimas;
									startRow++;
									tbl.InsertRows(startRow, 1, 1);
									tbl.Cells[startRow, 0].TextString = "Savybė";
									tbl.Cells[startRow, 1].TextString = "Ilgis, m";
									IITLO_ataskaita.ITOataskaita line = ataskaita.Ataskaita[linnum];
									foreach (string savyte in line.Savybes.Keys)
									{
										startRow++;
										tbl.InsertRows(startRow, 1, 1);
										IITLO_ataskaita.ITOilgis ilgis = line.Savybes[savyte];
										tbl.Cells[startRow, 0].TextString = savyte;
										tbl.Cells[startRow, 1].TextString = ilgis.IlgisLinijose.AsString(accuracy);
									} 
									startRow++;
									tbl.InsertRows(startRow, 1, 1);
									tbl.Cells[startRow, 0].TextString = "Viso:";
									tbl.Cells[startRow, 0].Alignment = CellAlignment.MiddleRight;
									tbl.Cells[startRow, 1].TextString = line.IlgisLinijoseViso.AsString(accuracy);
								}
								// The grand total row is added only when more than one code was
								// reported.
								if (ataskaita.Ataskaita.Count > 1)
								{
									int startRow = tbl.Rows.Count;
									tbl.InsertRows(startRow, 1, 1);
									tbl.Cells[startRow, 0].TextString = "Iš viso:";
									tbl.Cells[startRow, 0].Alignment = CellAlignment.MiddleRight;
									tbl.Cells[startRow, 1].TextString = ataskaita.BendrasIlgisLinijose.AsString(accuracy);
								}

								space.AppendEntity(tbl);
								tr.AddNewlyCreatedDBObject(tbl, true);
							}
						}
					}
				}
				// Committed even on cancel; with no table appended nothing else in the drawing is
				// changed.
				tr.Commit();
			}
		}

		#endregion
		/// <summary>
		/// Shows or hides classified hatches, always in model space whatever space is current.
		/// </summary>
		public void ShowHideHatch()
		{
			Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			Editor ed = acDoc.Editor;
			Database db = acDoc.Database;

			PromptKeywordOptions pso = new PromptKeywordOptions("\nPlotinius EO: ");
			pso.Keywords.Add("Rodyti");
			pso.Keywords.Add("Slėpti");


			PromptResult pr = ed.GetKeywords(pso);
			if (pr.Status == PromptStatus.OK)
			{
				bool toVisible = true;
				if (pr.StringResult == "Slėpti") { toVisible = false; }
				using (Transaction trans = db.TransactionManager.StartTransaction())
				{
					BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
					BlockTableRecord space = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
					foreach (ObjectId item in space)
					{
						SkaiTopasDataSet.TIO_Row rTIO = item.GetTIOrow(trans);
						// The classification lookup runs for every model-space entity, and only
						// those with a row that are hatches are considered.
						if (rTIO != null && item.ObjectClass.DxfName == "HATCH")
						{
							Autodesk.AutoCAD.DatabaseServices.Hatch hat = trans.GetObject(item, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Hatch;
							// Hatches already in the wanted state stay open for read; only the
							// ones that change are upgraded for write.
							if (hat.Visible != toVisible)
							{
								hat.UpgradeOpen();
								hat.Visible = toVisible;
							}
						}
					}
					trans.Commit();
				}
			}
		}

		public void CheckTopology2()
		{
			// The rules file is read from the folder of the plugin assembly.
			string Defs = MyCommands.MyAssemblyPath + @"\" + @"SkaiTopasTopologyRules.json";


			// A one-element array, because the dialog takes an array of groups.
			TopologiesGroup[] tg = new TopologiesGroup[] { new TopologiesGroup(Defs) };

			// If the rules file is not valid, nothing is checked or shown and no message is
			// written.
			if (tg[0].IsValid)
			{
				tg[0].CheckTopologies();

				Dlg_CheckTopology dialog = new Dlg_CheckTopology(tg);
				// Modeless, so the drawing stays usable while the dialog is open.
				Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModelessWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle,
						dialog, true);
			}


		}


		
		public void EraseTopologyCheckObjects()
		{
			Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			Database db = acDoc.Database;
			Editor ed = acDoc.Editor;

			int villlyrcount = MyConstants.TopolgiesLayers.Count;
			// Filter layout: "<OR", one LayerName test per topology layer, then "OR>", hence count
			// plus two slots.
			TypedValue[] acTypValAr = new TypedValue[villlyrcount + 2];
			acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 0);
			for (int i = 1; i <= villlyrcount; i++)
			{
				// Keys are found by casting 0 to count−1 to TopologyRules, so the dictionary must
				// hold every enum value from 0 upward.
				TopologyLayer lyr = MyConstants.TopolgiesLayers[(TopologyRules)(byte)(i - 1)];
				string layerTopologyName = lyr.Name;
				acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, layerTopologyName), i);
			}
			acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), villlyrcount + 1);

			SelectionFilter filter = new SelectionFilter(acTypValAr);

			PromptSelectionResult SelRes;
			// SelectAll takes matching objects from the whole drawing without prompting.
			SelRes = ed.SelectAll(filter);
			using (Transaction trans = db.TransactionManager.StartTransaction())
			{
				if (SelRes.Status == PromptStatus.OK)
				{
					foreach (SelectedObject item in SelRes.Value)
					{

						Entity ent = trans.GetObject(item.ObjectId, OpenMode.ForWrite) as Entity;
						ent.Erase();
					}
				}
				LayerTable lt = trans.GetObject(db.LayerTableId, OpenMode.ForWrite) as LayerTable;
				// Layer 0 is made current first, because the current layer cannot be erased.
				db.Clayer = lt["0"];
				foreach (TopologyRules lyrName in MyConstants.TopolgiesLayers.Keys)
				{
					TopologyLayer lyr = MyConstants.TopolgiesLayers[lyrName];
					string layerTopologyName = lyr.Name;
					// Topology layers not present in the drawing are skipped.
					if (lt.Has(layerTopologyName))
					{
						LayerTableRecord lyrTblRec = trans.GetObject(lt[layerTopologyName], OpenMode.ForWrite) as LayerTableRecord;
						lyrTblRec.Erase();
					}
					

				}
				trans.Commit();
			}
		}


		/// <summary>
		/// Reads date and time attributes from references of one chosen block and copies a per-day
		/// summary of first and last times to the clipboard.
		/// </summary>
		public void MeasurePointDateTimeReport()
		{
			Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			Editor ed = acDoc.Editor;
			Database db = acDoc.Database;

			TypedValue[] acTypValAr = new TypedValue[1];
			acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "Insert"), 0);

			SelectionFilter filter = new SelectionFilter(acTypValAr);

			PromptSelectionOptions pso = new PromptSelectionOptions();
			pso.MessageForAdding = "\nParink matavimo taško bloką jo pavadinimo identifikavimui: ";
			// Only one sample block is taken, to learn which block to report on.
			pso.SingleOnly = true;

			PromptSelectionResult selRes;
			selRes = ed.GetSelection(pso, filter);
			if (selRes.Status == PromptStatus.OK)
			{
				using (Transaction transaction_SelectObject = db.TransactionManager.StartTransaction())
				{
					BlockReference br = transaction_SelectObject.GetObject(selRes.Value[0].ObjectId, OpenMode.ForRead) as BlockReference;
					br.Highlight();
					// The name of the sample block filters the next selection, so only references
					// of the same block, its changed dynamic copies included, can be picked.
					string origin = br.OriginName();
					TypedValue[] acTypValArOrigin = new TypedValue[4];
					acTypValArOrigin.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
					acTypValArOrigin.SetValue(new TypedValue((int)DxfCode.Start, "Insert"), 1);
					// The comma separates alternatives, and the backquote makes the next asterisk
					// literal, so "`*U*" matches anonymous block names starting with *U, as
					// dynamic block copies have.
					acTypValArOrigin.SetValue(new TypedValue((int)DxfCode.BlockName, origin + ",`*U*"), 2);
					acTypValArOrigin.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 3);
					SelectionFilter fil = new SelectionFilter(acTypValArOrigin);
					PromptSelectionOptions selOpt = new PromptSelectionOptions();
					selOpt.MessageForAdding = "\nParink matavimų taškų blokus datos ir laiko ataskaitai (įvesk _ALL visiems): ";
					PromptSelectionResult selrs = ed.GetSelection(selOpt, fil);
					if (selrs.Status == PromptStatus.OK)
					{
						List<DateTime> datalaikai = new List<DateTime>();
						List<string> dAttribKeys = new List<string>() { "DATA", "DATE" };
						List<string> laAttribKeys = new List<string>() { "LAIKAS", "TIME" };
						foreach (SelectedObject sObj in selrs.Value)
						{
							ObjectId mblId = sObj.ObjectId;
							BlockReference mbl = transaction_SelectObject.GetObject(mblId, OpenMode.ForRead) as BlockReference;
							// The *U* pattern also admits anonymous references of other blocks;
							// comparing origin names drops them.
							if (mbl.OriginName() != origin) { continue; }
							Dictionary<string, string> pairs = mbl.GetAllAttribRefValues(transaction_SelectObject);
							// DATA pairs with LAIKAS and DATE with TIME, by index. Both pairs are
							// tried, so a block holding both adds two values, and text that does
							// not parse in the current culture is skipped.
							for (int i = 0; i < dAttribKeys.Count; i++)
							{
								if (pairs.ContainsKey(dAttribKeys[i]) && pairs.ContainsKey(laAttribKeys[i]))
								{
									string val = pairs[dAttribKeys[i]] + " " + pairs[laAttribKeys[i]];
									DateTime dt;
									bool succeeded = DateTime.TryParse(val, out dt);
									if (succeeded) { datalaikai.Add(dt); }
								}
							}
						}
						// Padarom diktionarinių grupes pagal dienas
						SortedDictionary<string, List<DateTime>> datalaikaiDictionary = new SortedDictionary<string, List<DateTime>>();
						foreach (DateTime dt in datalaikai)
						{
							// The key is formatted yyyy-MM-dd so that the string order of
							// SortedDictionary is chronological.
							string key = dt.ToString("yyyy-MM-dd");
							if (datalaikaiDictionary.ContainsKey(key)) { datalaikaiDictionary[key].Add(dt); }
							else { datalaikaiDictionary.Add(key, new List<DateTime>() { dt }); }
						}
						string report = "";
						int ind = 0;
						foreach (string key in datalaikaiDictionary.Keys)
						{
							// Times within a day are sorted and the first and last give the range;
							// a single time repeats itself. Example: 09:05, 14:30 and 11:00 give
							// "09:05–14:30".
							List<DateTime> datalaikaikDictionary = (from x in datalaikaiDictionary[key] orderby x.TimeOfDay select x).ToList();
							ind++;
							string t1 = datalaikaikDictionary[0].ToString("HH:mm");
							string dd = t1;
							if (datalaikaikDictionary.Count > 1) { dd = datalaikaikDictionary[datalaikaikDictionary.Count - 1].ToString("HH:mm"); }

							// Days are joined with "; " after "day, start–end".
							if (ind == 1) { report = key + ", " + t1 + "–" + dd; }
							else { report = report + "; " + key + ", " + t1 + "–" + dd; }
						}
						if (report.Length > 0)
						{
							System.Windows.Forms.Clipboard.SetText(report);
							ed.WriteMessage("\nMatavimo taškų datos ir laiko ataskaita patalpinta iškarpinėje: ");
							ed.WriteMessage("\n" + report);
						}
						else ed.WriteMessage("\nAtaskaita nesukurta! Neparinkti blokai, blokai neturi tinkamų atributų arba atributų reikšmės netinkamos! ");
					}
					// Removes the highlight set on the sample block before committing.
					br.Unhighlight();
					transaction_SelectObject.Commit();
				}
			}
		}


	}
}
