/*
 * Lets the user draw a polyline of straight and arc segments in the current UCS plane and adds it
 * to the current space. Jig opens a transaction, appends an empty polyline and calls Drag in a
 * loop. Each Drag runs Sampler, which reads a point or keyword, and WorldDraw, which moves a
 * trailing rubber-band vertex to the cursor and sets the bulge of the segment that ends there. A
 * picked point fixes that vertex by appending a new trailing one, Undo removes the trailing
 * vertex, and Close or Enter finish; the trailing vertex is removed before commit. Sampler passes
 * Undo to Jig through a static flag.
 */
using System;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.GraphicsInterface;
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;

namespace SkaiTopas
{
    public class DBPolyJig : DrawJig
    {
        /// <summary>
        /// Last cursor point read by Sampler; WorldDraw moves the trailing vertex here, and Sampler
        /// compares each new point with it to decide whether to report NoChange.
        /// </summary>
        private Point3d _tempPoint;
        /// <summary>
        /// True while the segment ending at the trailing vertex is drawn as an arc; the Arc and
        /// Line keywords toggle it, and RemoveLastVertex restores it from the remaining bulge.
        /// </summary>
        private bool _isArcSeg;
        /// <summary>
        /// Static so Jig can read it after Drag returns; every Sampler call resets it, so it only
        /// reflects the latest sample.
        /// </summary>
        private static bool _isUndoing;
        /// <summary>
        /// Plane through the world origin with the UCS normal, used to turn 3D cursor points into
        /// the polyline's 2D vertex coordinates.
        /// </summary>
        private Plane _plane;
        private Matrix3d _ucs;
        private Polyline _pline;
        public static bool IsUndoing
        {
            get { return _isUndoing; }
        }
        public DBPolyJig(Matrix3d ucs, Plane plane, Polyline pline)
        {
            _ucs = ucs;
            _plane = plane;
            _pline = pline;
            // The polyline starts with one trailing vertex, so the first Sampler call sees one
            // vertex and asks for the start point.
            AddDummyVertex();
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions options = new JigPromptPointOptions();
            options.UserInputControls =
            ((Bricscad.EditorInput.UserInputControls.GovernedByUCSDetect
            | Bricscad.EditorInput.UserInputControls.GovernedByOrthoMode)
            | Bricscad.EditorInput.UserInputControls.NoZeroResponseAccepted);
            _isUndoing = false;
            // Vertex counts include the trailing vertex: 1 means no point has been placed yet, and
            // 0 falls to Cancel.
            if (_pline.NumberOfVertices == 1)
            {
                options.Message = "\nPolilinijos pradžia: ";
            }
            else if (_pline.NumberOfVertices > 1)
            {
                if (_isArcSeg)
                {
                    options.Message = "\nNustatyk lanko pabaigą arba: ";
                    options.Keywords.Add("Line");
                    options.Keywords.Add("Undo");
                }
                else
                {
                    options.Message = "\nNustatyk kitą tašką arba: ";
                    options.Keywords.Add("Arc");
                    options.Keywords.Add("Undo");
                }
                // More than three vertices means at least three placed points plus the trailing
                // one, so Close gives a shape with at least three corners.
                if (_pline.NumberOfVertices > 3)
                {
                    options.Keywords.Add("Close");
                }
            }
            else return SamplerStatus.Cancel;
            PromptPointResult res = prompts.AcquirePoint(options);
            // A keyword returns OK so Drag ends with Keyword status; Arc and Line only switch the
            // segment mode here, while Undo and Close are carried out by Jig.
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
                // A repeated point returns NoChange so the jig skips redrawing.
                if (_tempPoint.Equals(res.Value))
                    return SamplerStatus.NoChange;
                _tempPoint = res.Value;
                return SamplerStatus.OK;
            }
            else return SamplerStatus.Cancel;
        }

