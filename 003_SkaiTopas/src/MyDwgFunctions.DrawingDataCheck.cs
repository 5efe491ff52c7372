/*
 * CheckData checks the active drawing against the template database in
 * MyCommands.TemplateDatabase. First it compares the drawing's linetypes, text styles, layers and
 * block definitions with the template's by name. Then it checks each model-space entity against
 * its TIO row: allowed codes for the chosen check type, layer, linetype, geometry, block
 * attributes, property values and ID point topology. Every finding is added to one
 * ObservableCollection of CheckDataResult, which is shown in a modeless Dlg_CheckData. The
 * idPointsAnnotations instance is shared through the whole run, and the ID points it still holds
 * at the end are reported as well.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using Entity = ZwSoft.ZwCAD.DatabaseServices.Entity;
using TextStyleTable = ZwSoft.ZwCAD.DatabaseServices.TextStyleTable;

namespace SkaiTopas
	{
	public partial class MyDwgFunctions
		{
		/// <summary>
		/// Needs an active document. The method may save it, makes Model the current layout, and
		/// only then asks for the check type. If the prompt is cancelled it returns early with the
		/// layout already switched.
		/// </summary>
		public void CheckData ()
			{
			Document dwg = Application.DocumentManager.MdiActiveDocument;
			Editor ed = dwg.Editor;
			Database db = dwg.Database;
			// DBMOD is nonzero when the drawing has unsaved changes. In that case the user is
			// offered a save before the check runs.
			short DBMOD_nr = (short) Application.GetSystemVariable ( "DBMOD" );
			if ( DBMOD_nr != 0 )
				{
				DialogResult drez = MessageBox.Show ( "Neišsaugojai brėžinio prieš patikrą. Ar išsaugoti?" + System.Environment.NewLine + "Patikrą saugiau atlikti išsaugojus brėžinį!" , "Išsaugoti brėžinį" , MessageBoxButtons.YesNo , MessageBoxIcon.Exclamation );
				if ( drez == DialogResult.Yes )
					{
					// Saves in place under dwg.Name in the AC1027 format, keeping the drawing's
					// security parameters. If the user answers No, the check runs on the unsaved
					// drawing.
					db.SaveAs ( dwg.Name , true , DwgVersion.AC1027 , db.SecurityParameters );
					}
				}
			LayoutManager acLayoutMag = LayoutManager.Current;
			acLayoutMag.CurrentLayout = "Model";

			ObservableCollection<CheckDataResult> results = new ObservableCollection<CheckDataResult> ();
			// The ID point lines are read from this object by TIO code, each TIOentity receives it
			// by ref, and its GKTR2020IdPoints are reported after the main transaction ends.
			IdPointsAnnotations idPointsAnnotations = new IdPointsAnnotations ();
			PromptKeywordOptions promptKeywordOptions = new PromptKeywordOptions ( "\nNurodyk patikros tipą: " );
			promptKeywordOptions.Keywords.Add ( "Visi objektai" );
			promptKeywordOptions.Keywords.Add ( "topo Pilnas" );
			promptKeywordOptions.Keywords.Add ( "topo Bazinis" );
			// With arbitrary input and empty input allowed, nearly any answer reaches the switch
			// below. Only a non-OK status, such as a cancel, ends the command.
			promptKeywordOptions.AllowArbitraryInput = true;
			promptKeywordOptions.AllowNone = true;
			CheckDataTypes eCheckDataType = CheckDataTypes.VisiObjektai;

			PromptResult resKeywords = ed.GetKeywords ( promptKeywordOptions );
			if ( resKeywords.Status != PromptStatus.OK )
				{
				return;
				}
			// The first letter of the answer is matched, and a "t" answer is told apart by its
			// topographic keyword. Any other answer leaves the default VisiObjektai, so arbitrary
			// input still runs the full check.
			switch ( resKeywords.StringResult.Substring ( 0 , 1 ) )
				{
				case "V":
					eCheckDataType = CheckDataTypes.VisiObjektai;
					break;
				case "P":
					eCheckDataType = CheckDataTypes.TopoPilnasTurinys;
					break;
				case "B":
					eCheckDataType = CheckDataTypes.TopoBazinisTurinys;
					break;
				// Example: "topo Bazinis" starts with "t" and contains "Bazinis", so
				// TopoBazinisTurinys is chosen. A "t" answer containing neither word keeps
				// VisiObjektai.
				case "t":
					if ( resKeywords.StringResult.Contains ( "Pilnas" ) )
						eCheckDataType = CheckDataTypes.TopoPilnasTurinys;
					else if ( resKeywords.StringResult.Contains ( "Bazinis" ) )
						eCheckDataType = CheckDataTypes.TopoBazinisTurinys;
					break;
				}


			// The meter is stepped after opening model space, after each symbol-table pass, and
			// after the entity loop.
			ProgressMeter meter = new ProgressMeter ();
			meter.SetLimit ( 3 );
			meter.Start ( "Atliekama brėžinio atitikimo šablonui ir EO patikra:" );
			int count = 0;
			using ( Transaction myT = db.TransactionManager.StartTransaction () )
				{
				BlockTable bt1 = (BlockTable) myT.GetObject ( db.BlockTableId ,
					OpenMode.ForRead , false );
				BlockTableRecord btr1 = (BlockTableRecord) myT.GetObject ( bt1[ BlockTableRecord.ModelSpace ] ,
					OpenMode.ForRead );
				meter.MeterProgress ();

				// The template is read in its own transaction, nested inside the drawing's
				// transaction. Both are only read, then committed.
				Database templateDatabse = MyCommands.TemplateDatabase;

				using ( Transaction myTT = templateDatabse.TransactionManager.StartTransaction () )
					{
					BlockTable bt0 = (BlockTable) myTT.GetObject ( templateDatabse.BlockTableId ,
						OpenMode.ForRead , false );
					LayerTable layerTable0 = (LayerTable) myTT.GetObject ( templateDatabse.LayerTableId ,
						OpenMode.ForRead , false );
					TextStyleTable textStyleTable0 = (TextStyleTable) myTT.GetObject ( templateDatabse.TextStyleTableId ,
						OpenMode.ForRead );
					LinetypeTable linetypeTable0 = (LinetypeTable) myTT.GetObject ( templateDatabse.LinetypeTableId ,
						OpenMode.ForRead );

					LayerTable layerTable1 = (LayerTable) myT.GetObject ( db.LayerTableId ,
						OpenMode.ForRead , false );
					TextStyleTable textStyleTable1 = (TextStyleTable) myT.GetObject ( db.TextStyleTableId ,
						OpenMode.ForRead );
					LinetypeTable linetypeTable1 = (LinetypeTable) myT.GetObject ( db.LinetypeTableId ,
						OpenMode.ForRead );

					// A drawing linetype passes if the template has a linetype with the same name;
					// PHANTOM2 is always accepted. Example: a drawing linetype "DASHED" absent
					// from the template adds one result in the first DataCheckTypes category.
					foreach ( ObjectId objectId in linetypeTable1 )
						{
						LinetypeTableRecord ltr =
							(LinetypeTableRecord) myT.GetObject ( objectId , OpenMode.ForRead , false , true );
						string linetypeName = ltr.Name;
						bool isPhantom = ( linetypeName == "PHANTOM2" );
						if ( !linetypeTable0.Has ( linetypeName ) & !isPhantom )
							{
							results.Add ( new CheckDataResult
								{
								Message = "Negalimas linijos tipas „" + linetypeName + "“" ,
								MessageType = MyConstants.DataCheckTypes[ 0 ]
								} );
							}
						}
					meter.MeterProgress ();

					foreach ( ObjectId objectId in textStyleTable1 )
						{
						TextStyleTableRecord ltr =
							(TextStyleTableRecord) myT.GetObject ( objectId , OpenMode.ForRead , false , true );
						// Legend and Standard are skipped entirely. Every other text style must
						// exist in the template and use the same font file.
						bool isSpecial = ltr.Name == "Legend" || ltr.Name == "Standard";
						if ( !textStyleTable0.Has ( ltr.Name ) & !isSpecial )
							{
							results.Add ( new CheckDataResult
								{
								Message = "Negalimas teksto stilius „" + ltr.Name + "“" ,
								MessageType = MyConstants.DataCheckTypes[ 0 ]
								} );
							}
						else if ( !isSpecial )
							{
							// This branch runs only when the template has the name, so the indexer
							// lookup finds a record. Fonts are compared by FileName string
							// equality.
							TextStyleTableRecord ltt = (TextStyleTableRecord) myTT.GetObject ( textStyleTable0[ ltr.Name ] , OpenMode.ForRead );
							if ( ltt.FileName != ltr.FileName )
								{
								results.Add ( new CheckDataResult
									{
									Message = "Teksto stiliaus „" + ltr.Name + "“ šriftas yra „" + ltr.FileName + "“, o turi būti „" + ltt.FileName + "“" ,
									MessageType = MyConstants.DataCheckTypes[ 0 ]
									} );
								}
							}
						}
					meter.MeterProgress ();

					// Layers are checked only for presence by name; their colour, linetype and
					// other properties are not compared.
					foreach ( ObjectId layerId in layerTable1 )
						{
						LayerTableRecord layer = (LayerTableRecord) myT.GetObject ( layerId , OpenMode.ForRead , false , true );
						string layerName = layer.Name;
						if ( !layerTable0.Has ( layerName ) )
							{
							results.Add ( new CheckDataResult
								{
								Message = "Negalimas sluoksnis „" + layerName + "“" ,
								MessageType = MyConstants.DataCheckTypes[ 0 ]
								} );
							}
						}

					meter.MeterProgress ();

					foreach ( ObjectId objectId in bt1 )
						{
						BlockTableRecord btr =
							(BlockTableRecord) myT.GetObject ( objectId , OpenMode.ForRead , false , true );
						string blockName = btr.Name;
						// Names beginning with "*" are skipped. Example: "*U12" is ignored, while
						// a "MyBlock" definition absent from the template is reported.
						if ( !bt0.Has ( blockName ) && blockName.Substring ( 0 , 1 ) != "*" )
							{
							results.Add ( new CheckDataResult
								{
								Message = "Negalimas blokas „" + btr.Name + "“" ,
								MessageType = MyConstants.DataCheckTypes[ 0 ]
								} );
							}
						}

					myTT.Commit ();
					}
				meter.MeterProgress ();

				// Maps a TIO code to the ids of line objects with that code. It is used below to
				// find ID points that touch other objects of the same code.
				Dictionary<string , ObjectIdCollection> IDpointLines = idPointsAnnotations.LineObjects;

				foreach ( ObjectId objectId in btr1 )
					{
					count += 1;
					Entity entity = (Entity) myT.GetObject ( objectId , OpenMode.ForRead );
					string linetypeName = entity.Linetype;
					string layerName = entity.Layer;
					// The DXF class name picks the branches below: INSERT marks blocks, LWPOLYLINE
					// and MLINE get length and ID point checks, TEXT gets style checks, and HATCH
					// gets the inside test.
					string cDXFName = objectId.ObjectClass.DxfName;
					bool isBlock = cDXFName == "INSERT";
					// isDataOk gates the attribute and topology checks, isTIO is cleared when the
					// code is not allowed for the chosen check type, and isGooddata marks ID point
					// blocks.
					bool isDataOk = true;
					bool isTIO = true;
					bool isGooddata = false;
					string TIOCode = "";

					// Duomenų patikima EO atributus ir savybes
					SkaiTopasDataSet.TIO_Row myTIOrowDB = entity.GetTIOrow ( myT );
					if ( myTIOrowDB != null )
						{
						// A row with an empty SavybiuSarasas clears isDataOk. Its layer and
						// linetype are still checked, but attribute and property checks are
						// skipped.
						isDataOk = myTIOrowDB.SavybiuSarasas.Count > 0;
						TIOCode = myTIOrowDB.Kodas;
						// VisiObjektai has no case here, so under that check type every code
						// passes this filter.
						switch ( eCheckDataType )
							{
							case CheckDataTypes.TopoPilnasTurinys:
								if ( MyCommands.DataSet.TIO.CodesNotBelongingTopoPilnasTurinys.Contains ( TIOCode ) )
									{
									results.Add ( new CheckDataResult
										{
										Message = "Tikėtina, kad EO „" + TIOCode + "“ negalimas" ,
										MessageType = MyConstants.DataCheckTypes[ 1 ] ,
										Objects = { objectId }
										} );
									isDataOk = false;
									isTIO = false;
									}
								break;
							case CheckDataTypes.TopoBazinisTurinys:
								if ( MyCommands.DataSet.TIO.CodesNotBelongingTopoBazinisTurinys.Contains ( TIOCode ) )
									{
									results.Add ( new CheckDataResult
										{
										Message = "Negalimas EO „" + TIOCode + "“" ,
										MessageType = MyConstants.DataCheckTypes[ 1 ] ,
										Objects = { objectId }
										} );
									isDataOk = false;
									isTIO = false;
									}
								break;
							}

						// Duomenų tinkamumo patikra
						if ( isTIO )
							{
							// An ID point is an INSERT whose code is in IdPointNamesList. Such
							// entities are left out of the later property and topology checks.
							isGooddata = ( MyCommands.DataSet.TIO.IdPointNamesList.Contains ( TIOCode ) & isBlock );

							// Layer name and linetype name must both equal the TIO code. Example:
							// code "2810" on layer "2810" with linetype "Continuous" gets only the
							// linetype part in its message.
							bool isBadLayer = ( layerName != TIOCode );
							bool isBadLTIO = ( linetypeName != TIOCode );
							bool isTooSmall = false;
							bool isNotClosed = false;
							bool isBadStyle = false;
							string badStyleName = "";
							bool isNotText = false;
							bool isPolyline = false;
							// For polylines and multilines, isPolyline flags rows whose geometric
							// element is point, text or area. A multiline is converted to a
							// polyline so its length can be compared with MinLineObjectLenght.
							if ( cDXFName == "LWPOLYLINE" || cDXFName == "MLINE" )
								{
								if ( myTIOrowDB.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.Taskas | 
									myTIOrowDB.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.Tekstas | 
									myTIOrowDB.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.Plotas ) isPolyline=true;
								Polyline polyline;
								if ( cDXFName == "LWPOLYLINE" )
									polyline = (Polyline) entity;
								else
									polyline = ( (Mline) entity ).ToPolyline ();
								if ( MyConstants.MinLineObjectLenght > polyline.Length ) isTooSmall = true;

								// Patikimame, ar tvirtumas yra daugiakraštis
								if ( TIOCode == "2810" && !polyline.Closed ) isNotClosed = true;
								}

							// TEXT must use the "Times New Roman" style, and the row's geometric
							// element must be one of the four kinds that allow text.
							if ( cDXFName == "TEXT" )
								{
								DBText dBText = (DBText) entity;
								badStyleName = dBText.TextStyleName;
								isBadStyle = badStyleName != "Times New Roman";
								if ( myTIOrowDB.Geometrinis_elementas != SkaiTopasDataSet.GeometrinisElementas.Tekstas &
									myTIOrowDB.Geometrinis_elementas != SkaiTopasDataSet.GeometrinisElementas.PolilinijaTekstas &
									myTIOrowDB.Geometrinis_elementas != SkaiTopasDataSet.GeometrinisElementas.TaskasPolilinijaTekstas &
									myTIOrowDB.Geometrinis_elementas != SkaiTopasDataSet.GeometrinisElementas.TaskasPolilinijaTekstasLentele ) isNotText = true;
								}
							// Each failed check appends its part to the message. The result is
							// added only if at least one flag is set, so the base text alone is
							// never reported.
							string message = "Netinkamos EO „" + TIOCode + "“ savybės: ";
							if ( isBadLayer )
								message = message.Insert ( message.Length , "sluoksnis „" + layerName + "“; " );
							if ( isBadLTIO )
								message = message.Insert ( message.Length , "linijos tipas „" + linetypeName + "“; " );
							if ( isTooSmall )
								message = message.Insert ( message.Length , "ilgis < 0.02 m; " );
							if ( isBadStyle )
								message = message.Insert ( message.Length , "teksto stilius „" + badStyleName + "“; " );
							if ( isNotText )
								message = message.Insert ( message.Length , "negali būti tekstas; " );
							if ( isNotClosed )
								message = message.Insert ( message.Length , "polilinija turi būti uždara; " );
							if ( isPolyline )
								message = message.Insert ( message.Length , " negali būti polilinija; " );
							if ( isBadLayer | isBadLTIO | isTooSmall | isBadStyle | isNotText | isNotClosed | isPolyline )
								{
								results.Add ( new CheckDataResult
									{
									Message = message ,
									MessageType = MyConstants.DataCheckTypes[ 1 ] ,
									Objects = { objectId }
									} );
								isDataOk = false;
								}
							}
						}
					else
						{
						// An entity with no TIO row gets one result naming its DXF class, layer
						// and linetype, and every later check is skipped for it.
						results.Add ( new CheckDataResult
							{
							Message = "Netinkamas EO „" + cDXFName +
							"“, kurio sluoksnis „" + layerName + "“ ir linijos tipas „" + linetypeName + "“"
							,
							MessageType = MyConstants.DataCheckTypes[ 1 ] ,
							Objects = { objectId }
							} );
						isDataOk = false;
						}

					if ( isDataOk )
						{
						#region Atributų patikra

						// Attribute tags on the block reference are compared both ways with
						// SavybiuSarasas, giving at most one "extra" and one "missing" result.
						// Example: attributes {A, B} against a list {B, C} report A as extra and C
						// as missing.
						if ( isBlock )
							{
							string badAttrList = "";
							BlockReference entityblock = (BlockReference) entity;
							Dictionary<string , string> myAttrCollection = entityblock.GetAllAttribRefValues ( myT );
							foreach ( string attrName in myAttrCollection.Keys )
								{
								if ( !myTIOrowDB.SavybiuSarasas.Contains ( attrName ) )
									{
									if ( badAttrList.Length == 0 )
										{
										badAttrList = "Pertekliniai bloko „" + TIOCode + "“ atributai: „" + attrName + "“";
										}
									else
										{
										badAttrList = badAttrList + ", " + attrName;
										}
									}
								}
							if ( badAttrList.Length > 0 )
								{
								badAttrList += ".";
								results.Add ( new CheckDataResult
									{
									Message = badAttrList ,
									MessageType = MyConstants.DataCheckTypes[ 2 ] ,
									Objects = { objectId }
									} );
								}

							badAttrList = "";
							foreach ( string attrName in myTIOrowDB.SavybiuSarasas )
								{
								if ( !myAttrCollection.ContainsKey ( attrName ) )
									{
									if ( badAttrList.Length == 0 )
										{
										badAttrList = "Trūkstami bloko „" + TIOCode + "“ atributai: „" + attrName + "“";
										}
									else
										{
										badAttrList = badAttrList + ", " + attrName;
										}
									}
								}
							if ( badAttrList.Length > 0 )
								{
								badAttrList += ".";
								results.Add ( new CheckDataResult
									{
									Message = badAttrList ,
									MessageType = MyConstants.DataCheckTypes[ 2 ] ,
									Objects = { objectId }
									} );
								}

							#region Kortelių dublikatų patikra

							// For IsKortele rows, the block's link GUID is passed to
							// HasSameCardLinkGuid, and a match is reported in the fifth
							// DataCheckTypes category.
							if ( myTIOrowDB.IsKortele )
								{
								string message = "";
								string BlockLinkGuid = MyExtensions.GetLinkGuidGKTR2020 ( entityblock , myT );
								if ( idPointsAnnotations.HasSameCardLinkGuid ( BlockLinkGuid ) )
									{
									message = "EO „" + TIOCode + "“ dubliuoja dangčio ir / arba jungties taškų sąsają";
									results.Add ( new CheckDataResult
										{
										Message = message ,
										MessageType = MyConstants.DataCheckTypes[ 4 ] ,
										Objects = { objectId }
										} );
									}
								} 
							#endregion
							}

						#endregion

						#region ID taško ir EO topološkos patikra

						if ( !isGooddata ) // Patikrintiname visus EO, išskyrus ID taškus
							{
							// The TIOentity provides the XDATA values and ID points used below. It
							// receives the shared idPointsAnnotations by ref.
							TIOentity tioCodeObject = new TIOentity ( objectId , myT , ref idPointsAnnotations , myTIOrowDB , true );

							List<IdPointsAnnotations.IdPoint2020> IdPoints = tioCodeObject.IdPoints2020;

							// 1. Duomenų patikra

							# region Savybių patikra

							string badValueList = "";
							// Each property value is checked on its own by its TIOS row. All
							// failures are joined with "; " into a single result.
							foreach ( SkaiTopasDataSet.TIOS_Row myPropertyRow in myTIOrowDB.Savybes )
								{
								string mypropertyName = myPropertyRow.Pavadinimas;
								string propertyValue = tioCodeObject.XDATAValueCollection[ mypropertyName ];
								bool gooddata = myPropertyRow.ReiksmeYraTeisinga ( propertyValue , out string resultMessage );
								if ( !gooddata )
									{
									if ( badValueList.Length == 0 )
										badValueList = "EO „" + TIOCode + "“ " + resultMessage;
									else
										badValueList = badValueList + "; " + resultMessage;
									}
								}
							if ( badValueList.Length > 0 )
								{
								badValueList += ".";
								results.Add ( new CheckDataResult
									{
									Message = badValueList ,
									MessageType = MyConstants.DataCheckTypes[ 3 ] ,
									Objects = { objectId }
									} );
								}
							else
								{
								// The combined IsValidData check over all values runs only when
								// every single property has passed.
								string badDataString = "";
								bool gooddata = MyCommands.DataSet.DuomenuTikrinimas.IsValidData ( TIOCode ,
									tioCodeObject.XDATAValueCollection, out string resultMessage);
								if ( !gooddata )
									{
									badDataString = "EO „" + TIOCode + "“ " + resultMessage;
									}

								if ( badDataString.Length > 0 )
									{
									results.Add ( new CheckDataResult
										{
										Message = badDataString ,
										MessageType = MyConstants.DataCheckTypes[ 3 ] ,
										Objects = { objectId }
										} );
									}
								}

							# endregion

							# region ID taškų tinkamumo patikra

							// ID point count and placement are checked only for non-block
							// entities.
							if ( !isBlock )
								{
								// Ar vienas ID taškas
								string msgIDTaskų = "";
								// Exactly one ID point is required. Example: with two points the
								// message ends "2 vnt." and the result selects the entity plus
								// both points.
								if ( IdPoints.Count != 1 )
									{
									msgIDTaskų = "Netinkamas EO „" + TIOCode + "“ ID taškų kiekis: " + IdPoints.Count.ToString () + " vnt.";
									CheckDataResult countResult = new CheckDataResult
										{
										Message = msgIDTaskų ,
										MessageType = MyConstants.DataCheckTypes[ 4 ] ,
										Objects = { objectId }
										};
									foreach ( IdPointsAnnotations.IdPoint2020 idPoint in IdPoints )
										{
										countResult.Objects.Add ( idPoint.ObjectId );
										}
									results.Add ( countResult );
									}

								// Ar ID taškai priklauso atitinkamam EO
								string msgEOTaškai = "";
								string msgIDdublikatai = "";
								ObjectIdCollection toRemoveList = new ObjectIdCollection ();
								ObjectIdCollection toKeepList = new ObjectIdCollection ();
								ObjectIdCollection idpointsLines = IDpointLines[ TIOCode ];
								foreach ( IdPointsAnnotations.IdPoint2020 idPoint in IdPoints )
									{
									BlockReference entblRef = (BlockReference) myT.GetObject ( idPoint.ObjectId , OpenMode.ForRead );
									Point3d ptpos = entblRef.Position;
									// Polylines and multilines must pass within TopologyTolerance
									// of the point, and hatches must contain it within
									// IDpointTolerance. Other DXF types get no placement test.
									switch ( cDXFName )
										{
										case "LWPOLYLINE":
											Polyline polyline = (Polyline) entity;
											if ( !MyExtensions.IsOnPolyline ( ptpos , polyline , MyConstants.TopologyTolerance ) )
												{
												toRemoveList.Add ( idPoint.ObjectId );
												if ( msgEOTaškai.Length == 0 )
													{
													msgEOTaškai = "EO „" + TIOCode + "“ ID taškas(-ai) nesiliečia su juo";
													}
												}
											break;
										case "MLINE":
											Mline mline = (Mline) entity;
											if ( !MyExtensions.IsOnMultiLine ( ptpos , mline , MyConstants.TopologyTolerance ) )
												{
												toRemoveList.Add ( idPoint.ObjectId );
												if ( msgEOTaškai.Length == 0 )
													{
													msgEOTaškai = "EO „" + TIOCode + "“ ID taškas(-ai) nesiliečia su juo";
													}
												}
											break;
										case "HATCH":
											Hatch hatch = (Hatch) entity;
											if ( !MyExtensions.IsOnHatch ( ptpos , hatch , MyConstants.IDpointTolerance ) )
												{
												toRemoveList.Add ( idPoint.ObjectId );
												if ( msgEOTaškai.Length == 0 )
													{
													msgEOTaškai = "EO „" + TIOCode + "“ ID taškas(-ai) nėra jo viduje";
													}
												}
											break;
										}

									# region Ar ID dubliuojasi

									// Every other same-code polyline or multiline that the ID
									// point touches is collected into toKeepList. The entity
									// itself is skipped by comparing ids.
									foreach ( ObjectId lineId in idpointsLines )
										{
										if ( objectId != lineId )
											{
											switch ( lineId.ObjectClass.DxfName )
												{
												case "LWPOLYLINE":
													Polyline otherPolyline = (Polyline) myT.GetObject ( lineId , OpenMode.ForRead );
													if ( MyExtensions.IsOnPolyline ( ptpos , otherPolyline , MyConstants.TopologyTolerance ) )
														{
														toKeepList.Add ( lineId );
														if ( msgIDdublikatai.Length == 0 )
															{
															msgIDdublikatai = "ID taškas „" + TIOCode + "“ liečiasi su kitais to paties kodo EO";
															}
														}
													break;
												case "MLINE":
													Mline otherMline = (Mline) myT.GetObject ( lineId , OpenMode.ForRead );
													if ( MyExtensions.IsOnMultiLine ( ptpos , otherMline , MyConstants.TopologyTolerance ) )
														{
														toKeepList.Add ( lineId );
														if ( msgIDdublikatai.Length == 0 )
															{
															msgIDdublikatai = "ID taškas „" + TIOCode + "“ liečiasi su kitais to paties kodo EO";
															}
														}
													break;
												}
											}
										}
									// toKeepList persists across the ID point loop. Once it holds
									// any id, the current ID point and each later one are added to
									// it.
									if ( toKeepList.Count > 0 )
										{
										toKeepList.Add ( idPoint.ObjectId );
										}

									# endregion
									}
								if ( msgEOTaškai.Length > 0 )
									{
									CheckDataResult placementResult = new CheckDataResult
										{
										Message = msgEOTaškai ,
										MessageType = MyConstants.DataCheckTypes[ 4 ]
										};
									// The entity is appended after its misplaced ID points, so the
									// result selects all of them.
									toRemoveList.Add ( objectId );
									placementResult.Objects = toRemoveList;
									results.Add ( placementResult );
									}
								if ( msgIDdublikatai.Length > 0 )
									{
									results.Add ( new CheckDataResult
										{
										Message = msgIDdublikatai ,
										MessageType = MyConstants.DataCheckTypes[ 4 ] ,
										Objects = toKeepList
										} );
									}
								}

							#endregion
							}

						#endregion
						}
					}
				myT.Commit ();
				}
			meter.MeterProgress ();

			// Runs after the main transaction is committed. Each ID point still in
			// GKTR2020IdPoints gets its own result carrying only that point's id.
			string msgIDblogplanas = "ID taškas netinkamas plano turiniui arba nesusietas su jokiu EO";
			var idPoints2 = idPointsAnnotations.GKTR2020IdPoints;
			foreach ( string ecode in idPoints2.Keys )
				{
				foreach ( IdPointsAnnotations.IdPoint2020 entidpoint in idPoints2[ ecode ] )
					{
					var xx = new CheckDataResult
						{
						Message = msgIDblogplanas ,
						MessageType = MyConstants.DataCheckTypes[ 4 ]
						};
					xx.Objects.Add ( entidpoint.ObjectId );
					results.Add ( xx );
					}
				}
			meter.Stop ();
			meter.Dispose ();

			Dlg_CheckData checkDataResults = new Dlg_CheckData ( results );
			// The dialog title follows the check type chosen at the prompt.
			switch ( eCheckDataType )
				{
				case CheckDataTypes.TopoPilnasTurinys:
					checkDataResults.Title = "Duomenų patikros „Topografinis planas – pilnas turinys“ rezultatai";
					break;
				case CheckDataTypes.VisiObjektai:
					checkDataResults.Title = "Duomenų patikros „Visi objektai“ rezultatai";
					break;
				case CheckDataTypes.TopoBazinisTurinys:
					checkDataResults.Title = "Duomenų patikros „Topografinis planas – bazinis turinys“ rezultatai";
					break;
				case CheckDataTypes.TopoBazinisTurinysAuksciai:
					checkDataResults.Title = "Duomenų patikros „Topografinis planas – bazinis turinys ir aukščio taškai“ rezultatai";
					break;
				}
			// Shown modeless, owned by the main window, so the drawing stays usable while the
			// results are open.
			Application.ShowModelessWindow ( Application.MainWindow.Handle , checkDataResults , true );
			}
		}
	}
