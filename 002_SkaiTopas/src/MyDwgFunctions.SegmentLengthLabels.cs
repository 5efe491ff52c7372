/*
 * Writes the length of each straight or arc segment of a picked polyline as a text label beside
 * the segment's midpoint. The user first sets the text height and offset. One transaction then
 * prepares a text style and the _Atkarpu_ilgiai layer and adds one DBText per segment to the
 * current space. Rotation and side come from the GetAnnotationRotation extension, and the number
 * of decimals comes from the drawing's linear unit precision.
 */
using System;
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using Teigha.Colors;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        public void DrawDistAnnotationsAlongPoyline()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            //
            PromptEntityOptions ent1 = new PromptEntityOptions("\nParink poliliniją atkarpų ilgių užrašymui: ");
            ent1.SetRejectMessage("\nKlaida! Parink poliliniją! ");
            ent1.AddAllowedClass(typeof(Polyline), false);
            PromptEntityResult ent1res = ed.GetEntity(ent1);
            //
            if (ent1res.Status == PromptStatus.OK)
            {
                //annotation parameters
                double defOffset = 0.5; double defHeight = 1.0;
                //
                PromptDoubleOptions pointDH = new PromptDoubleOptions("\nTeksto aukštis: ");
                pointDH.DefaultValue = defHeight; pointDH.UseDefaultValue = true;
                // The same options object is reused for the offset prompt. With a default in use,
                // Enter returns OK with that default, while cancelling keeps the hard-coded value.
                pointDH.AllowNone = true;
                PromptDoubleResult pdr1 = ed.GetDouble(pointDH);
                if (pdr1.Status == PromptStatus.OK) { defHeight = pdr1.Value; }
                //
                pointDH.Message = "\nTeksto poslinkis polilinijos atžvilgiu: ";
                pointDH.DefaultValue = defOffset;
                pdr1 = ed.GetDouble(pointDH);
                if (pdr1.Status == PromptStatus.OK) { defOffset = pdr1.Value; }
                //
                string layerName = "_Atkarpu_ilgiai";
                using (Transaction myT = db.TransactionManager.StartTransaction())
                {
                    db.CreateTextStyle_TimesNewRoman(myT); //Textstyle
                    db.SetLayer(myT, layerName, 7, "continuous", (int)LineWeight.ByLineWeightDefault, "", false, false);
                    BlockTableRecord cSpace = db.GetCurrentSpace(myT, OpenMode.ForWrite);
                    ObjectId lineEntityId = ent1res.ObjectId;
                    Polyline lineEntity = (Polyline)myT.GetObject(lineEntityId, OpenMode.ForRead);
                    // Luprec is the drawing's linear unit precision; it is passed to AsString as
                    // the number of decimals for each label.
                    int myPrec = db.Luprec;
                    //loop
                    for (int i = 0; i < lineEntity.NumberOfVertices; i++)
                    {
                        Curve3d segment = null;
                        // Index i is the segment that starts at vertex i, so a closed polyline
                        // gives one segment per vertex, including the closing segment.
                        SegmentType sType = lineEntity.GetSegmentType(i);
                        //get polyline segment (line or arc)
                        if (sType == SegmentType.Arc) { segment = lineEntity.GetArcSegmentAt(i); }
                        else if (sType == SegmentType.Line) { segment = lineEntity.GetLineSegmentAt(i); }
                        //
                        if (segment != null)
                        {
                            double angle = segment.GetAnnotationRotation(out bool viewUp, out double ang90);
                            Interval segInterval = segment.GetInterval();
                            double distance = segment.GetLength(segInterval.LowerBound, segInterval.UpperBound, 0);
                            // The midpoint is taken at the middle parameter. For a line the
                            // parameter runs along its length, and for an arc it is the angle, so
                            // both give the true midpoint.
                            Point3d myP1 = segment.EvaluatePoint((segInterval.LowerBound + segInterval.UpperBound) / 2);
                            double extraOff = defOffset;
                            // When viewUp is reported, the offset also adds one text height; with
                            // the defaults that is 0.5 + 1.0 = 1.5 units from the segment.
                            if (viewUp) { extraOff += defHeight; }
                            // The shift runs at ang90 plus a quarter turn, perpendicular to the
                            // direction returned in ang90.
                            Vector3d myV = myP1.GetVector3dByAngleAndDistance_z0(ang90 + Math.PI / 2, extraOff);
                            myP1 = myP1.Add(myV);
                            //
                            DBText dbtext1 = new DBText();
                            dbtext1.Layer = layerName;
                            dbtext1.LineWeight = LineWeight.ByLayer;
                            dbtext1.ColorIndex = 256; //ByLayer
                            dbtext1.Transparency = new Transparency(TransparencyMethod.ByLayer);
                            dbtext1.LinetypeScale = 1;
                            dbtext1.Thickness = 0;
                            dbtext1.Rotation = angle;
                            dbtext1.Position = myP1;
                            // With BaseCenter justification the alignment point places the text,
                            // so it gets the same shifted point as Position.
                            dbtext1.Justify = AttachmentPoint.BaseCenter;
                            dbtext1.AlignmentPoint = myP1;
                            dbtext1.Height = defHeight;
                            dbtext1.TextString = distance.AsString(myPrec);
                            cSpace.AppendEntity(dbtext1);
                            myT.AddNewlyCreatedDBObject(dbtext1, true);
                            dbtext1.Linetype = "ByLayer";
                        }
                    }
                    //
                    myT.Commit();
                    ed.WriteMessage("\nPolilinijos atkarpų ilgiai užrašyti sėkmingai. ");
                }
            }
        }
    }
}
