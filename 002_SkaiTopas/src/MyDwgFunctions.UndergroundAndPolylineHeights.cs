/*
 * Two editor routines work on the active drawing. The first finds every entity whose linetype name
 * is in a configured set of codes. For seven fixed groups, it also pairs lightweight polylines of
 * some codes with block references of related codes and adds the references that
 * GetPointsOnPolyline returns. All of these become the editor's implied selection. The second asks
 * for lightweight polylines and takes every POINT position in the drawing, gives matched vertices
 * the point heights and fills the heights between matches by interpolation. It writes each result
 * as a new 3D polyline on its own layer, and each routine does its database work inside one
 * transaction it commits.
 */
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using Bricscad.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using Teigha.Geometry;

namespace SkaiTopas
{
	/// <summary>
	/// Holds two command bodies that keep no state between calls; each reads the active document,
	/// editor and database afresh.
	/// </summary>
	public class MyDwgFunctions
	{
		/// <summary>
		/// Selects without prompting and changes nothing in the drawing; the result is left as the
		/// pickfirst selection. If the first, linetype-only filter matches nothing, the method
		/// returns before any polyline or block group is searched, so no selection is set at all.
		/// </summary>
		public void ParinkPozeminiusObjektus()
		{
			Document mdiActiveDocument = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
			Editor editor = mdiActiveDocument.Editor;
			Teigha.DatabaseServices.Database database = mdiActiveDocument.Database;
			// The set is read from shared data on MyCommands; its size fixes the filter length,
			// which is two slots more than the count to hold the opening and closing OR operators.
			HashSet<string> codesNotBelongingTopoPilnasTurinys = MyCommands.DataSet.TIO.CodesNotBelongingTopoPilnasTurinys;
			// Worked example: with three codes the array has five slots, with "<OR" at index 0,
			// the codes at 1 to 3 and "OR>" at 4. Group code -4 marks a conditional operator, and
			// group code 6 compares the entity's linetype name.
			Teigha.DatabaseServices.TypedValue[] array = new Teigha.DatabaseServices.TypedValue[codesNotBelongingTopoPilnasTurinys.Count + 2];
			array.SetValue(new Teigha.DatabaseServices.TypedValue(-4, "<OR"), 0);
			int num = 0;
			foreach (string item in codesNotBelongingTopoPilnasTurinys)
			{
				// num is raised before each write, so the first code lands at index 1 after "<OR",
				// and after the loop num equals the count of codes, which places "OR>" at num + 1.
				num++;
				array.SetValue(new Teigha.DatabaseServices.TypedValue(6, item), num);
			}
			// Collects the ids to select; being a HashSet, it keeps an entity found both by the
			// first filter and by a group below only once.
			HashSet<Teigha.DatabaseServices.ObjectId> hashSet = new HashSet<Teigha.DatabaseServices.ObjectId>();
			array.SetValue(new Teigha.DatabaseServices.TypedValue(-4, "OR>"), num + 1);
			SelectionFilter filter = new SelectionFilter(array);
			PromptSelectionResult promptSelectionResult = editor.SelectAll(filter);
			// Only an OK status continues; any other status, including a filter that matches
			// nothing, ends the method with the selection unchanged.
			if (promptSelectionResult.Status == PromptStatus.OK)
			{
				foreach (SelectedObject item2 in promptSelectionResult.Value)
				{
					hashSet.Add(item2.ObjectId);
				}
				// The transaction is handed to every GetPointsOnPolyline call below; nothing is
				// written, and the commit just ends it.
				using (Teigha.DatabaseServices.Transaction transaction = database.TransactionManager.StartTransaction())
				{
					// objectIdCollection holds a group's polylines and objectIdCollection2 its
					// block references; each pair is passed together to GetPointsOnPolyline.
					Teigha.DatabaseServices.ObjectIdCollection objectIdCollection = new Teigha.DatabaseServices.ObjectIdCollection();
					Teigha.DatabaseServices.ObjectIdCollection objectIdCollection2 = new Teigha.DatabaseServices.ObjectIdCollection();
					// First group: lightweight polylines (group code 0) whose linetype is one of
					// four codes; the outer AND requires both the type and one of the names.
					array = new Teigha.DatabaseServices.TypedValue[9]
					{
						new Teigha.DatabaseServices.TypedValue(-4, "<AND"),
						new Teigha.DatabaseServices.TypedValue(-4, "<OR"),
						new Teigha.DatabaseServices.TypedValue(6, "3101"),
						new Teigha.DatabaseServices.TypedValue(6, "3102"),
						new Teigha.DatabaseServices.TypedValue(6, "3103"),
						new Teigha.DatabaseServices.TypedValue(6, "3108"),
						new Teigha.DatabaseServices.TypedValue(-4, "OR>"),
						new Teigha.DatabaseServices.TypedValue(0, "LWPOLYLINE"),
						new Teigha.DatabaseServices.TypedValue(-4, "AND>")
					};
					filter = new SelectionFilter(array);
					promptSelectionResult = editor.SelectAll(filter);
					// Receives the ids returned for each group and is overwritten group after
					// group, while every result is merged into hashSet.
					HashSet<Teigha.DatabaseServices.ObjectId> pointsOnPolyline;
					// If no polyline matches, the collection stays empty and GetPointsOnPolyline
					// is still called for the group.
					if (promptSelectionResult.Status == PromptStatus.OK)
					{
						foreach (SelectedObject item3 in promptSelectionResult.Value)
						{
							objectIdCollection.Add(item3.ObjectId);
						}
					}
					// Block references (INSERT) of the single code that is paired with the first
					// group's polylines.
					array = new Teigha.DatabaseServices.TypedValue[4]
					{
						new Teigha.DatabaseServices.TypedValue(-4, "<AND"),
						new Teigha.DatabaseServices.TypedValue(6, "3156"),
						new Teigha.DatabaseServices.TypedValue(0, "INSERT"),
						new Teigha.DatabaseServices.TypedValue(-4, "AND>")
					};
					filter = new SelectionFilter(array);
					promptSelectionResult = editor.SelectAll(filter);
					if (promptSelectionResult.Status == PromptStatus.OK)
					{
						foreach (SelectedObject item4 in promptSelectionResult.Value)
						{
							objectIdCollection2.Add(item4.ObjectId);
						}
					}
					// Called on the references with the polylines, a tolerance of 0.001 drawing
					// units and the open transaction; every id it returns is merged into the
					// selection.
					pointsOnPolyline = objectIdCollection2.GetPointsOnPolyline(objectIdCollection, 0.001, transaction);
					foreach (Teigha.DatabaseServices.ObjectId item5 in pointsOnPolyline)
					{
						hashSet.Add(item5);
					}
					objectIdCollection = new Teigha.DatabaseServices.ObjectIdCollection();
					objectIdCollection2 = new Teigha.DatabaseServices.ObjectIdCollection();
					// Second group: polylines of two codes, paired below with block references of
					// four codes.
					array = new Teigha.DatabaseServices.TypedValue[7]
					{
						new Teigha.DatabaseServices.TypedValue(-4, "<AND"),
						new Teigha.DatabaseServices.TypedValue(-4, "<OR"),
						new Teigha.DatabaseServices.TypedValue(6, "3201"),
						new Teigha.DatabaseServices.TypedValue(6, "3202"),
						new Teigha.DatabaseServices.TypedValue(-4, "OR>"),
						new Teigha.DatabaseServices.TypedValue(0, "LWPOLYLINE"),
						new Teigha.DatabaseServices.TypedValue(-4, "AND>")
					};
					filter = new SelectionFilter(array);
					promptSelectionResult = editor.SelectAll(filter);
					if (promptSelectionResult.Status == PromptStatus.OK)
					{
						foreach (SelectedObject item6 in promptSelectionResult.Value)
						{
							objectIdCollection.Add(item6.ObjectId);
						}
					}
					array = new Teigha.DatabaseServices.TypedValue[9]
					{
						new Teigha.DatabaseServices.TypedValue(-4, "<AND"),
						new Teigha.DatabaseServices.TypedValue(-4, "<OR"),
						new Teigha.DatabaseServices.TypedValue(6, "3222"),
						new Teigha.DatabaseServices.TypedValue(6, "3223"),
						new Teigha.DatabaseServices.TypedValue(6, "3225"),
						new Teigha.DatabaseServices.TypedValue(6, "3256"),
						new Teigha.DatabaseServices.TypedValue(-4, "OR>"),
						new Teigha.DatabaseServices.TypedValue(0, "INSERT"),
						new Teigha.DatabaseServices.TypedValue(-4, "AND>")
					};
					filter = new SelectionFilter(array);
					promptSelectionResult = editor.SelectAll(filter);
					if (promptSelectionResult.Status == PromptStatus.OK)
					{
						foreach (SelectedObject item7 in promptSelectionResult.Value)
						{
							objectIdCollection2.Add(item7.ObjectId);
						}
					}
					pointsOnPolyline = objectIdCollection2.GetPointsOnPolyline(objectIdCollection, 0.001, transaction);
					foreach (Teigha.DatabaseServices.ObjectId item8 in pointsOnPolyline)
					{
						hashSet.Add(item8);
					}
					objectIdCollection = new Teigha.DatabaseServices.ObjectIdCollection();
					objectIdCollection2 = new Teigha.DatabaseServices.ObjectIdCollection();
					// Third group: polylines of one code, paired with four block codes.
					array = new Teigha.DatabaseServices.TypedValue[4]
					{
						new Teigha.DatabaseServices.TypedValue(-4, "<AND"),
						new Teigha.DatabaseServices.TypedValue(6, "3301"),
						new Teigha.DatabaseServices.TypedValue(0, "LWPOLYLINE"),
						new Teigha.DatabaseServices.TypedValue(-4, "AND>")
					};
					filter = new SelectionFilter(array);
					promptSelectionResult = editor.SelectAll(filter);
					if (promptSelectionResult.Status == PromptStatus.OK)
					{
						foreach (SelectedObject item9 in promptSelectionResult.Value)
						{
							objectIdCollection.Add(item9.ObjectId);
						}
					}
					array = new Teigha.DatabaseServices.TypedValue[9]
					{
						new Teigha.DatabaseServices.TypedValue(-4, "<AND"),
						new Teigha.DatabaseServices.TypedValue(-4, "<OR"),
						new Teigha.DatabaseServices.TypedValue(6, "3322"),
						new Teigha.DatabaseServices.TypedValue(6, "3323"),
						new Teigha.DatabaseServices.TypedValue(6, "3325"),
						new Teigha.DatabaseServices.TypedValue(6, "3356"),
						new Teigha.DatabaseServices.TypedValue(-4, "OR>"),
						new Teigha.DatabaseServices.TypedValue(0, "INSERT"),
						new Teigha.DatabaseServices.TypedValue(-4, "AND>")
					};
					filter = new SelectionFilter(array);
					promptSelectionResult = editor.SelectAll(filter);
					if (promptSelectionResult.Status == PromptStatus.OK)
					{
						foreach (SelectedObject item10 in promptSelectionResult.Value)
						{
							objectIdCollection2.Add(item10.ObjectId);
						}
					}
					pointsOnPolyline = objectIdCollection2.GetPointsOnPolyline(objectIdCollection, 0.001, transaction);
					foreach (Teigha.DatabaseServices.ObjectId item11 in pointsOnPolyline)
					{
						hashSet.Add(item11);
					}
					objectIdCollection = new Teigha.DatabaseServices.ObjectIdCollection();
					objectIdCollection2 = new Teigha.DatabaseServices.ObjectIdCollection();
					// Fourth group, built the same way as the third.
					array = new Teigha.DatabaseServices.TypedValue[4]
					{
						new Teigha.DatabaseServices.TypedValue(-4, "<AND"),
						new Teigha.DatabaseServices.TypedValue(6, "3401"),
						new Teigha.DatabaseServices.TypedValue(0, "LWPOLYLINE"),
						new Teigha.DatabaseServices.TypedValue(-4, "AND>")
					};
					filter = new SelectionFilter(array);
					promptSelectionResult = editor.SelectAll(filter);
					if (promptSelectionResult.Status == PromptStatus.OK)
					{
						foreach (SelectedObject item12 in promptSelectionResult.Value)
						{
							objectIdCollection.Add(item12.ObjectId);
						}
					}
					array = new Teigha.DatabaseServices.TypedValue[9]
					{
						new Teigha.DatabaseServices.TypedValue(-4, "<AND"),
						new Teigha.DatabaseServices.TypedValue(-4, "<OR"),
						new Teigha.DatabaseServices.TypedValue(6, "3422"),
						new Teigha.DatabaseServices.TypedValue(6, "3423"),
						new Teigha.DatabaseServices.TypedValue(6, "3425"),
						new Teigha.DatabaseServices.TypedValue(6, "3456"),
						new Teigha.DatabaseServices.TypedValue(-4, "OR>"),
						new Teigha.DatabaseServices.TypedValue(0, "INSERT"),
						new Teigha.DatabaseServices.TypedValue(-4, "AND>")
					};
					filter = new SelectionFilter(array);
					promptSelectionResult = editor.SelectAll(filter);
					if (promptSelectionResult.Status == PromptStatus.OK)
					{
						foreach (SelectedObject item13 in promptSelectionResult.Value)
						{
							objectIdCollection2.Add(item13.ObjectId);
						}
					}
					pointsOnPolyline = objectIdCollection2.GetPointsOnPolyline(objectIdCollection, 0.001, transaction);
					foreach (Teigha.DatabaseServices.ObjectId item14 in pointsOnPolyline)
					{
						hashSet.Add(item14);
					}
					objectIdCollection = new Teigha.DatabaseServices.ObjectIdCollection();
					objectIdCollection2 = new Teigha.DatabaseServices.ObjectIdCollection();
					// Fifth group: polylines of two codes, paired with four block codes.
					array = new Teigha.DatabaseServices.TypedValue[7]
					{
						new Teigha.DatabaseServices.TypedValue(-4, "<AND"),
						new Teigha.DatabaseServices.TypedValue(-4, "<OR"),
						new Teigha.DatabaseServices.TypedValue(6, "3501"),
						new Teigha.DatabaseServices.TypedValue(6, "3506"),
						new Teigha.DatabaseServices.TypedValue(-4, "OR>"),
						new Teigha.DatabaseServices.TypedValue(0, "LWPOLYLINE"),
						new Teigha.DatabaseServices.TypedValue(-4, "AND>")
					};
					filter = new SelectionFilter(array);
					promptSelectionResult = editor.SelectAll(filter);
					if (promptSelectionResult.Status == PromptStatus.OK)
					{
						foreach (SelectedObject item15 in promptSelectionResult.Value)
						{
							objectIdCollection.Add(item15.ObjectId);
						}
					}
					array = new Teigha.DatabaseServices.TypedValue[9]
					{
						new Teigha.DatabaseServices.TypedValue(-4, "<AND"),
						new Teigha.DatabaseServices.TypedValue(-4, "<OR"),
						new Teigha.DatabaseServices.TypedValue(6, "3522"),
						new Teigha.DatabaseServices.TypedValue(6, "3523"),
						new Teigha.DatabaseServices.TypedValue(6, "3525"),
						new Teigha.DatabaseServices.TypedValue(6, "3556"),
						new Teigha.DatabaseServices.TypedValue(-4, "OR>"),
						new Teigha.DatabaseServices.TypedValue(0, "INSERT"),
						new Teigha.DatabaseServices.TypedValue(-4, "AND>")
					};
					filter = new SelectionFilter(array);
					promptSelectionResult = editor.SelectAll(filter);
					if (promptSelectionResult.Status == PromptStatus.OK)
					{
						foreach (SelectedObject item16 in promptSelectionResult.Value)
						{
							objectIdCollection2.Add(item16.ObjectId);
						}
					}
					pointsOnPolyline = objectIdCollection2.GetPointsOnPolyline(objectIdCollection, 0.001, transaction);
					foreach (Teigha.DatabaseServices.ObjectId item17 in pointsOnPolyline)
					{
						hashSet.Add(item17);
					}
					// The collections are renewed before this group, so the lines and symbols
					// of the previous group are not tested again together with the new ones.
					objectIdCollection = new Teigha.DatabaseServices.ObjectIdCollection();
					objectIdCollection2 = new Teigha.DatabaseServices.ObjectIdCollection();
					array = new Teigha.DatabaseServices.TypedValue[7]
					{
						new Teigha.DatabaseServices.TypedValue(-4, "<AND"),
						new Teigha.DatabaseServices.TypedValue(-4, "<OR"),
						new Teigha.DatabaseServices.TypedValue(6, "3801"),
						new Teigha.DatabaseServices.TypedValue(6, "3802"),
						new Teigha.DatabaseServices.TypedValue(-4, "OR>"),
						new Teigha.DatabaseServices.TypedValue(0, "LWPOLYLINE"),
						new Teigha.DatabaseServices.TypedValue(-4, "AND>")
					};
					filter = new SelectionFilter(array);
					promptSelectionResult = editor.SelectAll(filter);
					if (promptSelectionResult.Status == PromptStatus.OK)
					{
						foreach (SelectedObject item18 in promptSelectionResult.Value)
						{
							objectIdCollection.Add(item18.ObjectId);
						}
					}
					// Sixth group: a single block code is paired with the two polyline codes
					// above.
					array = new Teigha.DatabaseServices.TypedValue[4]
					{
						new Teigha.DatabaseServices.TypedValue(-4, "<AND"),
						new Teigha.DatabaseServices.TypedValue(6, "3856"),
						new Teigha.DatabaseServices.TypedValue(0, "INSERT"),
						new Teigha.DatabaseServices.TypedValue(-4, "AND>")
					};
					filter = new SelectionFilter(array);
					promptSelectionResult = editor.SelectAll(filter);
					if (promptSelectionResult.Status == PromptStatus.OK)
					{
						foreach (SelectedObject item19 in promptSelectionResult.Value)
						{
							objectIdCollection2.Add(item19.ObjectId);
						}
					}
					pointsOnPolyline = objectIdCollection2.GetPointsOnPolyline(objectIdCollection, 0.001, transaction);
					foreach (Teigha.DatabaseServices.ObjectId item20 in pointsOnPolyline)
					{
						hashSet.Add(item20);
					}
					objectIdCollection = new Teigha.DatabaseServices.ObjectIdCollection();
					objectIdCollection2 = new Teigha.DatabaseServices.ObjectIdCollection();
					// Seventh group: polylines of one code, paired with two block codes.
					array = new Teigha.DatabaseServices.TypedValue[4]
					{
						new Teigha.DatabaseServices.TypedValue(-4, "<AND"),
						new Teigha.DatabaseServices.TypedValue(6, "3901"),
						new Teigha.DatabaseServices.TypedValue(0, "LWPOLYLINE"),
						new Teigha.DatabaseServices.TypedValue(-4, "AND>")
					};
					filter = new SelectionFilter(array);
					promptSelectionResult = editor.SelectAll(filter);
					if (promptSelectionResult.Status == PromptStatus.OK)
					{
						foreach (SelectedObject item21 in promptSelectionResult.Value)
						{
							objectIdCollection.Add(item21.ObjectId);
						}
					}
					array = new Teigha.DatabaseServices.TypedValue[7]
					{
						new Teigha.DatabaseServices.TypedValue(-4, "<AND"),
						new Teigha.DatabaseServices.TypedValue(-4, "<OR"),
						new Teigha.DatabaseServices.TypedValue(6, "3922"),
						new Teigha.DatabaseServices.TypedValue(6, "3956"),
						new Teigha.DatabaseServices.TypedValue(-4, "OR>"),
						new Teigha.DatabaseServices.TypedValue(0, "INSERT"),
						new Teigha.DatabaseServices.TypedValue(-4, "AND>")
					};
					filter = new SelectionFilter(array);
					promptSelectionResult = editor.SelectAll(filter);
					if (promptSelectionResult.Status == PromptStatus.OK)
					{
						foreach (SelectedObject item22 in promptSelectionResult.Value)
						{
							objectIdCollection2.Add(item22.ObjectId);
						}
					}
					pointsOnPolyline = objectIdCollection2.GetPointsOnPolyline(objectIdCollection, 0.001, transaction);
					foreach (Teigha.DatabaseServices.ObjectId item23 in pointsOnPolyline)
					{
						hashSet.Add(item23);
					}
					transaction.Commit();
				}
				// An empty set leaves any existing implied selection untouched.
				if (hashSet.Count > 0)
				{
					Teigha.DatabaseServices.ObjectId[] array2 = new Teigha.DatabaseServices.ObjectId[hashSet.Count];
					// num2 starts at -1 and is raised before each write, so the ids fill indices 0
					// to Count - 1 in the set's enumeration order.
					int num2 = -1;
					foreach (Teigha.DatabaseServices.ObjectId item24 in hashSet)
					{
						num2++;
						array2[num2] = item24;
					}
					// Makes these entities the editor's pickfirst selection, so they appear
					// selected when the method returns.
					editor.SetImpliedSelection(array2);
				}
			}
		}

