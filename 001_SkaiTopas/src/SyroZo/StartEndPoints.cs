/*
 * Pairs a polyline's 2D start and end points with its id for end-to-end tolerance tests.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace SkaiTopas
{
    public struct StartEndPoints
    {
        public StartEndPoints(Polyline pline)
            : this()
        {
            StartPoint = MyExtensions.ToPoint2d(pline.StartPoint);
            EndPoint = MyExtensions.ToPoint2d(pline.EndPoint);
            PlineObjectId = pline.ObjectId;
        }

        public Point2d StartPoint { get; set; }
        public Point2d EndPoint { get; set; }
        public ObjectId PlineObjectId { get; set; }

        /// <summary>
        /// Tests four end pairings in fixed order (start-start, start-end, end-start, end-end) and
        /// stops at the first within tol, inclusive; NotJoined then becomes true and jp this
        /// polyline's end of that pair. Example: start (0,0), other end (0,0.005), tol 0.01 sets jp
        /// to (0,0). If no pair is close enough, NotJoined becomes false and jp keeps its value.
        /// </summary>
        public void NotJoinedPoint(StartEndPoints sep, double tol, ref Point2d jp, ref bool NotJoined)
        {
            NotJoined = true;
            if (StartPoint.GetDistanceTo(sep.StartPoint) <= tol)
            {
                jp = StartPoint;
                return;
            }
            if (StartPoint.GetDistanceTo(sep.EndPoint) <= tol)
            {
                jp = StartPoint;
                return;
            }
            if (EndPoint.GetDistanceTo(sep.StartPoint) <= tol)
            {
                jp = EndPoint;
                return;
            }
            if (EndPoint.GetDistanceTo(sep.EndPoint) <= tol)
            {
                jp = EndPoint;
                return;
            }
            NotJoined = false;
        }
    }
}
