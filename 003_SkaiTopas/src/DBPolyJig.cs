/*
 * Lets the user draw a lightweight polyline point by point in the current UCS, switching between
 * straight and arc segments, undoing the last point and closing the shape. Jig creates the
 * polyline in the current space inside a transaction and calls Drag repeatedly, and the polyline
 * always ends in a trailing vertex that follows the cursor. Sampler reads the cursor or a keyword
 * and sets the arc and undo flags, and WorldDraw moves the trailing vertex and sets the bulge of
 * the segment leading to it. Jig answers each Drag result by adding a trailing vertex, removing
 * one, closing, or committing. Leaving Jig without Commit discards the new polyline with the
 * transaction.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using CadApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace SkaiTopas
{
    public class DBPolyJig : DrawJig
    {
        /// <summary>
        /// Last cursor point; WorldDraw copies it into the trailing vertex.
        /// </summary>
        private Point3d _tempPoint; //laikinai sekantis ketiniamas pavaizduoti taškas
        private bool _isArcSeg; //požymis, pagal kurį nustatoma, kuris būdas pasirinktas nustatyti kitą polilinijos tašką
        /// <summary>
        /// Static, so all instances share it. Sampler clears it at every call, so Jig sees it set
        /// only for the Drag that returned the Undo keyword.
        /// </summary>
        private static bool _isUndoing; //požymis nurodantis, kad paspaustas Undo 
        private Plane _plane;
        private Matrix3d _ucs;
        private Polyline _pline; //iš pradžių tuščia polilinija

        public static bool IsUndoing
        {
            get
            {
                return _isUndoing;
            }
        }

        //constructor
        public DBPolyJig(Matrix3d ucs, Plane plane, Polyline pline)
        {
            _ucs = ucs;
            _plane = plane;
            _pline = pline;
            AddDummyVertex();
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            var opts = new JigPromptPointOptions();
            // Enter with no point is accepted and ends Drag with PromptStatus.None, which Jig
            // treats as finishing the polyline.
            opts.UserInputControls = (UserInputControls.GovernedByOrthoMode
                | UserInputControls.NullResponseAccepted
                | UserInputControls.NoNegativeResponseAccepted
                );

            _isUndoing = false;

            // A single vertex is only the trailing one, so no point has been fixed yet and no
            // keywords are offered.
            if (_pline.NumberOfVertices == 1)
            {
                opts.Message = "\nPolilinijos pradžia: ";
            }
            else if (_pline.NumberOfVertices > 1)
            {
                if (_isArcSeg)
                {
                    opts.Message = "\nNustatyk lanko pabaigą arba: ";
                    opts.Keywords.Add("Line");
                    opts.Keywords.Add("Undo");
                }
                else
                {
                    opts.Message = "\nNustatyk kitą tašką arba: ";
                    opts.Keywords.Add("Arc");
                    opts.Keywords.Add("Undo");
                }

                // Close is offered only with at least three fixed points plus the trailing vertex,
                // that is four vertices in all.
                if (_pline.NumberOfVertices > 3)
                {
                    opts.Keywords.Add("Close");
                }
            }
            else
            {
                return SamplerStatus.Cancel;
            }

            PromptPointResult res = prompts.AcquirePoint(opts);

            // Keywords only set flags; _tempPoint is not updated, so the trailing vertex keeps its
            // last position.
            if (res.Status == PromptStatus.Keyword)
            {
                if (res.StringResult.ToUpper() == "ARC")
                {
                    _isArcSeg = true;
                }
                else if (res.StringResult.ToUpper() == "LINE")
                {
                    _isArcSeg = false;
                }
                else if (res.StringResult.ToUpper() == "UNDO")
                {
                    _isUndoing = true;
                }

                return SamplerStatus.OK;
            }
            else if (res.Status == PromptStatus.OK)
            {
                // An unchanged point returns NoChange, so WorldDraw is not run again.
                if (_tempPoint.Equals(res.Value))
                {
                    return SamplerStatus.NoChange;
                }
                else
                {
                    _tempPoint = res.Value;
                    return SamplerStatus.OK;
                }
            }

            // Cancel and every other status end the Drag, and Jig then returns without committing.
            return SamplerStatus.Cancel;
        }

        protected override bool WorldDraw(WorldDraw wd)
        {
            // The bulge set here belongs to the segment from the last fixed vertex (index count-2)
            // to the trailing vertex.
            if (_pline.NumberOfVertices > 1)
            {
                if (_isArcSeg)
                {
                    //set the temp bulge to the previous point   
                    double bulge = 0.5; //we draw half-circle

                    //calculate the actual bulge value
                    if (_pline.NumberOfVertices == 2)
                    {
                        // With one fixed point there is no earlier segment to take a direction
                        // from, so the fixed bulge of 0.5 is used.
                        _pline.SetBulgeAt(_pline.NumberOfVertices - 2, bulge);
                    }
                    else
                    {
                        //get the previous and previous - 1 points
                        Point3d ptPrev = _pline.GetPoint3dAt(_pline.NumberOfVertices - 2);
                        Point3d ptPrevious = _pline.GetPoint3dAt(_pline.NumberOfVertices - 3);

                        Vector3d vec;

                        // A nonzero bulge on the segment ending at ptPrev marks it as an arc, and
                        // its tangent at ptPrev, reversed, gives vec. For a straight segment, vec
                        // runs from ptPrevious to ptPrev.
                        if (_pline.GetBulgeAt(_pline.NumberOfVertices - 3) != 0)
                        {
                            //the previous segment is a arc segment
                            //get its end tangent direction  
                            CircularArc3d prevArc = _pline.GetArcSegmentAt(_pline.NumberOfVertices - 3);
                            Line3d tangent = prevArc.GetTangent(ptPrev);
                            vec = tangent.Direction.MultiplyBy(-1);
                        }
                        else
                        {
                            //need to calculate the inscribed angle
                            vec = new Vector3d(ptPrev.X - ptPrevious.X, ptPrev.Y - ptPrevious.Y, ptPrev.Z - ptPrevious.Z);
                        }

                        //calculate the angle and get bulge
                        double angle = MyFunctions.ComputeAngle(ptPrev, _tempPoint, vec, _ucs);
                        // The bulge is the tangent of half the angle that MyFunctions.ComputeAngle
                        // returns for ptPrev, the cursor point and vec. For example, an angle of
                        // π/2 gives tan(π/4) = 1.
                        bulge = Math.Tan(angle * 0.5);

                        _pline.SetBulgeAt(_pline.NumberOfVertices - 2, bulge);
                    }
                }
                else
                {
                    // Line mode forces a zero bulge, so switching back from Arc straightens the
                    // segment being drawn.
                    _pline.SetBulgeAt(_pline.NumberOfVertices - 2, 0);
                }

                //set out pline point
                _pline.SetPointAt(_pline.NumberOfVertices - 1, _tempPoint.Convert2d(_plane));
            }
            //先生成一个点
            else if (_pline.NumberOfVertices == 1)
            {
                // Convert2d maps the cursor point into 2D coordinates of the plane through the
                // origin with the UCS normal.
                _pline.SetPointAt(_pline.NumberOfVertices - 1, _tempPoint.Convert2d(_plane));
            }

            // Drawing is skipped when the regeneration is aborted; true is returned either way.
            if (!wd.RegenAbort)
                wd.Geometry.Draw(_pline);
            return true;
        }

        //sets the next vertex
        public void AddDummyVertex()
        {
            // The new vertex starts at (0,0) with zero bulge and widths, and WorldDraw moves it to
            // the cursor on the next redraw.
            _pline.AddVertexAt(_pline.NumberOfVertices, new Point2d(0, 0), 0, 0, 0);
        }

        //remove the last vertex from pline
        public bool RemoveLastVertex()
        {
            // The only vertex is never removed, so the polyline keeps a trailing vertex for the
            // next Drag.
            if (_pline.NumberOfVertices == 1)
            {
                return false;
            }
            if (_pline.NumberOfVertices > 0)
            {
                _pline.RemoveVertexAt(_pline.NumberOfVertices - 1);
            }

            //reset temp bulge and pointer to the last two segment since the last vertex is removed
            if (_pline.NumberOfVertices >= 2)
            {
                // After removal, the segment into the new last vertex decides the mode, so undoing
                // returns to Arc mode if that segment was an arc.
                double bul = _pline.GetBulgeAt(_pline.NumberOfVertices - 2);
                _isArcSeg = bul != 0 ? true : false;
            }

            return true;
        }

        //close the profile
        public void Close()
        {
            _pline.Closed = true;
        }

        public static void Jig()
        {
            Document docCurrent = CadApp.DocumentManager.MdiActiveDocument;
            Database dbCurrent = docCurrent.Database;
            Editor edCurrent = docCurrent.Editor;

            using (Transaction transaction = dbCurrent.TransactionManager.StartTransaction())
            {
                //get model space
                var spaceId = dbCurrent.CurrentSpaceId;
                // CurrentSpaceId is whichever space is active, model or paper.
                var space = (BlockTableRecord)transaction.GetObject(spaceId, OpenMode.ForWrite);

                //get matrix for current UCS
                Matrix3d ucs = edCurrent.CurrentUserCoordinateSystem;

                //compute normal (Z-Axis)
                Vector3d normal = Vector3d.ZAxis.TransformBy(ucs);

                //create plane
                Plane plane = new Plane(Point3d.Origin, normal);

                //create new polyline
                Polyline newPline = new Polyline();
                newPline.SetDatabaseDefaults();
                // Plinegen makes the linetype pattern run continuously across vertices.
                newPline.Plinegen = true;
                // The normal follows the UCS Z axis, so the polyline lies in the plane the jig
                // converts points into.
                newPline.Normal = normal;

                //add polyline to model space
                space.AppendEntity(newPline);
                // The polyline is added to the database before the jig starts, so the jig edits
                // the same object that Commit keeps.
                transaction.AddNewlyCreatedDBObject(newPline, true);

                //create (polyline) jig with DrawJig. pass ucs, plane, polyline
                DBPolyJig jig = new DBPolyJig(ucs, plane, newPline);

                //run jig
                while (true)
                {
                    PromptResult res = edCurrent.Drag(jig);
                    switch (res.Status)
                    {
                        // None comes from Enter without a point; the polyline is kept as drawn.
                        case PromptStatus.None:
                            //here when user ends the input
                            jig.RemoveLastVertex();  //this will remove the temp dummy vertex added at jig sampler stage (polylina)
                            transaction.Commit();
                            return;
                        case PromptStatus.OK:
                            // An accepted point stays where WorldDraw put it, and a new trailing
                            // vertex is added for the next segment.
                            jig.AddDummyVertex();
                            break;
                        case PromptStatus.Keyword:
                            // Arc and Line were already switched in Sampler, so only Undo and
                            // Close need action here.
                            if (IsUndoing)
                            {
                                // Undo drops the trailing vertex. The last fixed point then
                                // becomes the trailing one and follows the cursor again, which
                                // takes that point back.
                                jig.RemoveLastVertex();
                            }
                            else if (res.StringResult.ToUpper() == "CLOSE")
                            {
                                // The trailing vertex is removed before closing, so the closing
                                // segment runs from the last fixed point to the first.
                                jig.RemoveLastVertex();
                                jig.Close();
                                transaction.Commit();
                                return;
                            }
                            break;
                        default:
                            // On cancel or error, returning without Commit disposes the
                            // transaction, so the new polyline is not kept.
                            return;
                    }
                }
            }
        }
    }
}