		/// <summary>
		/// Builds a new 3D polyline for each picked polyline that the POINT entities fit, taking
		/// its vertex heights from those points; the source polylines are only read. An empty or
		/// cancelled pick, or a drawing with no POINT, ends with a message and no transaction is
		/// opened.
		/// </summary>
		public void PolylineTo3Dpolyline()
		{
			Document mdiActiveDocument = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
			Teigha.DatabaseServices.Database database = mdiActiveDocument.Database;
			Editor editor = mdiActiveDocument.Editor;
			// Every 3D polyline this method creates goes on this layer; SetLayer is called with
			// the name before any entity is added.
			string layer3Dpoli = "_ST_Poli3D";
			Teigha.DatabaseServices.TypedValue[] array = new Teigha.DatabaseServices.TypedValue[1]
			{
				new Teigha.DatabaseServices.TypedValue(0, "LWPOLYLINE")
			};
			// The filter limits the user's picks to lightweight polylines, and the two messages
			// are the prompts for adding and removing picks.
			SelectionFilter filter = new SelectionFilter(array);
			PromptSelectionOptions promptSelectionOptions = new PromptSelectionOptions();
			promptSelectionOptions.MessageForAdding = "\nParink polilinijas: ";
			promptSelectionOptions.MessageForRemoval = "\nPašalink polilinijas: ";
			PromptSelectionResult selection = editor.GetSelection(promptSelectionOptions, filter);
			if (selection.Status == PromptStatus.OK)
			{
				Teigha.DatabaseServices.TypedValue[] array2 = new Teigha.DatabaseServices.TypedValue[1]
				{
					new Teigha.DatabaseServices.TypedValue(0, "POINT")
				};
				SelectionFilter filter2 = new SelectionFilter(array2);
				// Takes every POINT in the drawing, not only those near the picked polylines;
				// which points match is left to GetIntersectionBy2D.
				PromptSelectionResult promptSelectionResult = editor.SelectAll(filter2);
				if (promptSelectionResult.Status == PromptStatus.OK)
				{
					// count is the number of picked polylines and my3polilinijos the number of 3D
					// polylines actually made; the final message reports both.
					int count = selection.Value.Count;
					int my3polilinijos = 0;
					using (Teigha.DatabaseServices.Transaction transaction = database.TransactionManager.StartTransaction())
					{
						database.SetLayer(transaction, layer3Dpoli, 7, "Continuous", -3, "", false, false);
						// Holds the positions of all POINT entities, gathered once and reused
						// against every polyline.
						Point3dCollection point3dCollection = new Point3dCollection();
						foreach (SelectedObject item in promptSelectionResult.Value)
						{
							Teigha.DatabaseServices.DBPoint dBPoint = (Teigha.DatabaseServices.DBPoint)transaction.GetObject(item.ObjectId, Teigha.DatabaseServices.OpenMode.ForRead);
							point3dCollection.Add(dBPoint.Position);
						}
						// The new entities are appended to the space returned here, which is
						// opened for write.
						Teigha.DatabaseServices.BlockTableRecord currentSpace = database.GetCurrentSpace(transaction, Teigha.DatabaseServices.OpenMode.ForWrite);
						foreach (SelectedObject selectedPolyline in selection.Value)
						{
							Teigha.DatabaseServices.Polyline polyline = (Teigha.DatabaseServices.Polyline)transaction.GetObject(selectedPolyline.ObjectId, Teigha.DatabaseServices.OpenMode.ForRead);
							// Gets the vertex list from ToPoint3dCollection with 0.02 and true;
							// the loops below address it by index, from 0 to Count - 1.
							Point3dCollection point3dCollection2 = polyline.ToPoint3dCollection(0.02, true);
							// Keys are vertex indices where a POINT was found within 0.05 in plan,
							// and values are the 3D points whose heights are used; vertices
							// without a key get interpolated heights.
							Dictionary<int, Point3d> intersectionBy2D = point3dCollection2.GetIntersectionBy2D(point3dCollection, 0.05);
							// For a closed polyline that has matches but none at vertex 0, the
							// list is passed to Rotate with the first key in the dictionary and
							// matched again, so the walk below can start from a matched vertex.
							if (polyline.Closed && intersectionBy2D.Count >= 1 && !intersectionBy2D.ContainsKey(0))
							{
								int key = intersectionBy2D.First().Key;
								point3dCollection2 = point3dCollection2.Rotate(key);
								intersectionBy2D = point3dCollection2.GetIntersectionBy2D(point3dCollection, 0.05);
							}
							// With no match there is no height to take, so the polyline is skipped
							// and not counted.
							if (intersectionBy2D.Count < 1)
							{
								continue;
							}
							// An open polyline is converted only if its first and last vertices
							// are both matched, because heights are filled only between two
							// matched vertices; a closed one goes on with any match. Example: an
							// open polyline of five vertices matched only at 0 and 2 is skipped.
							if ((!polyline.Closed && intersectionBy2D.ContainsKey(0) && intersectionBy2D.ContainsKey(point3dCollection2.Count - 1)) || polyline.Closed)
							{
								for (int i = 0; i < point3dCollection2.Count; i++)
								{
									if (!intersectionBy2D.ContainsKey(i))
									{
										continue;
									}
									// A matched vertex is replaced by the whole matched point, so
									// it takes the POINT's X and Y as well as its Z.
									point3dCollection2[i] = intersectionBy2D[i];
									// When i is the last or second-to-last index, no vertex lies
									// strictly between i and a later match, so the inner search is
									// skipped; the outer loop still reaches and assigns a match at
									// the last index.
									if (i + 1 >= point3dCollection2.Count - 1)
									{
										continue;
									}
									// Searches for the next matched index j; the outer loop later
									// arrives at j and goes on from there, so each span between
									// consecutive matches is handled once.
									for (int j = i + 1; j < point3dCollection2.Count; j++)
									{
										if (!intersectionBy2D.ContainsKey(j))
										{
											continue;
										}
										point3dCollection2[j] = intersectionBy2D[j];
										// Adjacent matches have no vertex between them to fill.
										if (j - i <= 1)
										{
											break;
										}
										// The heights at i and j bound the span, and distance2d,
										// from GetDistance2d for i and j, is the divisor of the
										// fraction below.
										double z1 = point3dCollection2[i].Z;
										double z2 = point3dCollection2[j].Z;
										double zSk = z1 - z2;
										double distance2d = point3dCollection2.GetDistance2d(i, j);
										double iLldavimoIlgis = 0.0;
										// Each vertex between i and j gets z1 minus the height
										// difference times the plan length walked from i, divided
										// by distance2d; X and Y are kept. Example: with z1 = 10,
										// z2 = 6 and distance2d = 8, a vertex 2 along gives a
										// ratio of 0.25, a delta of 1 and a new Z of 9.
										for (int k = i + 1; k < j; k++)
										{
											iLldavimoIlgis += point3dCollection2[k].ToPoint2d().GetDistanceTo(point3dCollection2[k - 1].ToPoint2d());
											double saitSkaiciavimui = iLldavimoIlgis / distance2d;
											double delta = zSk * saitSkaiciavimui;
											double naujasZ = z1 - delta;
											point3dCollection2[k] = new Point3d(point3dCollection2[k].X, point3dCollection2[k].Y, naujasZ);
										}
										// Only the first matched j after i is used for this span.
										break;
									}
								}
								if (polyline.Closed)
								{
									// For a closed polyline the final entry is dropped before
									// building; the 3D polyline is joined back to its start
									// through the Closed property set below.
									point3dCollection2.RemoveAt(point3dCollection2.Count - 1);
								}
								my3polilinijos++;
								// Vertices are appended while the polyline is outside the
								// database; it is added to the space and to the transaction
								// afterwards.
								Teigha.DatabaseServices.Polyline3d polyline3d = new Teigha.DatabaseServices.Polyline3d();
								foreach (Point3d item2 in point3dCollection2)
								{
									Teigha.DatabaseServices.PolylineVertex3d polylineVertex3d = new Teigha.DatabaseServices.PolylineVertex3d(item2);
									// The polyline is not in the database yet, so it owns the
									// appended vertex, which is not disposed here; only the 3D
									// polyline is added to the transaction.
									polyline3d.AppendVertex(polylineVertex3d);
								}
								polyline3d.Closed = polyline.Closed;
								// SetDatabaseDefaults runs before the explicit properties so that
								// it cannot override them; colour index 256 and the ByLayer values
								// leave the look to the layer prepared by SetLayer.
								polyline3d.SetDatabaseDefaults();
								polyline3d.Layer = layer3Dpoli;
								polyline3d.ColorIndex = 256;
								polyline3d.LineWeight = Teigha.DatabaseServices.LineWeight.ByLayer;
								polyline3d.Linetype = "ByLayer";
								polyline3d.LinetypeScale = 1.0;
								polyline3d.Transparency = new Teigha.Colors.Transparency(Teigha.Colors.TransparencyMethod.ByLayer);
								currentSpace.AppendEntity(polyline3d);
								// Registering the new entity with the transaction after appending
								// it is what makes the commit keep it.
								transaction.AddNewlyCreatedDBObject(polyline3d, add: true);
							}
						}
						transaction.Commit();
					}
					// Reported even when no 3D polyline was made, for example when no picked
					// polyline matched any point.
					editor.WriteMessage("\nParinkta polilinijų – " + count + " vnt. Sukurta 3D polilinijų – " + my3polilinijos + " vnt. ");
				}
				else
				{
					// Reached when SelectAll for POINT returns any status other than OK, for
					// example when the drawing has no POINT.
					editor.WriteMessage("\nBrežinyje nėra TAŠKŲ (POINT)! Naudok komandą „STK2_TASKAI3D“! ");
				}
			}
			else
			{
				// Reached on any non-OK pick, including cancelling the prompt.
				editor.WriteMessage("\nNieko neparinkta! ");
			}
		}
	}
}
