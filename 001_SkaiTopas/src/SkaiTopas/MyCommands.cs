/*
 * Adds AutoCAD commands that place and update coordinate-point block references. Each command does
 * nothing unless AppLicense.IsActive. All three read the shared static CoordExSettings, which
 * supplies the block name, layer, attribute tags, visibility flags, scale and station formatting.
 * STK2_COORDEXSETT shows a settings dialog, then makes the code and station attributes of matching
 * blocks follow the visibility flags. STK2_COORDEXPOINT and STK2_COORDEXPOLY first run
 * CoordEx_SetEnvironment in a committed transaction of its own. Then they prompt for a starting ID
 * and point type and insert numbered blocks: one at each jig pick, or along a polyline.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

namespace SkaiTopas
{
	public partial class MyCommands : IExtensionApplication
	{
		public static string MyAssemblyPath;
		public static string MyAssemblyName;

		public static Dravirio_License AppLicense;

		public static SkaiTopasDataSet DataSet;
		public static TEDR_DataSet TEDRdataSet;
		public static MyDwgFunctions AppFunctions;

		public static Database TemplateDatabase;

		/// <summary>
		/// All three commands dereference this without a null check, so it must be assigned before
		/// any of them runs.
		/// </summary>
		public static CoordExSettingsData CoordExSettings;

		public static ActivityDetails.ActivityDetails MyActivityDetails;

		public static bool NetworksLineWeightBold;

		public static Database SKadaTemplateDatabase;

		[CommandMethod("SkaiTopas", "STK2_COORDEXSETT", CommandFlags.Modal)]
		public void STK2_COORDEXSETT()
		{
			if (AppLicense.IsActive)
			{
				Dlg_CoordExSett mydlg = new Dlg_CoordExSett();

				// The dialog is modal, so the attribute pass below starts only after it closes and
				// uses whatever CoordExSettings holds at that moment.
				Application.ShowModalWindow(Application.MainWindow.Handle, mydlg, true);

				Document doc = Application.DocumentManager.MdiActiveDocument;
				Database db = doc.Database;
				Editor ed = doc.Editor;

				using (Transaction tr = db.TransactionManager.StartTransaction())
				{
					// Both conditions must match: a block reference named
					// CoordExSettings.BlockName that lies on CoordExSettings.Layer.
					TypedValue[] tvs = new TypedValue[]
					{
						new TypedValue((int)DxfCode.Operator, "<AND"),
						new TypedValue((int)DxfCode.BlockName, CoordExSettings.BlockName),
						new TypedValue((int)DxfCode.LayerName, CoordExSettings.Layer),
						new TypedValue((int)DxfCode.Operator, "AND>"),
					};
					SelectionFilter filter = new SelectionFilter(tvs);
					PromptSelectionResult res = doc.Editor.SelectAll(filter);
					if (res.Status == PromptStatus.OK)
					{
						SelectionSet sSet01 = res.Value;
						foreach (SelectedObject selObj in sSet01)
						{
							BlockReference br = (BlockReference)tr.GetObject(selObj.ObjectId, OpenMode.ForRead);
							AttributeReference attRef0 = br.GetAttributeReference(tr, CoordExSettings.CodeTag, OpenMode.ForRead);
							// A mismatch is detected when Invisible equals the wanted visibility.
							// For example, with CodeVisible true and Invisible true, Invisible
							// becomes false. Attributes already in the wanted state are never
							// opened for write.
							if (attRef0 != null && attRef0.Invisible == CoordExSettings.CodeVisible)
							{
								attRef0.UpgradeOpen();
								attRef0.Invisible = !CoordExSettings.CodeVisible;
							}
							attRef0 = br.GetAttributeReference(tr, CoordExSettings.StationOnAxisTag, OpenMode.ForRead);
							if (attRef0 != null && attRef0.Invisible == CoordExSettings.StationOnAxisVisible)
							{
								attRef0.UpgradeOpen();
								attRef0.Invisible = !CoordExSettings.StationOnAxisVisible;
							}
						}
					}
					// The commit happens even when the selection is empty or fails.
					tr.Commit();
				}
			}
		}

		[CommandMethod("SkaiTopas", "STK2_COORDEXPOINT", CommandFlags.Modal)]
		public void STK2_COORDEXPOINT()
		{
			if (AppLicense.IsActive)
			{
				Document doc = Application.DocumentManager.MdiActiveDocument;
				Database db = doc.Database;
				Editor ed = doc.Editor;

				using (Transaction tr = db.TransactionManager.StartTransaction())
				{
					// Committing here keeps the environment setup even if the user cancels a later
					// prompt.
					CoordExExtensions.CoordEx_SetEnvironment(db, tr);
					tr.Commit();
				}

				PromptStringOptions prStrOpts = new PromptStringOptions("\nEnter point starting number ( 1, A1, 1A, A, A1B): ");
				prStrOpts.DefaultValue = "1";
				PromptResult prRes = doc.Editor.GetString(prStrOpts);
				if (prRes.Status == PromptStatus.OK)
				{
					string startingNumber = prRes.StringResult;

					// Center's code "3" stays in effect if the keyword prompt is cancelled.
					string pointType = "3";

					string stationOnAxisString = "";

					PromptKeywordOptions pko = new PromptKeywordOptions("\nSelect point type: ");
					pko.Keywords.Add("Axis");
					pko.Keywords.Add("Boundary");
					pko.Keywords.Add("Center");
					pko.Keywords.Default = "Center";
					pko.AllowNone = false;

					PromptResult pkr = ed.GetKeywords(pko);
					if (pkr.Status == PromptStatus.OK)
					{
						// The first letter of the keyword picks the type code: Axis→"2",
						// Boundary→"1", Center→"3".
						switch (pkr.StringResult.Substring(0, 1))
						{
							case "A": pointType = "2"; break;
							case "B": pointType = "1"; break;
							case "C": pointType = "3"; break;
						}
					}

					PromptStringOptions prStrOpts1 = new PromptStringOptions("\nEnter point code: ");
					PromptResult prRes1 = doc.Editor.GetString(prStrOpts1);
					if (prRes1.Status == PromptStatus.OK)
					{
						// The entered code goes in as the second value argument to
						// CoordEx_SetBlockRefAttribRefsValues. This is the same slot where
						// STK2_COORDEXPOLY passes additionalDescription. The third argument stays
						// empty.
						stationOnAxisString = prRes1.StringResult;
					}

					string startingLettersPrefix, startingLettersPostfix;
					// Labels are rebuilt as prefix + number + postfix, so only the number
					// advances. For example, a prefix of "A" and a postfix of "B" from 1 give A1B,
					// A2B and so on.
					int number = CoordExExtensions.GetStartNumbering(startingNumber, out startingLettersPrefix, out startingLettersPostfix);

					bool stopLoop = false;

					// Each pick runs in its own transaction, so every placed point is committed at
					// once. Cancelling the jig ends the loop without losing earlier points.
					do
					{
						using (Transaction tr = db.TransactionManager.StartTransaction())
						{
							BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
							ObjectId blockId = bt[CoordExSettings.BlockName];
							BlockTableRecord btr = (BlockTableRecord)tr.GetObject(blockId, OpenMode.ForRead);
							// The reference is built at the origin with the configured scale. It
							// stays outside the database until the jig is confirmed.
							BlockReference br = new BlockReference(default(Point3d), blockId);
							br.ScaleFactors = new Scale3d(CoordExSettings.Scale);
							br.SetDatabaseDefaults();

							if (BlockMovingJig.Jig(br, "\nPick point location: "))
							{
								BlockTableRecord space = (BlockTableRecord)db.GetCurrentSpace(tr, OpenMode.ForWrite);
								space.AppendEntity(br);
								tr.AddNewlyCreatedDBObject(br, true);
								// Attributes are added only after the reference is appended and
								// registered with the transaction, so they belong to it before
								// their values are set.
								br.NewBlockRefAppendAttribFromBlockDef(tr, btr);
								br.CoordEx_SetBlockRefAttribRefsValues(tr, startingLettersPrefix + number.ToString() + startingLettersPostfix, stationOnAxisString, "", pointType);
								// The counter advances only after a successful placement.
								number++;
								tr.Commit();
							}
							else
							{
								stopLoop = true;
								tr.Abort();
							}
						}
					} while (stopLoop == false);
				}
			}
		}

		[CommandMethod("SkaiTopas", "STK2_COORDEXPOLY", CommandFlags.Modal)]
		public void STK2_COORDEXPOLY()
		{
			if (AppLicense.IsActive)
			{
				Document doc = Application.DocumentManager.MdiActiveDocument;
				Database db = doc.Database;
				Editor ed = doc.Editor;

				using (Transaction tr = db.TransactionManager.StartTransaction())
				{
					CoordExExtensions.CoordEx_SetEnvironment(db, tr);
					tr.Commit();
				}

				// These defaults apply if the user picks an entity without choosing a keyword
				// first.
				string extractOption = "Vertex";
				double figureSegmentLength = 100.0;

				PromptEntityOptions peo = new PromptEntityOptions("\nSelect polyline to coordinate: ");
				peo.SetRejectMessage("\nSelect only POLYLINE object: ");
				peo.AddAllowedClass(typeof(Polyline), false);
				peo.Keywords.Add("Vertex");
				peo.Keywords.Add("Measure");
				peo.Keywords.Default = "Vertex";

				PromptEntityResult per;
				// Keywords can be entered any number of times before the pick. Measure asks for a
				// segment length and becomes the default. A cancelled length prompt keeps the
				// previous length.
				while (true)
				{
					per = ed.GetEntity(peo);
					if (per.Status != PromptStatus.Keyword)
					{
						break;
					}

					extractOption = per.StringResult;
					
					if (extractOption == "Measure")
					{
						peo.Keywords.Default = "Measure";
						PromptDoubleOptions pro = new PromptDoubleOptions("\nSegment length: ");
						pro.DefaultValue = 100.0;
						pro.UseDefaultValue = true;
						pro.AllowZero = false;
						pro.AllowNegative = false;
						pro.AllowNone = false;
						PromptDoubleResult pdr = ed.GetDouble(pro);
						if (pdr.Status == PromptStatus.OK)
						{
							figureSegmentLength = pdr.Value;
						}
					}
					else
					{
						peo.Keywords.Default = "Vertex";
					}
				}
				// Any result other than a pick, such as a cancel, ends the command with nothing
				// changed.
				if (per.Status == PromptStatus.OK)
				{
					string stationOption = "Stationnumbering";
					int decimalsAfterPointCount = 0;
					double stationValueBase = 0.0;

					PromptStringOptions prStrOpts = new PromptStringOptions("\nEnter point starting ID (1, A1, 1A, A, A1B): ");
					prStrOpts.DefaultValue = "1";
					PromptResult prRes = doc.Editor.GetString(prStrOpts);
					if (prRes.Status == PromptStatus.OK)
					{
						string pointType = "1";
						string stationOnAxisString = "";
						string additionalDescription = "";
						bool pointOnAxis = false;

						PromptKeywordOptions pko = new PromptKeywordOptions("\nSelect point type: ");
						pko.Keywords.Add("Axis");
						pko.Keywords.Add("Boundary");
						pko.Keywords.Add("Center");
						pko.Keywords.Default = "Boundary";
						pko.AllowNone = false;

						PromptResult pkr = ed.GetKeywords(pko);
						if (pkr.Status == PromptStatus.OK)
						{
							switch (pkr.StringResult.Substring(0, 1))
							{
								case "A":
									pointType = "2";
									pointOnAxis = true;
									break;
								case "B": 
									pointType = "1"; 
									break;
								case "C": 
									pointType = "3"; 
									break;
							}
						}

						// Only the Axis type asks for a starting station. Other types keep base 0
						// and an empty station string.
						if (pointOnAxis)
						{
							PromptDoubleResult pdr1;
							// Stationnumbering asks for 0–6 decimals and replaces the sequential
							// labels with station numbers. Normalnumbering keeps the labels.
							// Entering a number ends the loop.
							while (true)
							{
								PromptDoubleOptions pro1 = new PromptDoubleOptions("\nEnter point station beginning value: ");
								pro1.DefaultValue = 0.0;
								pro1.UseDefaultValue = true;
								pro1.AllowNone = false;
								pro1.AllowNegative = false;
								pro1.Keywords.Add("Stationnumbering");
								pro1.Keywords.Add("Normalnumbering");
								pro1.Keywords.Default = "Stationnumbering";

								pdr1 = ed.GetDouble(pro1);
								if (pdr1.Status != PromptStatus.Keyword)
								{
									break;
								}

								stationOption = pdr1.StringResult;
								if (stationOption == "Stationnumbering")
								{
									PromptIntegerOptions pio = new PromptIntegerOptions("\nEnter the number of digits after the decimal point: ");
									pio.AllowNone = false;
									pio.LowerLimit = 0;
									pio.UpperLimit = 6;
									pio.DefaultValue = 0;
									pio.UseDefaultValue = true;
									PromptIntegerResult pir = ed.GetInteger(pio);
									if (pir.Status == PromptStatus.OK)
									{
										decimalsAfterPointCount = pir.Value;
									}
								}
							}
							// If the prompt is cancelled, the base stays 0.0.
							if (pdr1.Status == PromptStatus.OK)
							{
								stationValueBase = pdr1.Value;
							}
						}

						PromptStringOptions prStrOpts1 = new PromptStringOptions("\nEnter point code: ");
						PromptResult prRes1 = doc.Editor.GetString(prStrOpts1);
						if (prRes1.Status == PromptStatus.OK)
						{
							additionalDescription = prRes1.StringResult;
						}

						string startingLettersPrefix, startingLettersPostfix;
						int number = CoordExExtensions.GetStartNumbering(prRes.StringResult, out startingLettersPrefix, out startingLettersPostfix);

						// All inserts and updates share this one transaction, so an exception
						// before the commit discards them all.
						using (Transaction tr = db.TransactionManager.StartTransaction())
						{
							Polyline pLine = (Polyline)tr.GetObject(per.ObjectId, OpenMode.ForRead);

							BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
							ObjectId blockId = bt[CoordExSettings.BlockName];
							BlockTableRecord btr = (BlockTableRecord)tr.GetObject(blockId, OpenMode.ForRead);

							BlockTableRecord space = (BlockTableRecord)db.GetCurrentSpace(tr, OpenMode.ForWrite);

							if (extractOption == "Vertex")
							{
								// Existing blocks are keyed by vertex index, so re-running on the
								// same polyline updates them instead of adding duplicates.
								Dictionary<int, BlockReference> existingBlockReferences = CoordExExtensions.CoordEx_GetExistingBlkRefsOnPolylineVertex(pLine, tr);

								// Only vertices are visited, so a closed polyline gets no extra
								// point at its closing segment.
								for (int i = 0; i <= pLine.NumberOfVertices - 1; i++)
								{
									Point3d position = pLine.GetPoint3dAt(i);
									
									string codeString = startingLettersPrefix + number.ToString() + startingLettersPostfix;
									number++;
									if (pointOnAxis)
									{
										// The station is the distance along the polyline plus the
										// base. For example, a base of 50 and a vertex 120 along
										// give 170. The sequential number still increments even
										// when the station label replaces it.
										double stationOnAxisValue = pLine.GetDistAtPoint(position) + stationValueBase;
										if (stationOption == "Stationnumbering")
										{
											codeString = CoordExExtensions.GetStationNumber(stationOnAxisValue, decimalsAfterPointCount);
										}
										// The multiplier and precision affect only the station
										// attribute text, not the label from GetStationNumber.
										stationOnAxisValue *= CoordExSettings.StationOnAxisMultiplier;
										stationOnAxisString = MyExtensions.AsString(stationOnAxisValue, CoordExSettings.StationOnAxisPrecision);
									}
									if (existingBlockReferences.ContainsKey(i))
									{
										BlockReference br = existingBlockReferences[i];
										br.UpgradeOpen();
										br.CoordEx_SetBlockRefAttribRefsValues(tr, codeString, additionalDescription, stationOnAxisString, pointType);
									}
									else
									{
										db.CoordEx_InsertBlockReference(tr, space, btr, position, codeString, additionalDescription, stationOnAxisString, pointType);
									}
								}
							}
							else
							{
								// This finds the offset of the first point so that stations fall
								// on multiples of the segment length. For example, a base of 250
								// with segment 100 goes 250→150→50→-50, giving 50, so the first
								// point is at distance 50 (station 300). A base of 200 ends at
								// exactly 0, so the first point is at the start.
								double remainder = stationValueBase;
								while (remainder > 0)
								{
									remainder -= figureSegmentLength;
								}
								remainder = Math.Abs(remainder);

								double length = pLine.Length;
								double currentLength = remainder;
								// The comparison is strict, so no point is placed at the end when
								// the length is an exact multiple. For example, a length of 300
								// with segment 100 gives points at 0, 100 and 200.
								while (currentLength < length)
								{
									double param = pLine.GetParameterAtDistance(currentLength);
									Point3d position = pLine.GetPointAtParameter(param);

									string codeString = startingLettersPrefix + number.ToString() + startingLettersPostfix;
									number++;
									if (pointOnAxis)
									{
										double stationOnAxisValue = pLine.GetDistAtPoint(position) + stationValueBase;
										if (stationOption == "Stationnumbering")
										{
											codeString = CoordExExtensions.GetStationNumber(stationOnAxisValue, decimalsAfterPointCount);
										}
										stationOnAxisValue *= CoordExSettings.StationOnAxisMultiplier;
										stationOnAxisString = MyExtensions.AsString(stationOnAxisValue, CoordExSettings.StationOnAxisPrecision);
									}
									// Measure mode always inserts new blocks and never checks for
									// existing ones.
									db.CoordEx_InsertBlockReference(tr, space, btr, position, codeString, additionalDescription, stationOnAxisString, pointType);
									currentLength = currentLength + figureSegmentLength;
								}
							}

							tr.Commit();
						}
					}
				}
			}
		}
	}
}