        protected override bool WorldDraw(Teigha.GraphicsInterface.WorldDraw wd)
        {
            if (_pline.NumberOfVertices > 1)
            {
                if (_isArcSeg)
                {
                    // With only the start point placed there is no earlier direction to follow, so
                    // the first arc gets a fixed bulge of 0.5.
                    double bulge = 0.5;
                    if (_pline.NumberOfVertices == 2)
                    {
                        // Index NumberOfVertices - 2 is the segment from the last placed vertex to
                        // the trailing vertex.
                        _pline.SetBulgeAt(_pline.NumberOfVertices - 2, bulge);
                    }
                    else
                    {
                        Vector3d startPointTangent;
                        double includedAngle;
                        Point3d lastPointInPl = _pline.GetPoint3dAt(_pline.NumberOfVertices - 2);
                        Point3d secondLastPointInPl = _pline.GetPoint3dAt(_pline.NumberOfVertices - 3);
                        // Later arcs continue from the previous segment: if it is an arc, the
                        // start tangent is that arc's tangent at the last placed point, reversed
                        // by MultiplyBy(-1); otherwise it is the direction of the previous
                        // straight segment.
                        if (_pline.GetBulgeAt(_pline.NumberOfVertices - 3) != 0)
                        {
                            CircularArc3d lastArcSegment = _pline.GetArcSegmentAt(_pline.NumberOfVertices - 3);
                            Line3d tang = lastArcSegment.GetTangent(lastPointInPl);
                            startPointTangent = tang.Direction.MultiplyBy(-1);
                        }
                        else
                        {
                            startPointTangent = new Vector3d((lastPointInPl.X - secondLastPointInPl.X), (lastPointInPl.Y - secondLastPointInPl.Y), (lastPointInPl.Z - secondLastPointInPl.Z));
                        }
                        includedAngle = MyFunctions.ComputeAngle(lastPointInPl, _tempPoint, startPointTangent, _ucs);

                        // The computed angle is halved and passed to tangent: an angle of π/2
                        // gives bulge tan(π/4) = 1.
                        bulge = Math.Tan(includedAngle * 0.5);
                        _pline.SetBulgeAt(_pline.NumberOfVertices - 2, bulge);
                    }
                }
                else
                {
                    // Line mode resets the bulge to 0, so a segment switched back from Arc becomes
                    // straight again.
                    _pline.SetBulgeAt(_pline.NumberOfVertices - 2, 0);
                }
                // The trailing vertex follows the cursor, converted into 2D coordinates of _plane.
                _pline.SetPointAt(_pline.NumberOfVertices - 1, _tempPoint.Convert2d(_plane));
            }
            else if (_pline.NumberOfVertices == 1)
            {
                _pline.SetPointAt(_pline.NumberOfVertices - 1, _tempPoint.Convert2d(_plane));

            }
            // Drawing is skipped when the regeneration has been aborted.
            if (!wd.RegenAbort)
            {
                wd.Geometry.Draw(_pline);
            }
            return true;
        }

        public void AddDummyVertex()
        {
            // Appended at the end with zero bulge and widths; the next WorldDraw sets its
            // position.
            _pline.AddVertexAt(_pline.NumberOfVertices, new Point2d(), 0, 0, 0);
        }
        public bool RemoveLastVertex()
        {
            // Refuses to remove the only remaining vertex, so this method leaves the polyline with
            // at least one vertex.
            if (_pline.NumberOfVertices == 1)
            {
                return false;
            }
            if (_pline.NumberOfVertices > 0)
            {
                _pline.RemoveVertexAt(_pline.NumberOfVertices - 1);
            }
            // After removal the mode follows the new last segment's bulge, so undoing after an arc
            // carries on in arc mode.
            if (_pline.NumberOfVertices >= 2)
            {
                double bulge = _pline.GetBulgeAt(_pline.NumberOfVertices - 2);
                _isArcSeg = bulge != 0;
            }
            return true;
        }
        public void Close()
        {
            _pline.Closed = true;
        }
        public static void Jig()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Teigha.DatabaseServices.BlockTableRecord btr = (Teigha.DatabaseServices.BlockTableRecord)tr.GetObject(
                    db.CurrentSpaceId, Teigha.DatabaseServices.OpenMode.ForWrite);
                // The UCS Z axis in world coordinates gives the normal; the polyline and the plane
                // share it, so the 2D vertices lie in the UCS plane.
                Vector3d normal = Vector3d.ZAxis.TransformBy(ed.CurrentUserCoordinateSystem);
                Plane plane = new Plane(Point3d.Origin, normal);
                Polyline pl = new Polyline();
                pl.SetDatabaseDefaults();
                pl.Plinegen = true;
                pl.Normal = normal;
                // Added to the database before dragging; the transaction keeps it until commit or
                // abort.
                btr.AppendEntity(pl);
                tr.AddNewlyCreatedDBObject(pl, true);
                DBPolyJig jig = new DBPolyJig(ed.CurrentUserCoordinateSystem, plane, pl);
                while (true)
                {
                    PromptResult res = ed.Drag(jig);
                    PromptStatus stat = res.Status;
                    // Arc and Line were already handled in Sampler. Undo needs work here before
                    // prompting again, and Close ends the drawing.
                    if (stat == PromptStatus.Keyword)
                    {
                        // Close breaks out to the cleanup below, which removes the trailing vertex
                        // and commits.
                        if (res.StringResult.ToUpper() == "CLOSE")
                        {
                            jig.Close();
                            break;
                        }
                        // IsUndoing was set by Sampler during this Drag; removing the trailing
                        // vertex makes the last placed point follow the cursor again.
                        if (IsUndoing)
                        {
                            jig.RemoveLastVertex();
                        }
                        continue;
                    }
                    if (stat == PromptStatus.OK)
                    {
                        // A picked point fixes the trailing vertex, and a new trailing vertex is
                        // added to follow the cursor.
                        jig.AddDummyVertex();
                        continue;
                    }
                    // None, Enter without a point, finishes the drawing.
                    if (stat == PromptStatus.None)
                        break;
                    // Cancel or error returns without Commit, so disposing the transaction aborts
                    // it and the polyline is not kept.
                    return;
                }

                // Removes the vertex that followed the cursor, so the committed polyline ends at
                // the last picked point.
                jig.RemoveLastVertex();
                tr.Commit();
            }
        }
    }
}
